/*
 * Collects the colliders that the collision system hands to it through its visitor callback. On
 * Explode, each jelly owner is removed at its position and each JObject owner is told to explode.
 * The list is then cleared, as Reset also does, so one collector can serve repeated bombs.
 */
using UnityEngine;
using System.Collections.Generic;


public class BombVictimCollector : CollisionSystem.IColliderVisitor
{
	private List<ICollider> victims = new List<ICollider>();

	public void Reset()
	{
		victims.Clear();
	}

	public void Visit(ICollider collider) 
	{
		// Duplicates are not filtered, so a collider visited twice gets both actions twice.
		victims.Add(collider);
	}

	public void Explode()
	{
		foreach (ICollider it in victims)
		{
			JellyController jellyController = it.Owner as JellyController;
			if (jellyController != null)
			{
				Jellies.JellyManager.RemoveJellyAtPosition(jellyController.Position, JellyAnimationFlag.NONE, true);
			}

			JObject jobject = it.Owner as JObject;
			if (jobject != null)
			{
				jobject.Explode();
			}
		}
		victims.Clear();
	}
}
