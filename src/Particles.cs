using UnityEngine;

/// <summary>
/// The game's particle effects. Each field stays null until the effect first fires; FireEffect
/// then creates its placeholder ParticleSystem (hence ref). A fired effect is non-null, its
/// system playing at the last position it fired at.
/// </summary>
public class Particles
{
	public ParticleEffect BombExplotion;
	public ParticleEffect CreateObject;
	public ParticleEffect MagicJelly;
	public ParticleEffect DirectionalJellyReplace;
	public ParticleEffect DirectionalJellyAppear;
	public ParticleEffect DestroyJelly;
	public ParticleEffect PopupJelly;
	public ParticleEffect DroppedJelly;
	public ParticleEffect CreateJelly;

	public void FireEffect(ref ParticleEffect effect, Vector3 position)
	{
		if (effect == null)
			effect = new ParticleEffect { System = new GameObject("ParticleEffect").AddComponent<ParticleSystem>() };
		effect.System.transform.position = position;
		effect.System.Play();
	}
}

/// <summary>
/// A particle effect: its placeholder ParticleSystem.
/// </summary>
public class ParticleEffect
{
	public ParticleSystem System;
}
