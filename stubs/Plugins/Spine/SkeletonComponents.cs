// Stand-in for Spine's Unity components and assets (spine-unity): a skeleton per component, which plays nothing.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonDataAsset : ScriptableObject
	{
		/// <summary>A blank asset has one atlas of one page.</summary>
		public AtlasAsset[] atlasAssets = { new AtlasAsset() };
	}

	public class AtlasAsset : ScriptableObject
	{
		/// <summary>One material a page.</summary>
		public Material[] materials = new Material[1];
	}

	/// <summary>A skeleton driven by an Animator. The runtime skeleton belongs to the component (a copy makes its own).</summary>
	public class SkeletonAnimator : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;
		Skeleton runtime;

		public Skeleton skeleton { get { return ReferenceEquals(runtime?.owner, this) ? runtime : (runtime = new Skeleton(this, initialSkinName)); } }
		public Skeleton Skeleton { get { return skeleton; } }
		/// <summary>Builds the skeleton again from the data and the initial skin (overwrite), or keeps the one built.</summary>
		public void Initialize(bool overwrite) { if (overwrite || !ReferenceEquals(runtime?.owner, this)) runtime = new Skeleton(this, initialSkinName); }
	}

	/// <summary>A skeleton drawn in the UI. Its skeleton and animation state belong to the component (a copy makes its own).</summary>
	public class SkeletonGraphic : MonoBehaviour
	{
		Skeleton runtime;
		AnimationState state;

		public Skeleton Skeleton { get { return ReferenceEquals(runtime?.owner, this) ? runtime : (runtime = new Skeleton(this, null)); } }
		public AnimationState AnimationState { get { return ReferenceEquals(state?.owner, this) ? state : (state = new AnimationState(this)); } }
	}
}

namespace Spine.Unity.Modules
{
	/// <summary>Makes the namespace that the game's using line names; the game uses none of its types.</summary>
	internal static class ModulesNamespace { }
}
