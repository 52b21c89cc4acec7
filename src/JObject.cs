/*
 * Models one placed world object built from a blueprint. Assigning Blueprint takes bounds from the
 * prefab's BoxCollider2D, chooses a collision layer and directions, and builds a collider at the
 * current grid position. For moving objects it also builds a MovingPlatform. AddCollider and
 * RemoveCollider register the collider with a realm, while LoadView and UnloadView create or
 * destroy the view and its input registration. The grid position follows collider moves, and Clone
 * copies position, blueprint and persistent state but no view.
 */
using System;
using UnityEngine;

public class JObject : IColliderOwner
{
	public bool pendingCreateEffect;
	public bool pendingTapCreateAnimation;

	public bool LoadedFromDisk;

	public JObject()
	{
		// The default is 18, as traced in DefaultMovementGridPosition.
		MovingObjectState.MovementGridPosition = DefaultMovementGridPosition();
	}

	public JObject(JObjectBlueprint blueprint, bool draggedFromGui = false)
	{
		// DraggedFromGui must be set before InGameCamera, because that setter ignores writes
		// unless the object was dragged from the GUI.
		DraggedFromGui = draggedFromGui;
		InGameCamera = !draggedFromGui;
		MovingObjectState.MovementGridPosition = DefaultMovementGridPosition();
		// The collider is built from gridPosition as it is now, so a position set later with
		// SetGridPosition does not move it.
		Blueprint = blueprint;
	}

	public struct PersistentState
	{
		public bool ToggleOn;
	}
	
	public struct MovingObjectPersistentState
	{
		public byte Timeslot;
		public byte MovementGridPosition;
	}

	public JObjectBlueprint Blueprint
	{
		get { return orgBlueprint; }
		set
		{
			orgBlueprint = value;
					
			if (orgBlueprint.Prefab == null)
			{
				Debug.LogWarning ("Oooops! Object blueprint ("+orgBlueprint.Name+") has no Prefab assigned."); 
			}

            // The bounds center sits at half the blueprint width and at the collider's y offset;
            // for example, a Size.x of 2 gives a center x of 1, and the size comes from the prefab
            // collider with z 0.
            BoxCollider2D boxCollider2D = orgBlueprint.Prefab.GetComponent<BoxCollider2D>();
            localBounds = new Bounds(
				new Vector3(orgBlueprint.Size.x / 2f, boxCollider2D.offset.y, 0f),
                new Vector3(boxCollider2D.size.x, boxCollider2D.size.y, 0f));


			// The first match wins: Blocking, Collectible and Climbable override any edge
			// behaviour, and the jelly-behaviour layer is used only when none of those apply and
			// at least one edge is not NoJump.
			CollisionLayer layer = CollisionLayer.Objects;
			if (orgBlueprint.ColliderBehaviour == JObjectBlueprint.CollisionBehaviour.Blocking)
			{
				layer = CollisionLayer.BlockingObjects;
			}
			else if (orgBlueprint.ColliderBehaviour == JObjectBlueprint.CollisionBehaviour.Collectible)
			{
				layer = CollisionLayer.CollectibleObjects;
			}
			else if (orgBlueprint.ColliderBehaviour == JObjectBlueprint.CollisionBehaviour.Climbable)
			{
				layer = CollisionLayer.ClimbableObjects;
			}
			else if (orgBlueprint.TopBehaviour != JObjectBlueprint.EdgeBehaviour.NoJump ||
					 orgBlueprint.BottomBehaviour != JObjectBlueprint.EdgeBehaviour.NoJump ||
					 orgBlueprint.LeftBehaviour != JObjectBlueprint.EdgeBehaviour.NoJump ||
					 orgBlueprint.RightBehaviour != JObjectBlueprint.EdgeBehaviour.NoJump)
			{
				layer = CollisionLayer.JellyBehaviourObjects;
			}

			if (layer == CollisionLayer.JellyBehaviourObjects)
			{
				// When we go the wrong way -> JUMP, if you go up -> fall down
				CollisionDirection direction = CollisionDirection.None;
				// Each jump-enabled edge maps to the opposite movement; for example, a blueprint
				// with only TopBehaviour set gets direction Down alone.
				if (orgBlueprint.TopBehaviour != JObjectBlueprint.EdgeBehaviour.NoJump)
				{
					direction |= CollisionDirection.Down;
				}
				if (orgBlueprint.BottomBehaviour != JObjectBlueprint.EdgeBehaviour.NoJump)
				{
					direction |= CollisionDirection.Up;
				}
				if (orgBlueprint.LeftBehaviour != JObjectBlueprint.EdgeBehaviour.NoJump)
				{
					direction |= CollisionDirection.Right;
				}
				if (orgBlueprint.RightBehaviour != JObjectBlueprint.EdgeBehaviour.NoJump)
				{
					direction |= CollisionDirection.Left;
				}

				primitiveCollider = new PrimitiveCollider(
                    this,
                     new Vector2(gridPosition.X, gridPosition.Y),
                     localBounds.RectFromBounds(),
                     layer,
                     (CollisionLayer)0,
                     direction);
			}
			else
			{
				// This branch differs from the one above only in the direction argument: non-jelly
				// layers respond to all directions.
				primitiveCollider = new PrimitiveCollider(
                    this,
                    new Vector2(gridPosition.X, gridPosition.Y),
                    localBounds.RectFromBounds(),
                    layer,
                    (CollisionLayer)0,
                    CollisionDirection.All);
			}

			
			if (orgBlueprint.Type == JObjectType.MovingObject)
			{
				// A platform is created only for MovingObject blueprints, and only when the
				// blueprint is assigned.
				movingPlatform = new MovingPlatform(this);
			}
		}
	}

