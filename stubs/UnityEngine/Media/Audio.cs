// Stand-in for the Unity engine's AudioSource and AudioClip (headless: no sound; plays are recorded).
using System.Collections.Generic;

namespace UnityEngine {
	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		bool playing;
		public AudioClip clip;
		public float volume = 1f;
		public bool mute, loop, playOnAwake = true;
		// Every PlayOneShot call that played, oldest first (for tests).
		public readonly List<(AudioClip clip, float volume)> oneShots = new List<(AudioClip, float)>();

		public bool isPlaying => playing && isActiveAndEnabled;
		// As in the engine, a disabled or inactive source does not play.
		public void Play() { if (isActiveAndEnabled) playing = clip != null; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (isActiveAndEnabled && clip != null) oneShots.Add((clip, volumeScale)); }
	}
}
