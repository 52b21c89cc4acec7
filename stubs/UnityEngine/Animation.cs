// Stand-in for the Unity engine: animation curves (linear between keys), clips with events, an
// Animator that plays one looping clip and records triggers, and a ParticleSystem that keeps its
// playing state. Written from the callers.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	/// <summary>Keys in time order; Evaluate interpolates linearly between them and clamps outside.</summary>
	public class AnimationCurve
	{
		readonly Keyframe[] k;
		public AnimationCurve(params Keyframe[] keys) { k = keys; }
		/// <summary>Two keys, linear between them (this stand-in has no tangents).</summary>
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
			new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

		public float Evaluate(float time)
		{
			if (time <= k[0].time) return k[0].value;
			for (int i = 1; i < k.Length; i++)
				if (time < k[i].time)
					return Mathf.Lerp(k[i - 1].value, k[i].value, (time - k[i - 1].time) / (k[i].time - k[i - 1].time));
			return k[k.Length - 1].value;
		}
	}

	public struct AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
		public float length { get; set; }
		public void AddEvent(AnimationEvent evt) => events.Add(evt);
	}

	public class Animator : Component
	{
		float time;
		/// <summary>Stand-in: the looping clip it plays; its events call methods by name on the object.</summary>
		public AnimationClip clip { get; set; }
		/// <summary>Stand-in record: triggers set, in order.</summary>
		public List<string> Triggers { get; } = new List<string>();
		public void SetTrigger(string name) => Triggers.Add(name);

		/// <summary>
		/// Called each frame: the clip time advances by dt while active; each event whose time
		/// is passed calls its method (any visibility) on the object's behaviours; the clip loops.
		/// </summary>
		internal void Advance(float dt)
		{
			if (!gameObject.activeInHierarchy || clip is null || clip.length <= 0) return;
			float from = time, to = time + dt;
			for (float lap = 0; lap < to; lap += clip.length)
				foreach (AnimationEvent e in clip.events)
					if (e.time + lap >= from && e.time + lap < to)
						foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>()) PlayerLoop.Call(b, e.functionName);
			time = to % clip.length;
		}
	}

	public class ParticleSystem : Component
	{
		public bool loop { get; set; } = true;
		public bool isPlaying { get; private set; }
		public void Play() => Play(true);
		/// <summary>Always with the children (the callers pass true).</summary>
		public void Play(bool withChildren) => Set(true);
		public void Stop(bool withChildren) => Set(false);

		void Set(bool playing)
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = playing;
		}
	}
}
