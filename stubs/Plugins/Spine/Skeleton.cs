// Stand-in for the Spine runtime (spine-csharp): a skeleton without data, which plays nothing.
using System;
using System.Collections.Generic;

namespace Spine
{
	/// <summary>A skeleton without skeleton data: a bone asked for by name is made at the origin (and kept, so a table can
	/// place it); the colour's alpha and the skin are kept.</summary>
	public class Skeleton
	{
		internal readonly object owner;
		readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();
		string skin;
		public float a = 1f;

		internal Skeleton(object owner, string skin) { this.owner = owner; this.skin = skin; }

		/// <summary>The bone of that name; none for an empty name (Unity serializes an unset name as "").</summary>
		public Bone FindBone(string boneName)
		{
			if (string.IsNullOrEmpty(boneName)) return null;
			if (!bones.TryGetValue(boneName, out Bone bone)) bones[boneName] = bone = new Bone();
			return bone;
		}
		public void SetSkin(string skinName) { skin = skinName; }
	}

	public class Bone
	{
		public float x, y, worldX, worldY;
		public float WorldX { get { return worldX; } }
		public float WorldY { get { return worldY; } }
	}

	/// <summary>The animation tracks of a skeleton: what was set on each track is kept; nothing plays.</summary>
	public class AnimationState
	{
		internal readonly object owner;
		readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

		internal AnimationState(object owner) { this.owner = owner; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			return tracks[trackIndex] = new TrackEntry(trackIndex, animationName, loop);
		}
	}

	public class TrackEntry
	{
		readonly string animationName;
		public int TrackIndex { get; private set; }
		public bool Loop { get; set; }

		internal TrackEntry(int trackIndex, string animationName, bool loop) { TrackIndex = trackIndex; this.animationName = animationName; Loop = loop; }
		public override string ToString() { return animationName; }
	}
}
