using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The items of one inventory tab, children of this object, laid out in rows of Columns cells from
/// its position. A tap on an item selects it; a drag selects it by dragging and hands it the pan,
/// whose positions are game world points.
/// </summary>
public class InventoryList : MasterBehaviour
{
	public float CellSize = 1.2f;
	public int Columns = 5;
	/// <summary>
	/// Set by InventoryTabs.PreInventorySetup.
	/// </summary>
	[System.NonSerialized] public Inventory Inventory;

	List<InventoryItem> items = new List<InventoryItem>();
	bool active;

	TouchReceiver receiver;
	PanTapGesture waitingPan;
	PanTapGesture pressedPan;
	InventoryItem pressedItem;

	public override void Setup()
	{
		receiver = new TouchReceiver(TouchPriority.GUI, touch => ItemAt(touch.Position) != null, true);
		waitingPan = NewPan();
	}

	PanTapGesture NewPan()
	{
		return new PanTapGesture(receiver, touch => GameCamera.Instance.ScreenCordAsWorld(touch.Position), null);
	}

	public override void Tick()
	{
		if (waitingPan.PullPressed()) {
			pressedPan = waitingPan;
			pressedItem = ItemAt(pressedPan.PullRawPanStartPositions());
			waitingPan = NewPan();
		}
		if (pressedPan == null) {
			return;
		}
		if (pressedPan.PullTap()) {
			Inventory.SetSelectedInventoryItem(pressedItem, false);
			pressedPan = null;
		} else if (pressedPan.PullIsPanning()) {
			Inventory.SetSelectedInventoryItem(pressedItem, true);
			pressedItem.Pan = pressedPan;
			pressedItem.SetPanOffset(pressedItem.PanOffsetFromPan(pressedPan));
			pressedPan = null;
		} else if (pressedPan.PullReleased() || pressedPan.PullCancel()) {
			pressedPan = null;
		}
	}

	/// <summary>
	/// The shown item whose cell holds the screen point, or null.
	/// </summary>
	InventoryItem ItemAt(Vector2 screenPosition)
	{
		Vector2 position = Jellies.GuiManager.ScreenToGui(screenPosition);
		foreach (InventoryItem item in items) {
			if (!item.IsHidden() && CellOf(item).HitTest(position)) {
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// The cell (GUI camera) centred on the item.
	/// </summary>
	Rect CellOf(InventoryItem item)
	{
		Vector2 size = new Vector2(CellSize, CellSize);
		return new Rect(Vec2.New(item.transform.position) - size / 2, size);
	}

	/// <summary>
	/// The rect (GUI camera) around the shown items' cells; empty at the list's position when none
	/// shows.
	/// </summary>
	public Rect GetBounds()
	{
		Rect bounds = new Rect(Vec2.New(transform.position), Vector2.zero);
		bool first = true;
		foreach (InventoryItem item in items) {
			if (!item.IsHidden()) {
				bounds = first ? CellOf(item) : bounds.Encapsulate(CellOf(item));
				first = false;
			}
		}
		return bounds;
	}

	public void AddInventoryItem(CompoundType type, bool relayout)
	{
		InventoryJellyItem item = NewItem<InventoryJellyItem>();
		item.SetType(type);
		Add(item, relayout);
	}

	public void AddInventoryItem(JObjectType type, bool relayout)
	{
		InventoryObjectItem item = NewItem<InventoryObjectItem>();
		item.Type = type;
		Add(item, relayout);
	}

	T NewItem<T>() where T : InventoryItem
	{
		GameObject itemObject = new GameObject(typeof(T).Name);
		itemObject.transform.SetParent(transform, false);
		return itemObject.AddComponent<T>();
	}

	void Add(InventoryItem item, bool relayout)
	{
		items.Add(item);
		item.SetHidden(!active);
		if (relayout) {
			Layout();
		}
	}

	/// <summary>
	/// Replaces the jelly items (this is the patterned blocks' list) by items of the given types;
	/// the old ones destroy themselves once no drag holds them.
	/// </summary>
	public void UpdatePatternedItems(List<CompoundType> types)
	{
		items.RemoveAll(item => {
			InventoryJellyItem jellyItem = item as InventoryJellyItem;
			if (jellyItem != null) {
				jellyItem.Deinit();
			}
			return jellyItem != null;
		});
		foreach (CompoundType type in types) {
			AddInventoryItem(type, false);
		}
		Layout();
	}

	/// <summary>
	/// Shows or hides the items. b: no caller shows a meaning (Inventory passes false), so it has
	/// none.
	/// </summary>
	public void SetActive(bool active, bool b)
	{
		this.active = active;
		foreach (InventoryItem item in items) {
			item.SetHidden(!active);
		}
	}

	/// <summary>
	/// Row by row, Columns cells to a row, the first cell at the list's position, rows going down.
	/// </summary>
	public void Layout()
	{
		for (int i = 0; i < items.Count; i++) {
			items[i].SetLocalPosition(new Vector3(i % Columns * CellSize, -(i / Columns) * CellSize, 0));
		}
	}
}
