// Stand-in for the Unity engine: audio clips and sources. Nothing is heard; a source keeps its state
// and AudioSource.Played records the clips started. Written from the callers.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>In seconds.</summary>
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	public class AudioSource : Component
	{
		bool playing;
		float startTime;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;

		/// <summary>Stand-in record: the names of the clips started since the last Clear.</summary>
		public static List<string> Played { get; } = new List<string>();

		/// <summary>Since Play and until Stop; without loop, until the clip's length (at this pitch) has passed.</summary>
		public bool isPlaying => playing && (loop || clip is null || Time.time - startTime <= clip.length / Mathf.Abs(pitch));

		public void Play()
		{
			playing = true;
			startTime = Time.time;
			Played.Add(clip?.name);
		}
		public void Stop() => playing = false;
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Played.Add(clip.name);
	}
}
