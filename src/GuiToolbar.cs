/*
 * Lays out and controls the bottom toolbar on the GUI camera: left items are packed from the left
 * edge, right items from the right edge, and the scroll ball and background plate are scaled to
 * fill the gap. It tracks one selected item, moves a spinning marker onto it, and falls back to
 * DefualtItem on deselection. Hiding either slides pieces through their HideLerps or moves the
 * whole toolbar down, which Tick eases toward TargetPosition.
 */
using UnityEngine;

public class GuiToolbar : MasterBehaviour{
	public GuiItem[] LeftItems;
	public GuiItem[] RightItems;
	public GuiScrollBall ScrollBall;
    public ToolbarBackgroundPlate BackgroundPlate;
    public GameObject ActiveMarker;
	public Rect LeftBounds;
	public Rect RightBounds;
    public Rect BackgroundBounds;
	public Inventory Inventory;
	public InventoryToggleItem InventoryToggle;

	public GuiItem DefualtItem;

	Quaternion ActiveMarkerTargetRotation;

	GuiItem selectedItem;
	public GuiItem SelectedItem {
		get {
			return selectedItem;
		}
	}

	Vector3 TargetPosition;
	Vector3 originalPosition;

	bool active;

	public Material guiItemMaterial;

	/// <summary>
	/// With hideScrollBall false only the item and plate HideLerps move, leaving the ball in place;
	/// otherwise the whole toolbar's target drops by the ball's height plus 0.5 and snaps there
	/// unless animated.
	/// </summary>
	public void SetHidden(bool hidden, bool animated = false, bool hideScrollBall = true) {
		if(!hideScrollBall) {
			foreach(GuiItem item in LeftItems) {
				item.HideLerp.SetHidden(hidden, animated);
			}
            BackgroundPlate.HideLerp.SetHidden(hidden, animated);
			foreach(GuiItem item in RightItems) {
				item.HideLerp.SetHidden(hidden, animated);
			}
		} else {
			Vector3 hiddenPosition = originalPosition;
			hiddenPosition.y -= RecursiveAdditions.TotalBounds(ScrollBall.gameObject).size.y + 0.5f;
			TargetPosition = hidden ? hiddenPosition : originalPosition;

			if(!animated) {
				transform.position = TargetPosition;
			}
		}
	}

	public void SetLeftSideHidden(bool hidden, bool animated = false) {
		foreach(GuiItem item in LeftItems) {
			item.HideLerp.SetHidden(hidden, animated);
		}
		ScrollBall.HideLerp.SetHidden(hidden, animated);
        BackgroundPlate.HideLerp.SetHidden(hidden, animated);
	}
	public void SetRightSideHidden(bool hidden, bool animated = false) {
		foreach(GuiItem item in RightItems) {
			item.HideLerp.SetHidden(hidden, animated);
		}
	}

	public void SelectItem(GuiItem nextItem) {
		// Reselecting the current item does nothing; null means DefualtItem, which must then be
		// set.
		if(selectedItem == nextItem) {
			return;
		}

		if(selectedItem != null) {
				selectedItem.Selected = false;
		}

		if(nextItem == null) {
			nextItem = DefualtItem;
		}

        // An item flagged WantsToBeDefualt becomes the fallback for later deselections.
        if(nextItem.WantsToBeDefualt) {
            DefualtItem = nextItem;
        }

		nextItem.Selected = true;
		ActiveMarker.SetActive(true);
        if(nextItem.ActiveMarkerMesh != null) {
            ActiveMarker.GetComponent<MeshFilter>().mesh = nextItem.ActiveMarkerMesh;
        }
		// The marker's local position is saved and reapplied after reparenting, so it keeps the
		// same offset on the new item.
		Vector3 position = ActiveMarker.transform.localPosition;
		ActiveMarker.transform.parent = nextItem.transform;
		ActiveMarker.transform.localPosition = position;

		selectedItem = nextItem;
	}