	JObjectBlueprint orgBlueprint;
	public PersistentState State;
	
	public MovingObjectPersistentState MovingObjectState;
	
	public MovingPlatform GetMovingPlatform()
	{
		return movingPlatform;
	}

	/// <summary>
	/// Registers this object's collider with the realm, plus the platform's collider for moving
	/// objects; RemoveCollider mirrors this for the same realm.
	/// </summary>
	public void AddCollider(Realm realm)
	{
		realm.CollisionSystem.AddObjectCollider(Collider);
		if (movingPlatform != null)
			movingPlatform.AddCollider(realm);
	}

	public void RemoveCollider(Realm realm)
	{
		realm.CollisionSystem.RemoveObjectCollider(Collider);
		if (movingPlatform != null)
			movingPlatform.RemoveCollider(realm);
	}

	/// <summary>
	/// This affects only moving objects; other objects need no preparation.
	/// </summary>
	public void PrepareDestory(Realm realm)
	{
		if (movingPlatform != null)
			movingPlatform.PrepareDestroy(realm);
	}

	public Vector2i GridPosition
	{ 
		get { return gridPosition; }
	}
	
	/// <summary>
	/// Sets only the field and does not move an existing collider, so call it before assigning
	/// Blueprint, as JObjectIO.Read does.
	/// </summary>
	public void SetGridPosition(Vector2i newPosition)
	{
		gridPosition = newPosition;
	}	

	/// <summary>
	/// For objects not dragged from the GUI, writes are ignored and the value stays true. For
	/// dragged objects, a change is also pushed to the current view, if one exists.
	/// </summary>
	public bool InGameCamera
	{ 
		get { return inGameCamera; }
        set
        {
            if (DraggedFromGui && value != inGameCamera)
            {
                inGameCamera = value;
                if (CurrentView != null)
                {
                    CurrentView.InGameCamera = value;
                }
            }
        }
	}

	byte DefaultMovementGridPosition()
	{
		// Ceil(2) is 2, so this returns 16 + 2 = 18.
		float jellyMovementGridArea = Mathf.Ceil(2f);
		return (byte)(16f + jellyMovementGridArea);
	}
	
	public JObject Clone()
	{
		// gridPosition is listed before Blueprint so that the setter builds the copy's collider at
		// the copied position; swapping the two would place the collider at the default position.
		return new JObject {
			gridPosition = gridPosition,
			Blueprint = orgBlueprint,
			State = State,
			MovingObjectState = MovingObjectState
		};
	}

	/// <summary>
	/// A 180° turn about Y, shared by every view this class creates.
	/// </summary>
	static Quaternion objectViewRotation = Quaternion.Euler(0f, 180f, 0f);
	public void LoadView()
	{
		if (orgBlueprint == null)
		{
			return;
		}

		// The view is built only once; later calls only run the pending actions below.
		if (CurrentView == null) 
		{
			CurrentView = Root.Instantiate<JObjectView>(orgBlueprint.Prefab, Vector3.zero, objectViewRotation);
			BoxCollider2D boxCollider2D = CurrentView.GetComponent<BoxCollider2D>();
			if (boxCollider2D != null)
			{
				// The instance's copy of the collider is destroyed; the bounds were already taken
				// from the prefab's collider in the Blueprint setter.
				Component.DestroyImmediate(boxCollider2D);
			}

			CurrentView.SetRootObject(this);
			Jellies.Instance.inputManager.AddObject(CurrentView.Input);

			// Objects dragged from the GUI get neither hook; others get the load hook when read
			// from disk and the create hook otherwise.
			if (!DraggedFromGui)
			{
				if (LoadedFromDisk)
				{
					CurrentView.OnLoadInWorld();
				}
				else
				{
					CurrentView.OnCreateInWorld();
				}
			}
		}

		// Each flag is cleared after it runs, so each action fires once per request.
		if (pendingTapCreateAnimation)
		{
			AnimateTapCreate();
			pendingTapCreateAnimation = false;
		}

		if (pendingCreateEffect)
		{
			FireCreateEffect();
			pendingCreateEffect = false;
		}
	}

