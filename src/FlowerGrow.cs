/*
 * Grows a flower by scaling its segments up one after another while tilting them upright, then
 * gives the stem a wobble that plays again on each finger-down. grow hands off to
 * animateRotationOfSegments, which ends by calling punch. During the wobble, iTween's update
 * callback runs applyXRotationForAll, so every segment copies the first one's tilt.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FlowerGrow : MonoBehaviour
{
	public Transform[] segments;
	public float segGrowDuration=.2f;
	
	// Use this for initialization
	public void Start ()
	{
		StartCoroutine(grow());
	}
	
	/// <summary>
	/// Each segment still grows over the full segGrowDuration, but the wait before starting the
	/// next shrinks by 0.9 each time; with 0.2 the waits are 0.2, 0.18, 0.162 seconds, so later
	/// segments overlap more.
	/// </summary>
	public IEnumerator grow()
	{
		int i=0;
		StartCoroutine(animateRotationOfSegments());
		for(i=0;i<segments.Length;++i)
		{
			segments[i].localScale = Vector3.zero;
		}
		
		float interval = segGrowDuration;
		for(i=0;i<segments.Length;++i)
		{
			StartCoroutine(growSegment(segments[i], segGrowDuration));
			yield return new WaitForSeconds(interval);
			interval *=.9f;
		}
	}
	
	public IEnumerator growSegment(Transform seg, float duration)
	{
		float time = 0;
		while(time < duration)
		{
			seg.localScale = Vector3.one*Tween.Linear(time, 0, 1, duration);
			time+=Time.deltaTime;
			yield return null;
		}
		
		seg.localScale = Vector3.one;
	}
	
	public IEnumerator animateRotationOfSegments()
	{
		float time = 0;
		float duration = segments.Length*segGrowDuration;
		float rotationMagnitude = 10.0f;
		while(time < duration)
		{
			for(int i=0;i<segments.Length;++i)
			{
				// Segment i starts tilted i*10 degrees and eases to 0 over
				// segments.Length*segGrowDuration seconds.
				segments[i].localEulerAngles = new Vector3( Tween.CubicIn(time, i*rotationMagnitude, -rotationMagnitude*i, duration), 0, 0);	
			}
			time+=Time.deltaTime;
			yield return null;
		}
		
		// The collider is turned on only after the tilt animation finishes.
		collider.enabled = true;
		StartCoroutine(punch());
	}
	
	public IEnumerator punch()
	{
		// Stops any running iTween on the first segment and waits a frame before zeroing its
		// angle, so a repeated punch starts from rest.
		iTween.Stop(segments[0].gameObject);
		yield return null;
		segments[0].localEulerAngles = Vector3.zero;
		iTween.PunchRotation(segments[0].gameObject, iTween.Hash("x", -8f, 
																															"time", 3f,
																															"onupdate",
																															"applyXRotationForAll",
																															"onupdatetarget",
																															gameObject));
	}
	
	public void applyXRotationForAll()
	{
		for(int i=1;i<segments.Length;++i)
		{
			segments[i].localEulerAngles = new Vector3(segments[0].localEulerAngles.x, 0, 0);
		}
	}
	
	public void OnFingerDown(ArgumentTouch argumentTouch)
	{
		StartCoroutine(punch());
	}
}