	public bool Active {
		get {
			return active;
		}
		set {
			active = value;
			foreach(GuiItem item in LeftItems) {
				item.Active = active;
			}
			foreach(GuiItem item in RightItems) {
				item.Active = active;
			}
			ScrollBall.Active = active;
		}
	}

	Vector3 HiddenOffset() {
		return Vector3.down * (RecursiveAdditions.TotalBounds(ScrollBall.gameObject).size.y + 0.5f);
	}

	public bool HitTest(Vector2 guiCameraPosition) {
		return BackgroundBounds.HitTest(guiCameraPosition) || LeftBounds.HitTest(guiCameraPosition) || RightBounds.HitTest(guiCameraPosition) || Inventory.HitTest(guiCameraPosition);
	}

	public void LayoutItems() {
    	Vector2 screenBottomLeft = ScreenAlign.FrustumBottomLeft(Jellies.GuiManager.Camera);
    	Vector2 screenTopRight = ScreenAlign.FrustumTopRight(Jellies.GuiManager.Camera);

		Vector2 leftItemsPosition = screenBottomLeft;

		// The toolbar origin goes to the GUI camera's bottom-left frustum corner, and items are
		// then placed in local coordinates from zero; Setup records originalPosition only after
		// this move.
		transform.position = leftItemsPosition;
		leftItemsPosition = Vector3.zero;

        Vector3 hiddenOffset = HiddenOffset();

		// Each left item is centred on its extents and the cursor advances by its width: widths 1
		// and 2 give centres at 0.5 and 2, ending at 3. The hidden position is the laid-out one
		// shifted down.
		foreach(GuiItem item in LeftItems) {
			Bounds bounds = item.Bounds;
            HideLerp hideLerp = item.HideLerp;

            Vector3 position = item.transform.position;
			Vector3 pos = item.LocalPosition = new Vector3(leftItemsPosition.x + bounds.extents.x, leftItemsPosition.y + bounds.extents.y, position.z);
            hideLerp.OriginalLocalPosition = pos;
            item.HideLerp.HiddenLocalPosition = item.HideLerp.OriginalLocalPosition + hiddenOffset;
			leftItemsPosition.x += bounds.size.x;
            item.Toolbar = this;
		}

		Vector2 rightItemsPosition = Vector2.zero;
		// Right items start at the frustum width and walk leftward the same way, so
		// rightItemsPosition.x ends at the right group's left edge.
		rightItemsPosition.x = screenTopRight.x - screenBottomLeft.x;

		foreach(GuiItem item in RightItems) {
			Bounds bounds = item.Bounds;
            HideLerp hideLerp = item.HideLerp;
            
            Vector3 position = item.transform.position;
			Vector3 pos = item.LocalPosition = new Vector3(rightItemsPosition.x - bounds.extents.x, rightItemsPosition.y + bounds.extents.y, position.z);
            hideLerp.OriginalLocalPosition = pos;
            item.HideLerp.HiddenLocalPosition = item.HideLerp.OriginalLocalPosition + hiddenOffset;
			rightItemsPosition.x -= bounds.size.x;
            item.Toolbar = this;
		}

		// Both bounds use the first left item's height, so LeftItems must not be empty; the rects
		// are in world coordinates, offset by the bottom-left corner.
		float itemHeight = LeftItems[0].Bounds.size.y;

		RightBounds = new Rect(screenBottomLeft.x + rightItemsPosition.x, screenBottomLeft.y, screenTopRight.x - (screenBottomLeft.x + rightItemsPosition.x), itemHeight);
		LeftBounds = new Rect(screenBottomLeft.x, screenBottomLeft.y, leftItemsPosition.x, itemHeight);

		Bounds ballBounds = RecursiveAdditions.TotalBounds(ScrollBall.gameObject);
		// The ball scales to fill the gap between groups: a screen width of 10 with groups 3 wide
		// each leaves a gap of 4, so a ball 2 wide gets ratio 2, centred at x 5 and lifted by
		// 0.125 of its half-height times the ratio.
		Vector2 gap = rightItemsPosition - leftItemsPosition;
		float newWidth = gap.x;
		float ratio = newWidth / ballBounds.size.x;

		Vector2 center = (leftItemsPosition + rightItemsPosition) / 2;
		center.y = center.y + 0.125f * ballBounds.extents.y * ratio;

        HideLerp ballHideLerp = ScrollBall.HideLerp;
        Vector3 ballOriginalPosition = ballHideLerp.OriginalLocalPosition = ScrollBall.LocalPosition = new Vector3(center.x, center.y, ScrollBall.LocalPosition.z);
        ballHideLerp.HiddenLocalPosition = ballOriginalPosition + hiddenOffset;
		ScrollBall.Scale = ratio;


        float backgroundRatio = newWidth;


        //BackgroundPlate

        Bounds plateBounds = RecursiveAdditions.TotalBounds(BackgroundPlate.gameObject, true);
    	// The plate spans the same gap, keeps its own local y offset above the ball centre and
    	// takes the ball's z.
    	ratio = backgroundRatio / plateBounds.size.x;

        HideLerp plateHideLerp = BackgroundPlate.HideLerp;
        Vector3 plateOriginalPosition = plateHideLerp.OriginalLocalPosition = BackgroundPlate.transform.localPosition = new Vector3(center.x, center.y + BackgroundPlate.transform.localPosition.y, ScrollBall.LocalPosition.z);
        plateHideLerp.HiddenLocalPosition = plateOriginalPosition + hiddenOffset;
        BackgroundPlate.transform.localScale = new Vector3(ratio, ratio, ratio);

        Bounds newBounds = RecursiveAdditions.TotalBounds(BackgroundPlate.gameObject, true);
        BackgroundBounds = new Rect(newBounds.min, newBounds.size);
	}

