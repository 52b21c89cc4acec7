using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one global state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program as the host does: scene Loading, then frames until Game runs.</summary>
public static class GameFixture
{
	public static void StartGame()
	{
		PlayerLoop.Reset();
		Scenes.Register();
		SceneManager.LoadScene("Loading");
		for(int i = 0; i < 1200 && SceneManager.ActiveSceneName != "Game"; i++) {
			PlayerLoop.RunFrame();
		}
		Assert.Equal("Game", SceneManager.ActiveSceneName);
		PlayerLoop.RunFrame();
	}
}
