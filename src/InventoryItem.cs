/*
 * Base class for inventory slots: tracks selection, hidden state, scale and pan, and eases the
 * slot toward a target local position each Tick; subclasses hook DidUpdatePostion and the pan
 * offset methods.
 */
using UnityEngine;

public class InventoryItem : SingleMasterBehaviour<InventoryItem> {
	bool selected;

	protected PanTapGesture pan;

    Vector3 targetLocalPosition;
	bool initialPositionSet;

	public float GuiZPos;

	protected bool hidden;

	protected float targetScale = 1;

	public void SetLocalPosition(Vector3 position, bool immediate = false) {
		targetLocalPosition = position;
		// Snaps instead of easing when inactive, when asked, or on the first call, and only snaps
		// notify DidUpdatePostion.
		if(!gameObject.activeSelf || immediate || !initialPositionSet) {
			transform.localPosition = targetLocalPosition;
			initialPositionSet = true;
			DidUpdatePostion();
		}
	}

	protected virtual void DidUpdatePostion() {
				
	}

	public virtual bool Selected {
		get {
			return selected;
		}
		set {
			selected = value;
		}
	}

	public virtual Bounds Bounds {
		get {
			Bounds bounds = RecursiveAdditions.TotalBounds(gameObject);
			return bounds;
		}
	}

	public virtual PanTapGesture Pan {
		get {
			return pan;
		}
		set {
			pan = value; 
		}
	}

	public virtual void SetTargetScale(float targetScale) {
		this.targetScale = targetScale;
	}

	public virtual void SetHidden(bool hidden) {
		this.hidden = hidden;
		gameObject.SetActive(!hidden);
	}

	public bool IsHidden() {
		return hidden;
	}

	public override void Tick () {
		float distance = Vec2.New(transform.localPosition - targetLocalPosition).sqrMagnitude;
		if(distance > 0.0001f) {
			Vector3 localPos = Vector3.Lerp(transform.localPosition, targetLocalPosition, Time.deltaTime * 5);
            // While moving, the slot sits one unit behind its target z; the final snap restores
            // the exact target, and the Approximately check skips it once already exact.
            localPos.z = targetLocalPosition.z + 1;
			transform.localPosition = localPos;
		} else if(!Mathf.Approximately(distance, 0)) {
			transform.localPosition = targetLocalPosition;
		}
	}

	public virtual Vector3 PanOffsetFromPan(PanGesture pan) {
		return Vector3.zero;
	}

	public virtual void SetPanOffset(Vector3 panOffset) {

	}
}