	public override void Init () {
	}

	public override void Setup () {
		ActiveMarker.SetActive(false);

		LayoutItems();

		TargetPosition = originalPosition = transform.position;
	}

	public override void LateSetup () {
		// Selection happens in LateSetup, then the selected item's compound type is pushed to the
		// GUI draw item.
		SelectItem(DefualtItem);

        Jellies.GuiManager.DrawItem.DrawCompoundType = GetSelectedCompoundType();
	}

	public override void Tick () {
		// The marker's target angle advances 50 degrees per second about z and is approached by
		// slerp; the toolbar eases toward TargetPosition at deltaTime*5.
		ActiveMarkerTargetRotation = Quaternion.Euler( 0, 180, Time.time * 50 );
		ActiveMarker.transform.rotation = Quaternion.Slerp(ActiveMarker.transform.rotation, ActiveMarkerTargetRotation, Time.deltaTime * 5);

    	transform.position = Vector3.Lerp(transform.position, TargetPosition, Time.deltaTime * 5);
	}

	public void DeselectItem() {
			SelectItem(null);
	}

	/// <summary>
	/// Needs a current selection; the closing item gets the completion before the toolbar falls
	/// back to the default.
	/// </summary>
	public void DeselectWithCompletion(System.Action completion) {
		selectedItem.CloseWithCompletion(completion);
		SelectItem(null);
	}

	public void DeselectItem(GuiItem item) {
		if(item != selectedItem) {
			return;
		}
		SelectItem(null);
	}

	public void ItemDeselected(GuiItem item) {
		if(selectedItem == item) {
			SelectItem(null);
		}
	}

	public bool IsItemSelected(GuiItem item) {
		return selectedItem == item;
	}

	public void ToggleItemSelected(GuiItem item) {
		if(selectedItem != item) {
			SelectItem(item);
		} else {
			SelectItem(null);
		}
	}

    public CompoundType GetSelectedCompoundType() {
        // None only before the first selection, as SelectItem never stores null.
        if(selectedItem == null) {
            return CompoundType.None;
        }

        return selectedItem.GetCompoundType();
    }

    public JObjectType GetSelectedObjectType()
    {
        if(selectedItem == null)
        {
            return JObjectType.None;
        }
        
        return selectedItem.GetObjectType();
    }

    public void SelectDefaultItem() {
        SelectItem(DefualtItem);
    }
}
