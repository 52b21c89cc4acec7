// The host's part: what Unity's player does for this game. It registers the scenes, loads
// "Loading", runs frames, and feeds touches from standard input, one command a line:
//   down X Y | move X Y | up | wait N      (screen pixels; N frames)
// After each command it prints what the frame did.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	static Touch touch;
	static bool touching;
	static int soundsShown;

	static void Main()
	{
		Scenes.Register();
		SceneManager.LoadScene("Loading");
		Console.WriteLine("scene Loading");
		int frames = 0;
		while(SceneManager.ActiveSceneName != "Game" && frames++ < 1200) {
			PlayerLoop.RunFrame();
		}
		// One more frame of the Game scene before the first report.
		Frame();
		Report("start");

		string line;
		while((line = Console.ReadLine()) != null) {
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if(words.Length == 0) {
				continue;
			}
			switch(words[0]) {
			case "down":
				touch = new Touch { fingerId = 0, position = new Vector2(float.Parse(words[1]), float.Parse(words[2])), phase = TouchPhase.Began };
				touching = true;
				Frame();
				break;
			case "move":
				touch.position = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
				touch.phase = TouchPhase.Moved;
				Frame();
				break;
			case "up":
				touch.phase = TouchPhase.Ended;
				Frame();
				touching = false;
				break;
			case "wait":
				int count = words.Length > 1 ? int.Parse(words[1]) : 1;
				for(int i = 0; i < count; i++) {
					Frame();
				}
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				continue;
			}
			Report(line.Trim());
		}
	}

	static void Frame()
	{
		if(touching) {
			Input.SetTouches(touch);
			// A held touch that was not moved again stays where it is.
			touch.phase = touch.phase == TouchPhase.Ended ? TouchPhase.Ended : TouchPhase.Stationary;
		} else {
			Input.SetTouches();
		}
		PlayerLoop.RunFrame();
	}

	static void Report(string command)
	{
		StringBuilder text = new StringBuilder();
		text.Append("[" + command + "] frame " + Time.frameCount + " scene " + SceneManager.ActiveSceneName);
		if(Jellies.Instance != null) {
			Realm realm = Jellies.CurrentWorld.CurrentRealm;
			text.Append(" realm " + realm.Id + " objects:");
			foreach(JObject obj in realm.Objects) {
				text.Append(" " + obj.Blueprint.Type + "@(" + obj.GridPosition.X + "," + obj.GridPosition.Y + ")");
			}
			JellyMatrix matrix = realm.Section.Matrix;
			int jellies = 0;
			for(int y = 0; y < matrix.Size.Y; y++) {
				for(int x = 0; x < matrix.Size.X; x++) {
					if(!matrix.IsEmpty(x, y)) {
						jellies++;
					}
				}
			}
			text.Append(" | jellies " + jellies);
		}
		text.Append(" | draws " + Graphics.Draws.Count);
		List<string> played = AudioSource.Played;
		text.Append(" | sounds:");
		for(; soundsShown < played.Count; soundsShown++) {
			text.Append(" " + played[soundsShown]);
		}
		Console.WriteLine(text.ToString());
	}
}
