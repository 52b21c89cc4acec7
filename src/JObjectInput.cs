/*
 * Handles input for a JObjectView, whose instance Setup caches for every later call. A pan is
 * accepted only when the view is unlocked, no pan is held, and the point hits the object's grid
 * bounds while it is in the game camera. Delete and tap requests are ignored for objects outside
 * the game camera or currently moving.
 */
using System;
using UnityEngine;

public class JObjectInput : SubComponent
{
	public PanGesture Pan;
	public Vector2 PanOffset;

    private JObjectView objView;

	public override void Setup()
	{
		// This is null if the master is not a JObjectView, and every method below would then fail.
		objView = master as JObjectView;
	}

	public bool CanAcceptPanAt(Vector2 panPosition)
	{
		return !objView.Locked && Pan == null && GridHitTest(panPosition);
	}

	public bool HitTest(Vector2 position)
	{
		// Unlike GridHitTest, this tests the collider's own bounds and skips the game-camera
		// check.
		return objView.rootObject.Collider.Bounds.Contains(position);
	}
	
	public bool GridHitTest(Vector2 position)
	{
		if (objView.rootObject == null)
		{
			Debug.LogWarning("No root object when hittesting object");
			return false;
		}
		if (!objView.InGameCamera)
			return false;

		return objView.rootObject.GridHitTest(position);
	}
    
    public void TakePan(PanGesture pan)
	{
		Pan = pan;

		objView.StartMoveing();

		// The offset runs from the view to the pan's start point in GUI-camera world space; z is
		// dropped when assigned to the Vector2.
		PanOffset = Jellies.GuiManager.Camera.ScreenToWorldPoint(Pan.PullRawPanStartPositions()) - objView.transform.position;
	}
	
	public void ReleasePan()
	{
		Pan = null;
	}

	public void DeleteObject()
	{
		if (!objView.rootObject.InGameCamera || objView.IsMoving())
		{
			return;
		}
		objView.DeleteObject();
	}

    public void OnPrepareDelete()
	{
		if (!objView.rootObject.InGameCamera || objView.IsMoving())
		{
			return;
		}
		// A tap on an eligible object goes to the view's OnTap rather than deleting it outright.
		objView.OnTap();
	}

    public override string ToString()
    {
        return "Input for " + objView.rootObject.Blueprint.Type; 
    }

	
}
