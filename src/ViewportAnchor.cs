/*
 * Keeps the object at a stored offset from a chosen viewport corner, edge midpoint or centre,
 * optionally snapped to whole screen pixels. CorrectPosition applies the offset, UpdateAnchor
 * takes it from the current position, and in the editor a Locked object is reapplied on each
 * render.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ViewportAnchor : MonoBehaviour
{
	public Vector2 Anchor = Vector2.zero;

	public Camera ViewportCamera;

	public bool PixelCorrect;

	[IntList(new string[] { "Left", "Center", "Right" }, new int[] { 0, 1, 2 })]
	public int XAnchor;

	[IntList(new string[] { "Bottom", "Center", "Top" }, new int[] { 0, 1, 2 })]
	public int YAnchor;

	public bool Locked;

	private void Awake()
	{
		Locked = false;
		CorrectPosition();
	}

	public void CorrectPosition()
	{
		// XAnchor and YAnchor of 0, 1 or 2 map to viewport 0, 0.5 or 1, so Right and Top gives (1,
		// 1), at the object's own depth.
		Vector3 anchorPoint = ViewportCamera.ViewportToWorldPoint(new Vector3(XAnchor * 0.5f, YAnchor * 0.5f, transform.position.z));

		Vector3 position = transform.position;
		position.x = anchorPoint.x + Anchor.x;
		position.y = anchorPoint.y + Anchor.y;

		if (PixelCorrect)
		{
			Vector3 screenPoint = ViewportCamera.WorldToScreenPoint(position);
			// Flooring snaps to a pixel edge, for example 101.7 becomes 101, before converting
			// back to world space.
			screenPoint.x = Mathf.Floor(screenPoint.x);
			screenPoint.y = Mathf.Floor(screenPoint.y);
			position = ViewportCamera.ScreenToWorldPoint(screenPoint);
		}

		transform.position = position;
	}

	// If the object is locked to its position, keep it anchored while rendering in the editor.
	private void OnRenderObject()
	{		
		if (Application.isEditor)
		{			
			if (Locked)
			{
				CorrectPosition();
			}
		}
	}

	// Takes the anchor offset from the object's current position.
	public void UpdateAnchor()
	{
		Vector3 position = ViewportCamera.ViewportToWorldPoint(new Vector3(XAnchor * 0.5f, YAnchor * 0.5f, 0));		
		// Stores current position minus anchor point, the offset that CorrectPosition adds back.
		Anchor.x = transform.position.x - position.x;
		Anchor.y = transform.position.y - position.y;
	}
}
