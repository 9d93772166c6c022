/*
 * Each time the object is enabled, scales its RectTransform from animateFrom up to full size with
 * a back-out ease over duration seconds of real time, so it still plays while Time.timeScale is
 * zero.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class AnimateIn : MonoBehaviour 
{
	public float animateFrom = 0.67f;
	public float duration = 0.3f;
	public float overshoot = 1.7f;
	private int animateInID = 0;

	public virtual void OnEnable (){
		StartCoroutine(animateIn());
	}

	
	public virtual IEnumerator animateIn (){
		// A newer run bumps this counter, which ends any older loop early and skips its final
		// snap.
		animateInID++;
		int internalAnimID = animateInID;
	
		RectTransform rectTransform = gameObject.GetComponent(typeof(RectTransform)) as RectTransform;
		float changeInValue = 1-animateFrom;
		float time = 0;
		float startTime = Time.realtimeSinceStartup;
		
		while(time < duration && animateInID == internalAnimID)
		{
			rectTransform.localScale = Vector3.one*Tween.BackOut(time, animateFrom, changeInValue, duration, overshoot);
			
			time = Time.realtimeSinceStartup - startTime;
			yield return null;
		}
		
		if (animateInID == internalAnimID) rectTransform.localScale = Vector3.one;
	}
}
