using UnityEngine;

/// <summary>
/// A circle in the xy plane (the touch hit area of an object).
/// </summary>
public class Sphere
{
	public Vector2 Center;
	public float Radius;

	public Sphere(Vector2 center, float radius)
	{
		Center = center;
		Radius = radius;
	}

	/// <summary>
	/// The sphere around the object's renderers (through the corners of their bounds), relative to
	/// the object's position and at scale 1 (divided by its local x scale).
	/// </summary>
	public static Sphere BoundingSphereForGameObject(GameObject gameObject)
	{
		Bounds bounds = RecursiveAdditions.TotalBounds(gameObject);
		Transform t = gameObject.transform;
		float scale = t.localScale.x;
		return new Sphere((Vec2.New(bounds.center) - Vec2.New(t.position)) / scale, Vec2.New(bounds.extents).magnitude / scale);
	}

	/// <summary>
	/// This sphere scaled by scale, then moved by translation.
	/// </summary>
	public Sphere TS(Vector2 translation, float scale)
	{
		return new Sphere(Center * scale + translation, Radius * scale);
	}
}
