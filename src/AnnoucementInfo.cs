using System;
using System.Collections.Generic;

/// <summary>
/// An announcement pop-up: the offers it shows, as "category-storeId" entries.
/// </summary>
[Serializable]
public class AnnoucementInfo
{
	public List<string> offersList = new List<string>();
}
