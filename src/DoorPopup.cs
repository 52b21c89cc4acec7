using UnityEngine;

/// <summary>
/// The button shown over a door while a character stands in it (pooled in
/// ObjectPool.doorPopupPool, made with new DoorPopup()). While shown, a tap on it, which the
/// InputManager hands over, calls the door's OnButtonPressed.
/// </summary>
public class DoorPopup : IReusable
{
	readonly GameObject button;
	DoorObject door;
	Rect bounds;

	public DoorPopup()
	{
		button = Scenes.Quad("DoorPopup", null, Vector3.zero, Vector2.one);
		button.SetActive(false);
	}

	public void Show(DoorObject door, Vector3 position)
	{
		this.door = door;
		button.transform.position = position;
		bounds = new Rect(position.x - 0.5f, position.y - 0.5f, 1f, 1f);
		button.SetActive(true);
		Jellies.Instance.inputManager.AddPopup(this);
	}

	public void Hide()
	{
		button.SetActive(false);
		Jellies.Instance.inputManager.RemovePopup(this);
	}

	public void PrepareForReuse()
	{
		door = null;
	}

	/// <summary>Whether a game-world position lies on the button.</summary>
	public bool HitTest(Vector2 position)
	{
		return bounds.HitTest(position);
	}

	public void Press()
	{
		door.OnButtonPressed();
	}
}
