using System;
using UnityEngine;

using GAFInternal.Assets;

namespace GAF.Assets
{
	/// <summary>
	/// Animation asset which is created when GUI timeline is exported from Adobe Flash CC.
	/// </summary>
	[Serializable]
	public class GAFAnimationAsset : GAFAnimationAssetInternal
	{
	}
}
