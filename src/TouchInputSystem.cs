using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sub-component of the Loader. Each frame (its Tick, right after the Loader's, so before the
/// game's masters read their gestures) it reads the engine's touches: a new finger (Began) is
/// offered to the registered receivers, highest priority first and among equal priorities the
/// latest registered first, and goes to the first whose hit test accepts it (or to none); later
/// phases update the TouchData that receiver got.
/// </summary>
public class TouchInputSystem : SubComponent
{
	/// <summary>
	/// Set in Awake; receivers register here.
	/// </summary>
	public static TouchInputSystem Instance { get; private set; }

	/// <summary>
	/// In the order they are offered a touch.
	/// </summary>
	List<TouchReceiver> receivers = new List<TouchReceiver>();
	Dictionary<int, TouchData> touches = new Dictionary<int, TouchData>();

	void Awake()
	{
		Instance = this;
	}

	public void AddReceiver(TouchReceiver receiver)
	{
		int i = 0;
		while (i < receivers.Count && receivers[i].Priority > receiver.Priority)
			i++;
		receivers.Insert(i, receiver);
	}

	public override void Tick()
	{
		foreach (TouchData t in touches.Values)
			t.PreviousPosition = t.Position;

		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch input = Input.GetTouch(i);
			TouchData touch;
			if (touches.TryGetValue(input.fingerId, out touch))
			{
				touch.Set(input);
				if (touch.Ended)
					touches.Remove(input.fingerId);
			}
			else if (input.phase == TouchPhase.Began)
			{
				touch = new TouchData(input.fingerId, input.position);
				touches.Add(input.fingerId, touch);
				Offer(touch);
			}
		}
	}

	void Offer(TouchData touch)
	{
		foreach (TouchReceiver receiver in receivers)
		{
			if (receiver.HitTest(touch))
			{
				receiver.TakeTouch(touch);
				return;
			}
		}
	}
}
