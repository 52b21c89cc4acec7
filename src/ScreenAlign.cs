using UnityEngine;

/// <summary>
/// The world corners of a camera's view: viewport (0, 0) and (1, 1).
/// </summary>
public static class ScreenAlign
{
	public static Vector2 FrustumBottomLeft(Camera camera)
	{
		return camera.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
	}

	public static Vector2 FrustumTopRight(Camera camera)
	{
		return camera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
	}
}