	public void UnloadView()
	{
		// The order is: notify the view, unregister its input, then destroy it. Nulling
		// CurrentView makes a second call do nothing and lets LoadView build a fresh view.
		if (CurrentView != null)
		{
			CurrentView.OnDeleteObject();
			Jellies.Instance.inputManager.RemoveObject(CurrentView.Input);

			GameObject.DestroyObject(CurrentView.gameObject);
			CurrentView = null;
		}
	}

	void FireCreateEffect()
	{
		if (CurrentView == null)
		{
			return;
		}
		
		var pos = Center;
		// The bounds center has z 0, and the effect is always placed at a fixed z of -2.
		pos.z = -2f;
		Jellies.Instance.particles.FireEffect(ref Jellies.Instance.particles.CreateObject, pos);
	}
	
	public virtual void Explode()
	{
		if (CurrentView == null)
		{
			// We should always have a view since we wont be able to see the explosion otherwise (and crash or don't show anything :)
			Jellies.CurrentWorld.CurrentRealm.DeleteObject(this, false, false, true, true);
		}
		else
		{
			// With a view, the view decides how the explosion plays out.
			CurrentView.HandleExplosion();
		}
	}

	public void MagicTrigger()
	{
		if (CurrentView != null)
			CurrentView.MagicTrigger();
	}

	public void BounceTrigger()
	{
		if (CurrentView != null)
			CurrentView.BounceTrigger();
	}

	public Vector3 Size
	{
		get { return localBounds.size; }
	}

	public Vector3 Center
	{
		// The local center is offset by the grid position; for example, a center of (1, 0.5) at
		// grid (3, 4) gives (4, 4.5, 0).
		get { return new Vector3(localBounds.center.x + gridPosition.X, localBounds.center.y + gridPosition.Y, localBounds.center.z); }
	}

	public Rect GetGridBounds()
	{
		// The bounds are based on the collider's position rather than gridPosition, and their size
		// comes from the blueprint.
		var pos = GridUtils.PositionToGridPosition(Collider.Position);
		return new Rect(pos, orgBlueprint.Size);
	}
	
	public bool GridHitTest(Rect rect)
	{
		return GetGridBounds().HitTest(rect);
	}
	
	public bool GridHitTest(Vector2 position)
	{
		return GetGridBounds().HitTest(position);
	}
	
	public static Vector2 GridPositionToViewPosition(JObject jobject, Vector2i gridPosition)
	{
		// The mapping is one to one: grid (3, 4) gives view (3, 4).
		return new Vector2(gridPosition.X, gridPosition.Y);
	}
	
	public static Vector2i ViewPositionToGridPosition(JObject jobject, Vector2 viewPosition)
	{
		var pos = GridUtils.PositionToGridPosition(new Vector2(viewPosition.x, viewPosition.y));
		// The (int) casts truncate toward zero any fraction that GridUtils returns.
		return new Vector2i((int)pos.x, (int)pos.y);
	}
	
	public void AnimateTapCreate()
	{
		Jellies.Audio.PlayEffect(JelliesAudioHubGame.Instance.PlaceObject, 1f);
		
		if (CurrentView != null)
			CurrentView.AnimateTapCreate();
	}

	public void ColliderMovedToPosition(Vector2 newPosition)
	{
		// Set view to the correct position!
		if (CurrentView != null)
			CurrentView.UpdateToPositionBasedOnScale(newPosition);

		// The view is moved first, and then the grid position is recomputed from the same new
		// position.
		gridPosition = ViewPositionToGridPosition(this, newPosition);
	}
	
	public void OnCollide(IColliderOwner owner, Vector2 direction)
	{
	}

	public ICollider Collider
	{
		get { return primitiveCollider; }
	}

	Vector2i gridPosition;
	PrimitiveCollider primitiveCollider;
	Bounds localBounds;

    public JObjectView CurrentView;
	bool inGameCamera = true;
								  
	public float GuiZPos;
	public bool DraggedFromGui;
	MovingPlatform movingPlatform;
}
