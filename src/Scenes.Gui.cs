/*
 * Builds the game GUI in code and wires it up: a GuiManager; a toolbar with a draw item, an
 * inventory toggle, a scroll ball, a background plate and an active marker; and an inventory panel
 * with one tab and list per category. Pieces are parented with SetParent(..., false), so their
 * local positions are relative to their owner and move with it. Toolbar and manager fields are set
 * only after every piece exists.
 */
using UnityEngine;

/// <summary>
/// The GUI of scene "Game", in the GUI camera's world (orthographic, size 5: y from -5 to 5). The
/// toolbar lays itself out along the bottom edge; the inventory panel slides in on the right,
/// between ActiveX (on screen) and InactiveX (off its right edge).
/// </summary>
public static partial class Scenes
{
	public static GuiManager BuildGui(Camera guiCamera)
	{
		GuiManager guiManager = new GameObject("GuiManager").AddComponent<GuiManager>();
		guiManager.Camera = guiCamera;

		GuiToolbar toolbar = new GameObject("GuiToolbar").AddComponent<GuiToolbar>();
		Transform bar = toolbar.transform;
		DrawItem drawItem = Item<DrawItem>("DrawItem", bar);
		// The draw item is the default in three places: this flag, the toolbar's DefualtItem and
		// the manager's DrawItem.
		drawItem.WantsToBeDefualt = true;
		InventoryToggleItem toggle = Item<InventoryToggleItem>("InventoryToggleItem", bar);

		GameObject ball = new GameObject("ScrollBall", typeof(GuiScrollBall), typeof(HideLerp));
		ball.transform.SetParent(bar, false);
		GuiScrollBall scrollBall = ball.GetComponent<GuiScrollBall>();
		scrollBall.ballTransform = Quad("Ball", ball.transform, Vector3.zero, new Vector2(1.2f, 1.2f)).transform;
		// Both outlines are 1.3 wide around the 1.2 ball, so each shows a 0.05 rim on every side.
		// They sit at z 0.05, apart from the ball.
		scrollBall.inactiveOutline = Quad("InactiveOutline", ball.transform, new Vector3(0, 0, 0.05f), new Vector2(1.3f, 1.3f));
		scrollBall.activeOutline = Quad("ActiveOutline", ball.transform, new Vector3(0, 0, 0.05f), new Vector2(1.3f, 1.3f));
		// The active outline starts hidden, so only the inactive one shows at first.
		scrollBall.activeOutline.SetActive(false);

		// Scaled by the toolbar to the gap width; its height follows (10 x 0.8 at scale 1).
		GameObject plate = new GameObject("BackgroundPlate", typeof(ToolbarBackgroundPlate), typeof(HideLerp));
		plate.transform.SetParent(bar, false);
		plate.transform.localPosition = new Vector3(0, -0.3f, 0);
		Quad("PlateArt", plate.transform, new Vector3(0, 0, 0.1f), new Vector2(10f, 0.8f));

		GameObject marker = Quad("ActiveMarker", bar, new Vector3(0, 0, -0.1f), new Vector2(1.2f, 1.2f));

		Inventory inventory = new GameObject("Inventory").AddComponent<Inventory>();
		inventory.ActiveX = 5.5f;
		inventory.InactiveX = 13f;
		Transform panel = inventory.transform;
		// The panel starts at InactiveX, off screen, and sliding it in moves it 7.5 units left to
		// ActiveX.
		panel.position = new Vector3(inventory.InactiveX, 0.8f, 0);
		inventory.ActiveMarker = Quad("ActiveMarker", panel, new Vector3(0, 0, 0.25f), new Vector2(0.8f, 0.8f));
		inventory.ActiveMarker.SetActive(false);
		InventoryCategory[] categories = { InventoryCategory.Blocks, InventoryCategory.Objects, InventoryCategory.PatternedBlocks };
		inventory.InventoryTabs = new InventoryTabs { Tabs = new InventoryTab[categories.Length] };
		for (int i = 0; i < categories.Length; i++) {
			InventoryTab tab = new GameObject("Tab" + categories[i]).AddComponent<InventoryTab>();
			tab.transform.SetParent(panel, false);
			// Every tab gets the same local position, and every list below does too; only the
			// category and name differ.
			tab.transform.localPosition = new Vector3(-2f, 3.3f, 0);
			Quad("TabArt", tab.transform, Vector3.zero, new Vector2(1.9f, 0.7f));
			tab.Category = categories[i];
			tab.List = new GameObject("List" + categories[i]).AddComponent<InventoryList>();
			tab.List.transform.SetParent(panel, false);
			tab.List.transform.localPosition = new Vector3(-2.4f, 2.2f, 0);
			// Tab i holds categories[i], so the tab order is Blocks, Objects, PatternedBlocks.
			inventory.InventoryTabs.Tabs[i] = tab;
		}

		toolbar.LeftItems = new GuiItem[] { drawItem };
		toolbar.RightItems = new GuiItem[] { toggle };
		toolbar.ScrollBall = scrollBall;
		toolbar.BackgroundPlate = plate.GetComponent<ToolbarBackgroundPlate>();
		toolbar.ActiveMarker = marker;
		toolbar.Inventory = inventory;
		toolbar.InventoryToggle = toggle;
		toolbar.DefualtItem = drawItem;

		guiManager.Toolbar = toolbar;
		guiManager.DrawItem = drawItem;
		return guiManager;
	}

	/// <summary>A toolbar item of 1.5 x 1.5 with its HideLerp.</summary>
	static T Item<T>(string name, Transform toolbar) where T : GuiItem
	{
		// Passing typeof(T) makes the GameObject add the GuiItem component, which GetComponent
		// then returns.
		GameObject item = new GameObject(name, typeof(T), typeof(HideLerp));
		item.transform.SetParent(toolbar, false);
		Quad(name + "Art", item.transform, Vector3.zero, new Vector2(1.5f, 1.5f));
		return item.GetComponent<T>();
	}
}
