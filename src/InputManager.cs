using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands the world's touches, those that begin off the GUI, to objects (Jellies.inputManager): a
/// drag that starts on an object gives it the pan, a tap prepares its deletion and a second tap on
/// it within JObjects.PrepareDeleteLenght deletes it. A tap on a shown door popup presses it instead.
/// </summary>
public class InputManager
{
	readonly List<JObjectInput> inputs = new List<JObjectInput>();
	readonly List<DoorPopup> popups = new List<DoorPopup>();
	readonly List<PanTapGesture> pans = new List<PanTapGesture>();
	readonly TouchReceiver receiver;
	PanTapGesture pendingPan;
	JObjectInput lastTapped;
	float lastTapTime;

	public InputManager()
	{
		receiver = new TouchReceiver(TouchPriority.World, touch => !Jellies.GuiManager.IsPositionInGui(Jellies.GuiManager.ScreenToGui(touch.Position)), true);
		pendingPan = NewPan();
	}

	PanTapGesture NewPan()
	{
		return new PanTapGesture(receiver, touch => GameCamera.Instance.ScreenCordAsWorld(touch.Position), null);
	}

	public void AddObject(JObjectInput input)
	{
		inputs.Add(input);
	}

	public void RemoveObject(JObjectInput input)
	{
		inputs.Remove(input);
		if (lastTapped == input)
		{
			lastTapped = null;
		}
	}

	public void AddPopup(DoorPopup popup)
	{
		popups.Add(popup);
	}

	public void RemovePopup(DoorPopup popup)
	{
		popups.Remove(popup);
	}

	public void Tick()
	{
		// A pressed pan is followed and a fresh one waits for the next touch.
		if (pendingPan.PullPressed())
		{
			pans.Add(pendingPan);
			pendingPan = NewPan();
		}
		for (int i = 0; i < pans.Count; i++)
		{
			PanTapGesture pan = pans[i];
			Vector2 start = pan.PullPanStartPositions();
			bool tap = pan.PullTap();
			if (tap)
			{
				Tap(start);
			}
			if (tap || pan.PullReleased() || pan.PullCancel())
			{
				pans.RemoveAt(i--);
			}
			else if (pan.PullIsPanning())
			{
				pans.RemoveAt(i--);
				JObjectInput input = inputs.Find(x => x.CanAcceptPanAt(start));
				if (input != null)
				{
					input.TakePan(pan);
				}
				else
				{
					pan.Release();
				}
			}
		}
	}

	void Tap(Vector2 position)
	{
		DoorPopup popup = popups.Find(x => x.HitTest(position));
		if (popup != null)
		{
			popup.Press();
			return;
		}
		JObjectInput input = inputs.Find(x => x.GridHitTest(position));
		if (input == null)
		{
			return;
		}
		if (input == lastTapped && Time.time - lastTapTime < Jellies.JObjects.PrepareDeleteLenght)
		{
			lastTapped = null;
			input.DeleteObject();
		}
		else
		{
			lastTapped = input;
			lastTapTime = Time.time;
			input.OnPrepareDelete();
		}
	}
}
