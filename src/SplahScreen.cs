/*
 * Shows splash graphics, then on a timeout or any touch or key fades them out and loads the next
 * scene in build order. Start schedules the timed advance and Update advances on input; both run
 * nextScene, which menuIsLoading keeps from running twice. Fades share fadeID as a cancel token.
 * SE versions get one extra splash with its own wait before the load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SplahScreen : MonoBehaviour {
	public Graphic[] splashGraphics;
	public float waitTime = 4;

	private bool seSplashShowed;
	private int fadeID;
	private bool menuIsLoading;

	public virtual void Start () {
		StartCoroutine(nextSceneAfterDelay());
	}

	public virtual IEnumerator fadeSplashGraphics(float targetAlpha, float duration) {
		// Each fade takes a new fadeID; once a later fade or nextScene bumps it, this loop exits
		// and skips the final alpha.
		fadeID++;
		int animFadeID = fadeID;

		float elapsed = 0;
		int i = 0;

		while (elapsed < duration && fadeID == animFadeID) {
			for (i = 0; i < splashGraphics.Length; i++) {
				var color = splashGraphics[i].color;
				color.a = Tween.QuadOut(elapsed, 1, -1, duration);
				splashGraphics[i].color = color;
			}
			elapsed += Time.deltaTime;
			yield return null;
		}

		if (fadeID != animFadeID)
			yield break;

		for (i = 0; i < splashGraphics.Length; i++) {
			var color = splashGraphics[i].color;
			color.a = targetAlpha;
			splashGraphics[i].color = color;
		}
	}

	public virtual IEnumerator nextSceneAfterDelay() {
		// A delay started before the SE splash showed gives way to the one that splash starts.
		bool seSplashShowedBefore = seSplashShowed;
		yield return new WaitForSeconds(waitTime);
		if (seSplashShowed == seSplashShowedBefore)
			StartCoroutine(nextScene());
	}

	public virtual void Update() {
		if (Input.touchCount > 0 || Input.anyKey) {
			StartCoroutine(nextScene());
		}
	}
	
	public virtual IEnumerator nextScene() {
		// Update starts this on every frame that input is held, so the flag makes later calls
		// no-ops.
		if (menuIsLoading)
			yield break;

		if (!seSplashShowed)
			fadeID++;

		menuIsLoading = true;

		StartCoroutine(fadeSplashGraphics(0, 1f));

		yield return new WaitForSeconds(1f);
		
		if ((VersionController.Instance.version == ProductVersion.iOS_SE || VersionController.Instance.version == ProductVersion.Google_SE)
				&& !seSplashShowed) {

            fadeID++;
            seSplashShowed = true;
            
            // Needs at least four graphics; only the second stays visible, at full alpha, as the
            // SE splash.
            splashGraphics[0].gameObject.SetActive(false);
            splashGraphics[1].gameObject.SetActive(true);
            Color color = splashGraphics[1].color;
            color.a = 1f;
            splashGraphics[1].color = color;
            splashGraphics[2].gameObject.SetActive(false);
            splashGraphics[3].gameObject.SetActive(false);
            
            // Cleared so that input or the new delay can run nextScene again, now past this
            // branch.
            menuIsLoading = false;
            
            StartCoroutine(nextSceneAfterDelay());
            yield break;
        }
        
		Application.LoadLevel(Application.loadedLevel + 1);
	}
}
