using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Audio of the Loader. Effects play once on a shared source; a loop keeps playing while it is
/// asked for every frame and stops in the frame after it was not.
/// </summary>
public class SimplyAudio : SubComponent
{
	AudioSource effectSource;
	List<SASource> loops = new List<SASource>();

	public void PlayEffect(SAEffect effect, float volume = 1f, float pitch = -1f)
	{
		if(effect == null) {
			return;
		}
		if(effectSource == null) {
			effectSource = gameObject.AddComponent<AudioSource>();
		}
		// -1 keeps the effect's own pitch.
		effectSource.pitch = pitch < 0 ? effect.Pitch : pitch;
		effectSource.PlayOneShot(effect.Clip, effect.Volume * volume);
	}

	public SASource PlayLoop(SALoop loop, SASource source)
	{
		if(source == null) {
			source = new SASource();
			source.Source = gameObject.AddComponent<AudioSource>();
			loops.Add(source);
		}
		source.LastFrame = Time.frameCount;
		if(!source.Source.isPlaying) {
			source.Source.clip = loop.Clip;
			source.Source.loop = true;
			source.Source.volume = loop.Volume;
			source.Source.Play();
		}
		return source;
	}

	public override void Tick()
	{
		foreach(SASource source in loops) {
			if(source.Source.isPlaying && source.LastFrame < Time.frameCount - 1) {
				source.Source.Stop();
			}
		}
	}
}

public class SAEffect
{
	public AudioClip Clip;
	public float Volume = 1f;
	public float Pitch = 1f;
}

public class SALoop
{
	public AudioClip Clip;
	public float Volume = 1f;
}

/// <summary>A looping source handed back to the caller of PlayLoop.</summary>
public class SASource
{
	public AudioSource Source;
	public int LastFrame;
}
