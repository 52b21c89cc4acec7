using UnityEngine;

/// <summary>
/// The inventory's tabs, one per category, in a row; a tap on a tab selects it, showing its list
/// and hiding the one before.
/// </summary>
public class InventoryTabs
{
	/// <summary>
	/// In row order; the first is selected at the start.
	/// </summary>
	public InventoryTab[] Tabs;

	Inventory inventory;
	InventoryTab selectedTab;

	/// <summary>
	/// Joins the tabs and their lists to the inventory and selects the first tab, before the lists
	/// are filled.
	/// </summary>
	public void PreInventorySetup(Inventory inventory)
	{
		this.inventory = inventory;
		foreach (InventoryTab tab in Tabs) {
			tab.Tabs = this;
			tab.List.Inventory = inventory;
		}
		selectedTab = Tabs[0];
	}

	/// <summary>
	/// Once the lists are filled: only the selected tab's list shows, and only while the inventory
	/// is not hidden.
	/// </summary>
	public void PostInventorySetup()
	{
		foreach (InventoryTab tab in Tabs) {
			tab.List.SetActive(tab == selectedTab && !inventory.hidden, false);
		}
	}

	public void SelectTab(InventoryTab tab)
	{
		if (tab == selectedTab) {
			return;
		}
		selectedTab.List.SetActive(false, false);
		selectedTab = tab;
		tab.List.SetActive(!inventory.hidden, false);
	}

	/// <summary>
	/// The rect (GUI camera) around every tab.
	/// </summary>
	public Rect GetBounds()
	{
		Rect bounds = Tabs[0].GetBounds();
		foreach (InventoryTab tab in Tabs) {
			bounds = bounds.Encapsulate(tab.GetBounds());
		}
		return bounds;
	}

	public Rect GetCurrentListBounds()
	{
		return selectedTab.List.GetBounds();
	}

	public InventoryTab GetTabForCategory(InventoryCategory category)
	{
		foreach (InventoryTab tab in Tabs) {
			if (tab.Category == category) {
				return tab;
			}
		}
		return null;
	}

	/// <summary>
	/// Puts the tabs side by side from the first tab's place, then lays out the selected list.
	/// </summary>
	public void Layout()
	{
		Vector3 position = Tabs[0].transform.localPosition;
		foreach (InventoryTab tab in Tabs) {
			float halfWidth = tab.GetBounds().width / 2;
			if (tab != Tabs[0]) {
				position.x += halfWidth;
			}
			tab.transform.localPosition = position;
			position.x += halfWidth;
		}
		selectedTab.List.Layout();
	}

	public InventoryList GetListForSelectedTab()
	{
		if (selectedTab == null) {
			return null;
		}
		return selectedTab.List;
	}

	public void LayoutAllLists()
	{
		foreach (InventoryTab tab in Tabs) {
			tab.List.Layout();
		}
	}
}
