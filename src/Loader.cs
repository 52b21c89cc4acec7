/*
 * On Init, creates the touch-input and audio sub-components and exposes the audio one through the
 * static Instance.
 */
using UnityEngine;

public class Loader : RootBehaviour<Loader>
{
	public TouchInputSystem touchInputSystem;
	public SimplyAudio simplyAudio;

	public static SimplyAudio Audio {
		get { return Instance.simplyAudio; }
	}

	public override void Init()
	{
		InitSubComponent(out touchInputSystem);
		InitSubComponent(out simplyAudio);
	}
}
