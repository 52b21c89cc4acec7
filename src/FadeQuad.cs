using UnityEngine;

/// <summary>
/// Full-screen quad whose material alpha eases each frame: FadeInLoading(true) fades the loading
/// screen in (the quad clears), false covers it again.
/// </summary>
public class FadeQuad : SingleMasterBehaviour<FadeQuad>
{
	public Renderer quad;
	public float Speed = 3f;

	float targetAlpha = 1f;

	public void FadeInLoading(bool fadeIn)
	{
		targetAlpha = fadeIn ? 0f : 1f;
	}

	public override void Tick()
	{
		Color color = quad.material.color;
		color.a = Mathf.MoveTowards(color.a, targetAlpha, Time.deltaTime * Speed);
		quad.material.color = color;
	}
}
