using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The object registry (Jellies.JObjects): one blueprint per object type, whose prefab view is
/// built here in code with placeholder art, and the lengths and curves of the object animations.
/// </summary>
public class JObjects
{
	/// <summary>
	/// Seconds of the prepare-delete animation; a second tap within it deletes the object.
	/// </summary>
	public float PrepareDeleteLenght = 0.5f;
	/// <summary>Out to the shrunk scale and back.</summary>
	public AnimationCurve PrepareDeleteCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
	public float TapCreateLength = 0.3f;
	/// <summary>Overshoots a little before it settles.</summary>
	public AnimationCurve TapCreateCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.7f, 1.1f), new Keyframe(1f, 1f));

	readonly Dictionary<JObjectType, JObjectBlueprint> blueprints = new Dictionary<JObjectType, JObjectBlueprint>();
	readonly Transform templates;

	public JObjects()
	{
		// Like prefab assets the templates take no part in the scene: they sit under an inactive
		// holder (a copy, made without a parent, is active) and FindObjectsOfType skips them.
		GameObject holder = new GameObject("JObjectTemplates");
		holder.SetActive(false);
		templates = holder.transform;

		// A plain platform: JObject gives every moving object its MovingPlatform.
		Add<JObjectView>(JObjectType.MovingObject, 3f, 1f);

		// A jumpable top makes a jelly-behaviour object: characters landing on it bounce.
		BedObject bed = Add<BedObject>(JObjectType.Bed, 2f, 1f);
		blueprints[JObjectType.Bed].TopBehaviour = JObjectBlueprint.EdgeBehaviour.Jump;
		bed.BounceObject = Child(bed.transform, "Top", new Vector3(-0.5f, 0.75f, 0f));
		bed.BounceAnimCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.2f), new Keyframe(1f, 0f));

		BombObject bomb = Add<BombObject>(JObjectType.Bomb, 1f, 1f);
		bomb.TriggerOnTap = bomb.TriggerOnMagic = true;
		bomb.TriggerSound = Scenes.Effect("BombExplodes");
		bomb.fuse = NewParticles(bomb.transform, "Fuse", false);
		bomb.fuseSound = new SALoop { Clip = Scenes.SilentClip("BombFuse") };

		ClockObject clock = Add<ClockObject>(JObjectType.Clock, 1f, 1f);
		clock.TriggerOnTap = clock.TriggerOnMagic = true;
		clock.TriggerSound = Scenes.Effect("ClockTicks");
		clock.Clock = Child(clock.transform, "Clock", new Vector3(0f, 0.5f, 0f));
		// The arms hang beside the wobbling Clock part, so their world angles keep the time.
		clock.HoursArm = Child(clock.transform, "HoursArm", clock.Clock.localPosition);
		clock.MinutesArm = Child(clock.transform, "MinutesArm", clock.Clock.localPosition);

		// Toggles on tap; its looping steam follows the toggle.
		CoffeePotObject pot = Add<CoffeePotObject>(JObjectType.CoffeePot, 1f, 1f);
		pot.TriggerOnTap = pot.TriggerOnMagic = pot.Toggle = true;
		pot.TriggerSound = Scenes.Effect("CoffeePot");
		pot.TriggerParticles = NewParticles(pot.transform, "Steam", true);
		pot.TriggerAnimator = pot.gameObject.AddComponent<Animator>();
		pot.TriggerCondition = "Pour";
		pot.Lid = Child(pot.transform, "Lid", new Vector3(0f, 0.9f, 0f));

		DoorObject door = Add<DoorObject>(JObjectType.Door, 2f, 2f);
		door.Door = Child(door.transform, "Door", new Vector3(-0.5f, 1f, 0f));
	}

	public JObjectBlueprint BlueprintForType(JObjectType type)
	{
		return blueprints[type];
	}

	/// <summary>
	/// A template view of the given size in cells with its input, collider, art and blueprint (a
	/// plain object: no collision behaviour, no jump edge).
	/// </summary>
	T Add<T>(JObjectType type, float width, float height) where T : JObjectView
	{
		GameObject go = new GameObject(type.ToString());
		go.transform.SetParent(templates, false);
		T view = go.AddComponent<T>();
		view.hideFlags = HideFlags.DontSave;
		view.Input = go.AddComponent<JObjectInput>();
		view.SoundEffects = new SAEffect[0];
		view.ParticleEffects = new ParticleSystem[0];
		// LoadView turns the view 180 degrees about y and puts it 0.5 right of the object's cell,
		// so the middle of the cells is at local x 0.5 - width / 2.
		Vector3 centre = new Vector3(0.5f - width / 2f, height / 2f, 0f);
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		box.offset = centre;
		Scenes.Quad(type + "Art", go.transform, centre, box.size);
		blueprints[type] = new JObjectBlueprint {
			Prefab = view,
			Name = type.ToString(),
			Size = box.size,
			Type = type,
			InventoryCategory = InventoryCategory.Objects
		};
		return view;
	}

	static Transform Child(Transform parent, string name, Vector3 localPosition)
	{
		Transform child = new GameObject(name).transform;
		child.SetParent(parent, false);
		child.localPosition = localPosition;
		return child;
	}

	static ParticleSystem NewParticles(Transform parent, string name, bool loop)
	{
		ParticleSystem particles = Child(parent, name, new Vector3(0f, 1f, 0f)).gameObject.AddComponent<ParticleSystem>();
		particles.loop = loop;
		return particles;
	}
}
