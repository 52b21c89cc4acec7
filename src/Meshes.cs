using UnityEngine;

/// <summary>
/// The jelly mesh library and the blend curves.
/// </summary>
public class Meshes
{
	public JellyMeshLib JellyMeshLib = new JellyMeshLib();
	/// <summary>
	/// Merge and appear blends: eases in with a small jelly overshoot and settles at 1.
	/// </summary>
	public AnimationCurve JellyMergeCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.7f, 1.1f), new Keyframe(1f, 1f));
	/// <summary>
	/// Prepare-remove blends.
	/// </summary>
	public AnimationCurve JellyPrepareCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
}
