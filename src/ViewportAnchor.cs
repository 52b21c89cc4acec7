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
		// Locked always starts false, so editor following must be re-enabled each load.
		Locked = false;
		CorrectPosition();
	}

	public void CorrectPosition()
	{
		// Anchor indices 0, 1, 2 map to viewport 0, 0.5, 1, so Center/Center is (0.5, 0.5). The
		// object's own z is passed as the viewport depth.
		Vector3 vector = ViewportCamera.ViewportToWorldPoint(new Vector3((float)XAnchor * 0.5f, (float)YAnchor * 0.5f, base.transform.position.z));

		Vector3 position = base.transform.position;
		position.x = vector.x + Anchor.x;
		position.y = vector.y + Anchor.y;

		if (PixelCorrect)
		{
			Vector3 vector2 = ViewportCamera.WorldToScreenPoint(position);
			vector2.x = Mathf.Floor(vector2.x);
			vector2.y = Mathf.Floor(vector2.y);
			// Flooring snaps to the lower-left screen pixel; z survives the round trip, so depth
			// is unchanged.
			position = ViewportCamera.ScreenToWorldPoint(vector2);
		}

		base.transform.position = position;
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
		// Uses depth 0 here, unlike CorrectPosition, so offsets only agree for orthographic
		// cameras.
		Vector3 position = ViewportCamera.ViewportToWorldPoint(new Vector3((float)XAnchor * 0.5f, (float)YAnchor * 0.5f, 0));		
		Anchor.x = base.transform.position.x - position.x;
		Anchor.y = base.transform.position.y - position.y;
	}
}
