/*
 * Shows a jelly in an inventory slot that can be dragged into the game. A jelly group is created
 * lazily for the slot's compound type, kept pinned to the slot while idle, and handed to the jelly
 * manager when released over the game camera, after which the next access builds a fresh one.
 * Deinit only marks the slot; Tick destroys it once no drag is held.
 */
using UnityEngine;

public class InventoryJellyItem : InventoryItem
{
	JellyGroupController jellyGroupController;

	CompoundType type;

	bool prepareDestroy;

	JellyGroupController JellyGroupController
    {
		// First access acquires a pooled jelly of the current type, wraps it in a group that
		// reports releases to OnJellyGroupRelease, and registers that group.
		get
        {
			if(jellyGroupController == null)
            {
				JellyController jelly = Jellies.ObjectPool.AcquireJellyController(Jelly.DataFromConnectionAndType(0, type), Vector2.zero);
				jellyGroupController = new JellyGroupController(jelly, OnJellyGroupRelease, true, GetJellyGuiZ());
				jellyGroupController.View.RenderTopgrowth = false;
				jellyGroupController.AddSingleEye();
				Jellies.JellyGroupManager.AddJellyGroup(jellyGroupController);
			}
			return jellyGroupController;
		}
		set{
			if(jellyGroupController != null)
            {
				jellyGroupController.Deinit();
			}
			jellyGroupController = value;
		}
	}

	protected override void DidUpdatePostion() {
		JellyGroupController.SetPositionImmediate( JellyPositionRelativeToObject () );
	}

	public override void SetTargetScale(float scale) {
		base.SetTargetScale (scale);

		JellyGroupController.Scale = scale;
	}

	public override void SetHidden(bool hidden) {
		base.SetHidden(hidden);
		// While dragged, hiding leaves the jelly group active.
		if(Pan != null && hidden) {
			return;
		}
		JellyGroupController.SetActive(!hidden);
	}

	public void SetType(CompoundType type) {
		// A new type tears down the old group so the next access builds one of the new type.
		if(type != this.type) {
			this.type = type;
			JellyGroupController.Deinit();
			Jellies.JellyGroupManager.RemoveJellyGroup(JellyGroupController);
			jellyGroupController = null;
		}
		JellyGroupController.SetPositionImmediate( JellyPositionRelativeToObject() );

	}

	public CompoundType GetCompoundType() {
		return type;
	}

	public override PanTapGesture Pan {
		set {
			base.Pan = value;
			JellyGroupController.Pan = value;
			if(Pan != null) {
				Jellies.Audio.PlayEffect(JelliesAudioHubGame.Instance.PickUpJellyFromInventory, 1, -1);
			}
		}
	}

	public override Vector3 PanOffsetFromPan(PanGesture pan) {
		GameCamera gameCamera = GameCamera.Instance;

		Vector2 viewPositionWorld = JellyGroupController.Position;
		// Offset from the pan's start to the jelly's position, divided by zoom level.
		Vector2 viewPositionWorldToPanPosition = (gameCamera.PositionFromGuiCamera(viewPositionWorld) - pan.PullPanStartPositions()) / gameCamera.ZoomLevel;

		return viewPositionWorldToPanPosition;
	}

	public override void SetPanOffset(Vector3 panOffset) {
		JellyGroupController.SetPanOffset(panOffset);
	}

	public override void Tick () {
		if(prepareDestroy && pan == null) {
			DestroyJellyGroupController();
			Destroy(gameObject);
			return;
		}
		if(!gameObject.activeInHierarchy) {
			return;
		}

		base.Tick();
		// An idle jelly follows the slot's position and z; a moving one is left to its drag.
		if(!JellyGroupController.IsMoving()) {
			JellyGroupController.SetGuiZ(GetJellyGuiZ());
			JellyGroupController.SetPositionImmediate( JellyPositionRelativeToObject() );
		}
	}

	public void OnJellyGroupRelease(JellyGroupController jellyGroupController, Vector3 gamePosition) {
		pan = null;
		// A drop over the game camera gives the group to the jelly manager at the grid cell and
		// clears the field so the slot gets a new jelly; otherwise the pan is cleared and the
		// jelly is put back on the slot.
		if(JellyGroupController.InGameCamera) {
			Vector2 gridPosition = GridUtils.PositionToGridPosition(gamePosition);
			Jellies.JellyManager.DropJellyGroupControllerAtPosition( JellyGroupController, gridPosition, JellyAnimationFlag.APPEAR_AS_NEW, true, true );
            this.jellyGroupController = null;
            JellyGroupController.SetPositionImmediate( JellyPositionRelativeToObject () - new Vector2(0, 2));

			Jellies.JellyGroupManager.RemoveJellyGroup(jellyGroupController);
		} else {
			JellyGroupController.Pan = null;
		}
        JellyGroupController.SetPositionImmediate(JellyPositionRelativeToObject());
		// Reapplies the hidden state now that no pan keeps the jelly shown.
		SetHidden(IsHidden());
	}

	public void Deinit() {
		prepareDestroy = true;
		SetHidden(true);
	}

	Vector2 JellyPositionRelativeToObject() {
		// An item at (4,2) with a jelly 1 by 1 gives (3.5,1.5).
		return Vec2.New(transform.position) - JellyGroupController.Collider.LocalBounds.size /2;
	}

	void DestroyJellyGroupController() {
		JellyGroupController.Deinit();
		Jellies.JellyGroupManager.RemoveJellyGroup(JellyGroupController);
	}

	float GetJellyGuiZ () {
		return transform.position.z + 0.25f;
	}
}
