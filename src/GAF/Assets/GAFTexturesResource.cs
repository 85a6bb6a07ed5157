using System;
using UnityEngine;
using GAFInternal.Assets;
namespace GAF.Assets
{
	/// <summary>
	/// Textures resource which is builded from a file exported from Adobe Flash CC or custom with GAFInternal.TextureUtils.EditorUtils.EditorUtils
	/// </summary>
	[Serializable]
	public class GAFTexturesResource : GAFTexturesResourceInternal
	{
	}
}
