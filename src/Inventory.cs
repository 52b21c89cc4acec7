/*
 * Runs a sliding inventory panel: SetActive moves its target x between ActiveX and InactiveX, and
 * Tick eases the panel there, then hides the selected tab's list once an inactive panel arrives.
 * LateSetup fills the tab lists from the inventory manager, adding items without relayout and
 * laying out once. One selected item is tracked, with a spinning marker parented to it and a
 * jelly's compound type passed to the GUI draw item.
 */
using UnityEngine;
using System.Collections.Generic;

public class Inventory : MasterBehaviour {
	public GameObject ActiveMarker;
	public InventoryTabs InventoryTabs;

	InventoryItem selectedInventoryItem;

	Quaternion ActiveMarkerTargetRotation;

	public float ActiveX;
	public float InactiveX;
    
	public bool active;
	public bool hidden;

	Vector3 targetPosition;

	public Rect Bounds {
		get {
			Bounds bounds = RecursiveAdditions.TotalBounds(gameObject);
			Rect rectConvert = new Rect(bounds.min, bounds.size);
			return rectConvert;
		}
	}

	public override void LateSetup() {
		InventoryTabs.PreInventorySetup(this);
		// Only x of targetPosition changes later, so y and z stay where the panel started.
		targetPosition = transform.position;

		SetActive(false, true);

		CreateListsFromInventory();

		InventoryTabs.PostInventorySetup();
	}

	public override void Tick () {

		// Eases at deltaTime*8 until within about 0.03 units; an inactive, still visible panel is
		// hidden only after arriving, so its list stays shown while sliding out.
		if((transform.position - targetPosition).sqrMagnitude > 0.001f) {
			Vector3 moved = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * 8);
			transform.position = moved;
		} else if(!active && !hidden) {
			SetHidden(true);
		}

		// The marker spins only while the panel is visible.
		if(hidden) {
			return;
		}

		UpdateActiveMarkerPosition();
	}

	public bool HitTest(Vector2 guiCameraPosition) {
		return InventoryTabs.GetBounds().HitTest(guiCameraPosition) || InventoryTabs.GetCurrentListBounds().HitTest(guiCameraPosition);
	}

	public void SetActive(bool active, bool immediate = false) {
		targetPosition.x = active ? ActiveX : InactiveX;
		if(immediate) {
			transform.position = targetPosition;
		}
		this.active = active;
		// Every call unhides, including deactivation, which leaves hiding to Tick after the slide.
		SetHidden(false);
	}

	public bool IsActive() {
		return active;
	}

	public void SetSelectedInventoryItem(InventoryItem inventoryItem, bool selectByDragging)	{
        // Compared before overwriting so the sound below plays only for a newly chosen item.
        bool differentItem = inventoryItem != selectedInventoryItem;
		selectedInventoryItem = inventoryItem;
		ActiveMarker.SetActive(inventoryItem != null);

		if(inventoryItem != null) {
			ActiveMarker.transform.parent = selectedInventoryItem.transform;
			ActiveMarker.transform.localPosition = new Vector3(0, 0, 0.25f);

            CompoundType type = GetCompoundType();
            if(type != CompoundType.None) {
                Jellies.GuiManager.DrawItem.DrawCompoundType = type;
            }

            // Dragged selections stay silent; a tap plays a jelly sound for compound types and a
            // plain select sound for anything else.
            if(!selectByDragging && differentItem) {
                if(type != CompoundType.None) {
                    Jellies.Audio.PlayEffect(JelliesAudioHubGame.Instance.JellyWakeUp, 1, -1);
                } else {
                    Jellies.Audio.PlayEffect(JelliesAudioHubGame.Instance.SelectItemInInventory, 1, -1);
                }
            }
		} else {
			// With no selection the marker goes back under the panel, inactive.
			ActiveMarker.transform.parent = transform;
		}
	}

	public void AddInventoryItem(JellyType type, bool relayout = true)
    {
		InventoryTab inventoryTab = InventoryTabs.GetTabForCategory(InventoryCategory.Blocks);
		// A single jelly becomes a compound whose other three slots are Empty.
		inventoryTab.List.AddInventoryItem(new CompoundType(type, JellyType.Empty, JellyType.Empty, JellyType.Empty), relayout);
		if(relayout) {
			InventoryTabs.Layout();
		}
	}

	public void AddInventoryItem(JObjectType type, bool relayout = true)
    {
		JObjectBlueprint blueprint = Jellies.JObjects.BlueprintForType(type);
		// Objects go to the tab matching their blueprint's category.
		InventoryTab inventoryTab = InventoryTabs.GetTabForCategory(blueprint.InventoryCategory);
		inventoryTab.List.AddInventoryItem(type, relayout);
        if(relayout) {
			InventoryTabs.Layout();
		}
	}

	public void UpdatePatternedItems(List<CompoundType> newPatternedItems) {
		InventoryTab inventoryTab = InventoryTabs.GetTabForCategory(InventoryCategory.PatternedBlocks);

		inventoryTab.List.UpdatePatternedItems(newPatternedItems);
        InventoryTabs.Layout();
	}

	public CompoundType GetCompoundType() {
        // Only jelly items carry a compound type; other selections and no selection give None.
        InventoryJellyItem jellyItem = selectedInventoryItem as InventoryJellyItem;
        if(jellyItem != null) {
            return jellyItem.GetCompoundType();
        }
        return CompoundType.None;
	}

    public JObjectType GetObjectType() {
        InventoryObjectItem objectItem = selectedInventoryItem as InventoryObjectItem;
        if(objectItem != null) {
            return objectItem.Type;
        }
        return JObjectType.None;
    }

	void UpdateActiveMarkerPosition() {
		ActiveMarkerTargetRotation = Quaternion.Euler( 0, 180, Time.time * -50 );
		ActiveMarker.transform.rotation = Quaternion.Slerp(ActiveMarker.transform.rotation, ActiveMarkerTargetRotation, Time.deltaTime * 5);
	}

	void SetHidden(bool hidden) {
		this.hidden = hidden;
		InventoryList inventoryList = InventoryTabs.GetListForSelectedTab();

		if(inventoryList != null) {
			inventoryList.SetActive(!hidden, false);
		}
	}

	void CreateListsFromInventory() {
		List<JellyType> blockInventoryList = Jellies.InventoryManager.JellyTypes;
        List<JObjectType> objectInventoryList = Jellies.InventoryManager.JObjectTypes;

		foreach(JellyType type in blockInventoryList) {
			AddInventoryItem(type, false);
		}

		foreach(JObjectType type in objectInventoryList) {
			AddInventoryItem(type, false);
		}
		UpdatePatternedItems(Jellies.InventoryManager.PatternJellies.AllValuesAsList());
		InventoryTabs.Layout();

		InventoryTabs.LayoutAllLists();
	}
}
