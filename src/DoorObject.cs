/*
 * Moves characters between the outdoor realm and the other realm through a door. A character
 * standing on the door brings up a pooled popup after a short delay. A tap or OnButtonPressed
 * calls SwitchRealm, which clears inside-base jellies when leaving the outdoors, starts the door
 * swinging and passes the realm switch a callback that teleports overlapping characters. The popup
 * goes back to its pool when hidden or when the object is deleted.
 */
using UnityEngine;

public class DoorObject : JObjectView
{
	public Transform Door;
	public int RoomSize = 2;
	private DoorPopup popup;
	private Vector3 doorOrgRot;
	private bool openingDoor;
	private float popupTimer;
	private bool isDeleted;
	CharacterRealmTeleporter characterRealmTeleporter = new CharacterRealmTeleporter();

	public override void Setup()
	{
		base.Setup();
		this.doorOrgRot = this.Door.eulerAngles;
		this.openingDoor = false;
	}

	public override void OnTap()
	{
		this.SwitchRealm();
	}

	private void SwitchRealm()
	{
		if (!this.rootObject.InGameCamera || this.IsMoving())
		{
			return;
		}
		Realm otherRealm = Jellies.CurrentWorld.GetNotCurrentRealm();
		if (Jellies.CurrentWorld.CurrentRealm == Jellies.CurrentWorld.OutdoorRealm)
		{
			// Covers RoomSize+2 rows upward from the door and 2*RoomSize+1 columns centred on it.
			// With RoomSize 2 that is rows Y to Y+3 and columns X-2 to X+2, 20 cells in the other
			// realm.
			for (int i = 0; i < this.RoomSize + 2; i++)
			{
				int y = this.rootObject.GridPosition.Y + i;
				for (int j = 0; j <= this.RoomSize * 2; j++)
				{
					int x = this.rootObject.GridPosition.X + (j - this.RoomSize);
					Vector2 cell = new Vector2(x, y);
					Jelly jelly = otherRealm.JellyManager.JellyAtPosition(cell);
					if (jelly != null && jelly.CompoundType == Section.InsideBaseJellyCompundType)
					{
						otherRealm.JellyManager.RemoveJellyAtPosition(cell, JellyAnimationFlag.REMOVE_AS_PICKED_UP);
					}
				}
			}
		}
		this.openingDoor = true;
		Jellies.Audio.PlayEffect(JelliesAudioHubGame.Instance.DoorOpens, 1f, -1f);
		// Subtracting Vector2.left steps right, so this point is one unit up and half the collider
		// width right of the collider position.
		Jellies.Instance.SwitchRealm(this, this.rootObject.Collider.Position + Vector2.up - Vector2.left * this.rootObject.Collider.LocalBounds.width / 2f,
			delegate
		{
			// The teleporter is one reused instance, so Reset sets the target realm and landing
			// spot before each visit. The landing spot is the collider position plus the view
			// offset.
			this.characterRealmTeleporter.Reset(otherRealm.Id, this.rootObject.Collider.Position + Vec2.New(this.offset));
			Jellies.CollisionSystem.VisitCollidersWithinRect(this.rootObject.Collider.Bounds, CollisionLayer.Characters, this.characterRealmTeleporter);
		});
	}

	public void OnButtonPressed()
	{
		if (!this.rootObject.InGameCamera)
		{
			return;
		}
		this.SwitchRealm();
	}

	public override void Tick()
	{
		base.Tick();
		if (this.isDeleted)
		{
			return;
		}
		if (!this.rootObject.InGameCamera)
		{
			this.popupTimer = 0f;
			return;
		}
		// The timer counts only while a character overlaps an idle door. It must pass 0.12 seconds
		// before a popup is taken from the pool.
		if (this.IsMoving() || this.openingDoor || !Jellies.CollisionSystem.HitTest(this.rootObject.Collider.Bounds, CollisionLayer.Characters))
		{
			this.HidePopup();
			this.popupTimer = 0f;
		}
		else
		{
			this.popupTimer += Time.deltaTime;
			if (this.popup == null && this.popupTimer > .12f)
			{
				this.popup = Jellies.ObjectPool.doorPopupPool.AcquireReusable();
				this.popup.Show(this, this.transform.position + new Vector3(0f, 2f, 0f));
			}
		}
		if (this.openingDoor)
		{
			Vector3 eulerAngles = this.Door.eulerAngles;
			// Each frame eases the Y rotation toward 90 degrees below its Setup value, at rate
			// 4*deltaTime.
			eulerAngles.y = Mathf.Lerp(eulerAngles.y, this.doorOrgRot.y - 90f, 4f * Time.deltaTime);
			this.Door.eulerAngles = eulerAngles;
		}
	}

	void HidePopup()
	{
		if (this.popup == null)
		{
			return;
		}
		this.popup.Hide();
		Jellies.ObjectPool.doorPopupPool.ReleaseReusable(this.popup);
		this.popup = null;
	}

	public override void OnDeleteObject()
	{
		this.isDeleted = true;
		this.HidePopup();
	}

	/// <summary>
	/// Moves each visited character controller into the stored realm and sets it at the stored
	/// position, skipping colliders owned by anything else.
	/// </summary>
	private class CharacterRealmTeleporter : CollisionSystem.IColliderVisitor
	{
		private Vector2 teleportPosition;
		private int otherRealmId;
		public CharacterRealmTeleporter()
		{
		}

		public void Reset(int otherRealmId, Vector2 teleportPosition)
		{
			this.otherRealmId = otherRealmId;
			this.teleportPosition = teleportPosition;
		}

		public void Visit(ICollider collider)
		{
			JCharacterController jCharacterController = collider.Owner as JCharacterController;
			if (jCharacterController != null)
			{
				jCharacterController.MoveToRealm(this.otherRealmId);
				jCharacterController.Collider.Position = this.teleportPosition;
			}
		}
	}
}
