// Stand-in for Unity's AudioSource and AudioClip: nothing is heard; the settings are kept, and a source plays for its
// clip's length (a blank clip has length 0, so it ends at once) or until stopped when it loops.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; }
	}

	public class AudioSource : Behaviour
	{
		bool playing, paused;
		float startTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool isPlaying
		{
			get { return playing && !paused && clip != null && isActiveAndEnabled && (loop || Time.time < startTime + clip.length); }
		}

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay)
		{
			if (!isActiveAndEnabled) return;
			playing = true;
			paused = false;
			startTime = Time.time + delay;
		}
		public void Stop() { playing = paused = false; }
		public void Pause() { if (playing) paused = true; }
	}
}
