/*
 * Tests the toolbar and inventory: selection and its fallback, the inventory's slide and hide, the
 * layout of items from both screen edges, and taps that set the draw type and play sounds. Tap
 * turns a GUI-world point into a screen point and sends a began touch, then an ended touch, each
 * followed by frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GuiTests
{
	static GuiToolbar Toolbar { get { return Jellies.GuiManager.Toolbar; } }

	/// <summary>A tap at a point of the GUI camera's world, through the stand-in Input.</summary>
	static void Tap(Vector3 guiPosition)
	{
		// Converts through the GUI camera, because the toolbar lives in that camera's world.
		Vector2 p = Jellies.GuiManager.Camera.WorldToScreenPoint(guiPosition);
		Input.SetTouches(new Touch { fingerId = 1, position = p, phase = TouchPhase.Began });
		PlayerLoop.RunFrame();
		// The ended touch is followed by two frames so the release is handled before any asserts.
		Input.SetTouches(new Touch { fingerId = 1, position = p, phase = TouchPhase.Ended });
		PlayerLoop.RunFrames(2);
	}

	[Fact]
	public void DeselectingFallsBackToTheDefaultItem()
	{
		GameFixture.StartGame();
		Toolbar.ToggleItemSelected(Toolbar.InventoryToggle);
		Assert.Same(Toolbar.InventoryToggle, Toolbar.SelectedItem);
		Toolbar.ToggleItemSelected(Toolbar.InventoryToggle);
		// Toggling the selected item again deselects it, and selection falls back to the draw
		// item.
		Assert.Same(Jellies.GuiManager.DrawItem, Toolbar.SelectedItem);
	}

	[Fact]
	public void InventoryHidesItsListOnceAnInactiveSlideSettles()
	{
		GameFixture.StartGame();
		Inventory inventory = Toolbar.Inventory;
		InventoryJellyItem item = inventory.GetComponentsInChildren<InventoryJellyItem>(true)[0];
		inventory.SetActive(true);
		PlayerLoop.RunFrames(120);
		Assert.True(item.gameObject.activeSelf);

		inventory.SetActive(false);
		PlayerLoop.RunFrame();
		Assert.False(inventory.hidden);
		// Right after deactivation the inventory is still sliding, so it is not yet hidden and its
		// items stay active.
		Assert.True(item.gameObject.activeSelf);
		PlayerLoop.RunFrames(120);
		Assert.True(inventory.hidden);
		Assert.False(item.gameObject.activeSelf);
	}

	[Fact]
	public void ToolbarLaysOutFromBothEdgesAndATapTogglesAnItem()
	{
		GameFixture.StartGame();
		GuiItem draw = Jellies.GuiManager.DrawItem;
		GuiItem toggle = Toolbar.InventoryToggle;
		Assert.Equal(-8.89f, draw.Bounds.min.x, 2);
		// The draw item's left edge and the toggle's right edge sit symmetrically at ±8.89.
		Assert.Equal(8.89f, toggle.Bounds.max.x, 2);
		Assert.True(Toolbar.HitTest(Toolbar.ScrollBall.transform.position));

		Tap(toggle.transform.position);
		Assert.Same(toggle, Toolbar.SelectedItem);
		Tap(toggle.transform.position);
		Assert.Same(draw, Toolbar.SelectedItem);
	}

	[Fact]
	public void TappingInventoryItemsSetsTheDrawTypeAndPlaysTheirSounds()
	{
		GameFixture.StartGame();
		Inventory inventory = Toolbar.Inventory;
		Tap(Toolbar.InventoryToggle.transform.position);
		PlayerLoop.RunFrames(120);
		// After 120 frames the inventory has slid to ActiveX, within one decimal.
		Assert.Equal(inventory.ActiveX, inventory.transform.position.x, 1);

		InventoryJellyItem jelly = inventory.GetComponentsInChildren<InventoryJellyItem>()[1];
		Tap(jelly.transform.position);
		Assert.Equal(jelly.GetCompoundType(), Jellies.GuiManager.DrawItem.DrawCompoundType);
		Assert.Equal("JellyWakeUp", AudioSource.Played.Last());

		InventoryTab objects = inventory.InventoryTabs.GetTabForCategory(InventoryCategory.Objects);
		Tap(objects.transform.position);
		InventoryObjectItem bomb = inventory.GetComponentsInChildren<InventoryObjectItem>().First(i => i.Type == JObjectType.Bomb);
		Tap(bomb.transform.position);
		Assert.Equal(JObjectType.Bomb, Toolbar.GetSelectedObjectType());
		Assert.Equal("SelectItemInInventory", AudioSource.Played.Last());
		// Selecting an object does not change the draw type set by the jelly tap.
		Assert.Equal(jelly.GetCompoundType(), Jellies.GuiManager.DrawItem.DrawCompoundType);
	}
}
