using UnityEngine;

/// <summary>
/// A tab of the inventory (its art is its renderers) with the list of its category; a tap on it
/// selects it.
/// </summary>
public class InventoryTab : MasterBehaviour
{
	public InventoryCategory Category;
	public InventoryList List;
	/// <summary>
	/// Set by InventoryTabs.PreInventorySetup.
	/// </summary>
	[System.NonSerialized] public InventoryTabs Tabs;

	GuiTap tap;

	public override void Setup()
	{
		tap = new GuiTap(gameObject);
	}

	public override void Tick()
	{
		if (tap.PullTap()) {
			Tabs.SelectTab(this);
		}
	}

	/// <summary>
	/// The rect (GUI camera) around its renderers.
	/// </summary>
	public Rect GetBounds()
	{
		return RecursiveAdditions.TotalBounds(gameObject).RectFromBounds();
	}
}
