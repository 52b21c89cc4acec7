using System;

/// <summary>
/// Toolbar item that opens the inventory while selected. Its compound and object types are those of
/// the inventory's selected item.
/// </summary>
public class InventoryToggleItem : GuiItem
{
	Action closeCompletion;

	public override bool Selected {
		set {
			base.Selected = value;
			Toolbar.Inventory.SetActive(value);
		}
	}

	/// <summary>
	/// Closes the inventory; completion runs once its slide has settled and its list is hidden.
	/// </summary>
	public override void CloseWithCompletion(Action completion)
	{
		Toolbar.Inventory.SetActive(false);
		closeCompletion = completion;
	}

	public override void Tick()
	{
		base.Tick();
		if (closeCompletion != null && Toolbar.Inventory.hidden) {
			Action completion = closeCompletion;
			closeCompletion = null;
			completion();
		}
	}

	public override CompoundType GetCompoundType()
	{
		return Toolbar.Inventory.GetCompoundType();
	}

	public override JObjectType GetObjectType()
	{
		return Toolbar.Inventory.GetObjectType();
	}
}
