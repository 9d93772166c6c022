using UnityEngine;
using System.Collections;

/// <summary>
/// Pops UI in from a smaller scale with overshoot each time it is enabled.
/// </summary>
[System.Serializable]
public class AnimateIn : MonoBehaviour 
{
	public AnimateIn()//<-- constructor
	{
		animateFrom = 0.67f;
		duration = 0.3f;
		overshoot = 1.7f;
	}
	
	public float animateFrom = 0.67f;
	public float duration = 0.3f;
	public float overshoot = 1.7f;
	private int animateInID = 0;

	public virtual void OnEnable (){
		StartCoroutine(animateIn());
	}

	
	public virtual System.Collections.IEnumerator animateIn (){
		animateInID++;
		int internalAnimID = animateInID;
	
		RectTransform rectTransform = this.gameObject.GetComponent(typeof(RectTransform)) as RectTransform;
		float changeInValue = 1-this.animateFrom;
		float time = 0;
		// Uses real time so the pop still plays when timeScale is 0.
		float startTime = Time.realtimeSinceStartup;
		
		while(time < this.duration && animateInID == internalAnimID)
		{
			rectTransform.localScale = Vector3.one*Tween.BackOut(time, this.animateFrom, changeInValue, this.duration, this.overshoot);
			
			time = Time.realtimeSinceStartup - startTime;
			yield return null;
		}
		
		// A newer call owns the scale, so only the latest run snaps to full size.
		if (animateInID == internalAnimID) rectTransform.localScale = Vector3.one;
	}
}
