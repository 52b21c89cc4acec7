using System.Collections.Generic;

/// <summary>
/// One of the world's two places: its jellies (Section, JellyManager), the collisions of its
/// objects and characters, and its objects. Only the current realm's objects have views.
/// </summary>
public class Realm
{
	public Realm(int id)
	{
		Id = id;
		Section = new Section();
		JellyManager = new JellyManager(Section);
		CollisionSystem = new CollisionSystem(this);
	}

	public int Id { get; }

	public Section Section { get; }

	public JellyManager JellyManager { get; }

	public CollisionSystem CollisionSystem { get; }

	public List<JObject> Objects { get; } = new List<JObject>();

	/// <summary>
	/// Adds obj and its colliders. Its create effect and tap animation wait on obj until its view
	/// loads, which is at once when this realm is current. userCreated tells the view that the
	/// user placed it.
	/// </summary>
	public void AddObject(JObject obj, bool createEffect, bool tapCreateAnimation, bool userCreated)
	{
		Objects.Add(obj);
		obj.AddCollider(this);
		obj.pendingCreateEffect = createEffect;
		obj.pendingTapCreateAnimation = tapCreateAnimation;
		if (Jellies.CurrentWorld.CurrentRealm == this)
		{
			obj.LoadView();
		}
		if (userCreated)
		{
			obj.CurrentView.OnUserCreated();
		}
	}

	/// <summary>
	/// Removes obj and its colliders (a held object leaves this way and keeps its view); destroy
	/// also lets its platform go and destroys its view. a and b (true only for a user's delete)
	/// and explodedWithoutView ask nothing more of the realm.
	/// </summary>
	public void DeleteObject(JObject obj, bool a, bool b, bool destroy, bool explodedWithoutView = false)
	{
		Objects.Remove(obj);
		obj.RemoveCollider(this);
		if (destroy)
		{
			obj.PrepareDestory(this);
			obj.UnloadView();
		}
	}

	public void ToggleObject(JObject obj)
	{
		obj.State.ToggleOn = !obj.State.ToggleOn;
	}

	public void LoadViews()
	{
		foreach (JObject obj in Objects)
		{
			obj.LoadView();
		}
	}

	public void UnloadViews()
	{
		foreach (JObject obj in Objects)
		{
			obj.UnloadView();
		}
	}
}
