/*
 * Moves a transform between an original and a hidden local position, either snapping at once or
 * easing there each Tick at deltaTime*5.
 */
using UnityEngine;

public class HideLerp : SubComponent{
	bool hidden;

	public Vector3 HiddenLocalPosition;
	public Vector3 OriginalLocalPosition;

	public Transform HiddenTransform;
	Transform GetHiddenTransform() {
		// Falls back to this component's own transform when none is assigned.
		if(HiddenTransform == null) {
			HiddenTransform = transform;
		}
		return HiddenTransform;
	}

	public void SetHidden(bool hidden, bool animated = false) {
		this.hidden = hidden;

		if(!animated) {
			GetHiddenTransform().localPosition = LocalPositionWhenHidden(hidden);
		}
	}

	Vector3 LocalPositionWhenHidden(bool hidden) {
		return hidden ? HiddenLocalPosition : OriginalLocalPosition;
	}

	public override void Tick () {
		GetHiddenTransform().localPosition = Vector3.Lerp(GetHiddenTransform().localPosition, LocalPositionWhenHidden(hidden), Time.deltaTime * 5);
	}
}
