using UnityEngine;

/// <summary>
/// Inventory slot of an object type. A drag on it creates a new object of that type dragged from
/// the GUI and hands it the pan; released over the GUI the new object is dropped, released in the
/// world its view adds it to the realm.
/// </summary>
public class InventoryObjectItem : InventoryItem
{
	public JObjectType Type;

	/// <summary>
	/// Placeholder art, so the item has Bounds.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		Scenes.Quad("InventoryObjectArt", transform, Vector3.zero, Vector2.one);
	}

	/// <summary>
	/// A new pan creates the object at the item and hands the pan to its view's input, which also
	/// plays PickUpItemFromInventory.
	/// </summary>
	public override PanTapGesture Pan {
		set {
			base.Pan = value;
			if (value == null) {
				return;
			}
			JObject jObject = new JObject(Jellies.JObjects.BlueprintForType(Type), true);
			jObject.GuiZPos = transform.position.z;
			jObject.LoadView();
			jObject.Collider.Position = Vec2.New(transform.position) - jObject.Collider.LocalBounds.center;
			jObject.CurrentView.OnRelease = OnRelease;
			jObject.CurrentView.Input.TakePan(value);
		}
	}

	void OnRelease(JObjectView view)
	{
		pan = null;
		if (!view.InGameCamera) {
			view.rootObject.UnloadView();
		}
	}
}
