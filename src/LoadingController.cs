/*
 * Loads the Game scene asynchronously with activation held back. It waits until progress reaches
 * 0.9 and the loading animation reports IsHidden, then lets Unity activate the scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadingController : MonoBehaviour {
	
	void Start () {	
		StartCoroutine (Load());
		System.GC.Collect ();
		FadeQuad.Instance.FadeInLoading (true);
	}
	
	IEnumerator Load ()
	{
		AsyncOperation async = SceneManager.LoadSceneAsync ("Game");
		async.allowSceneActivation = false;
		
		// With activation disabled, Unity stops progress at 0.9, so reaching it means loading is
		// done short of activation.
		while (async.progress < 0.9f)
		{
			yield return null;
		}

		while (true) {
			if (loadingAnimation.IsHidden ())
				break;
			yield return null;
		}
		
		async.allowSceneActivation = true;
		
	}

	public LoadingAnimation loadingAnimation;

}
