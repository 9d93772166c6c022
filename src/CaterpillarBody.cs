/*
 * Deforms a segmented caterpillar body. Awake pairs each bone under "Root" with a same-named
 * "Floatng-" transform and builds a bell-shaped weight curve over the segments. Each frame copies
 * bone poses onto their floating pairs, lifts the segments by weight, and rescales them when
 * weight differs from its Awake value. The swallow coroutines send a scale pulse from segment to
 * segment. LateUpdate then shrinks segments near a hole position, overriding those scales. The ear
 * methods set fixed poses.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Array = UnityScript.Lang.Array;

[System.Serializable]
public class CaterpillarBody : MonoBehaviour
{				
	private Transform[] hierarchyBones;
	private Transform[] floatingBones;
	public Transform[] segments;
	public float[] weightCurve;
	public float weight = 0.5f;
	private float horAdjust = 0.12f;
	public float swallowChangeInValue = 0.1f;
	public float swallowSpeed = 0.05f;
	public float blobDuration = 0.1f;
	public float swallowIntervalSpeed = 0.5f;
	public Renderer[] shadowRenderers;
	public Transform[] earChainL;
	public Transform[] earChainR;
	
	private float prevWeight;
	private int swallowPeriodicallyID;
	
	private bool goingThroughHole;
	private Vector3 holePosition;
	public float holeSqrLength = 0.25f;
		
	
	public virtual void Awake()
	{		
		GameObject rootObject = transform.Find("Root").gameObject;
		
		Component[] bones = rootObject.GetComponentsInChildren( typeof( Transform ) );
		Array hierarchyTargetsArray = new Array();
		Array floatingTargetsArray = new Array();
		foreach( Transform skeletonBone in bones )
		{
			// Only bones with a floating counterpart are kept, so the two arrays stay
			// index-aligned; Update relies on this when it copies pose i onto pose i.
			Transform floatingTarget = transform.Find( "Floatng-" + skeletonBone.gameObject.name );
			if( floatingTarget != null )
			{
				hierarchyTargetsArray.Push( skeletonBone );
				floatingTargetsArray.Push(floatingTarget);
			}
		}
		
		hierarchyBones = hierarchyTargetsArray.ToBuiltin( typeof( Transform ) ) as Transform[];
		floatingBones = floatingTargetsArray.ToBuiltin( typeof( Transform ) ) as Transform[];
		
		
		Array weightCurveArray = new Array();
		int middle = segments.Length / 2;
		for(int i = 0; i < segments.Length; i++)
		{
			// Gives a parabola that is 1 at the middle and above zero at the ends, because it
			// divides by middle+1. Example with 5 segments: middle=2, i=0 gives -2/3, then
			// 1-0.444=0.556; i=2 gives 1.
			float oneCurvePoint = (float)(i - middle) / (middle + 1);
			oneCurvePoint = 1 - oneCurvePoint * oneCurvePoint;
			weightCurveArray.Push(oneCurvePoint);
		}
		weightCurve = weightCurveArray.ToBuiltin(typeof(float)) as float[];
		
		prevWeight = weight;		
	}

    public virtual void  Start()
    {
		updateWeight();
    }

    public virtual void  Update()
    {
		for(int i = 0; i < floatingBones.Length; i++)
		{		
			floatingBones[i].transform.position = hierarchyBones[i].transform.position;
			floatingBones[i].transform.rotation = hierarchyBones[i].transform.rotation;
		}
		
		// Translate moves along each segment's own up axis and runs every frame, not scaled by
		// Time.deltaTime.
		for(int i = 0; i < segments.Length; i++)
			segments[i].Translate(Vector3.up * weight * weightCurve[i] * horAdjust);
		
		if(prevWeight != weight)
			updateWeight();
    }
	
	public virtual void updateWeight()
	{
		for(int i = 0; i < segments.Length; i++)
		{
			Vector3 localScale;
			localScale = segments[i].localScale;
			// X and y scale become 1 + weight*curve, and z is left alone. Weight 0.5 at the middle
			// segment gives 1.5.
			localScale.x = weight * weightCurve[i] + 1;
			segments[i].localScale = localScale;
			
			localScale = segments[i].localScale;
			localScale.y = weight * weightCurve[i] + 1;
			segments[i].localScale = localScale;
		}
	}
	
	public virtual IEnumerator swallow()
	{
		// Starts at 1, so the first segment never pulses. Each later segment starts its pulse
		// swallowSpeed seconds after the one before it.
		for(int i = 1; i < segments.Length; i++)
		{
			StartCoroutine(blob(i));
			yield return new WaitForSeconds(swallowSpeed);
		}
	}

	public virtual IEnumerator blob(int i)
	{		
		float time = Time.deltaTime;
		float duration = blobDuration;
		Vector3 from;
		Vector3 to;
		
		from = new Vector3();
		from.z = 1; //to not scale on the z
		from.x = weight * weightCurve[i] + 1;
		from.y = weight * weightCurve[i] + 1;
		
		// Used as the tween's change in value, not as an end scale. The second loop tweens by
		// (start - reached) to return to the start.
		to = Vector3.one * swallowChangeInValue;		
		// Past the middle, the pulse is scaled by curve squared, so it fades toward the tail. A
		// curve of 0.556 gives about 0.31 times the change.
		if(i > segments.Length * 0.5f)
			to *= weightCurve[i] * weightCurve[i];
		
		while( time < duration)
		{			
			segments[i].localScale = Tween.QuadOut(time, from, to, duration);
			
			time = time + Time.deltaTime;
			yield return null;
		}
		
		time = Time.deltaTime;
		to = from - segments[i].localScale;
		from = segments[i].localScale;
		
		while( time < duration )
		{
			segments[i].localScale = Tween.QuadOut(time, from, to, duration);
			
			time = time + Time.deltaTime;
			yield return null;
		}
		
		// Restores z to 1 and x/y to the resting weight formula, so the segment ends at its rest
		// scale even if the last tween step fell short of the duration.
		Vector3 scale;
		scale = segments[i].localScale;
		scale.z = 1;
		segments[i].localScale = scale;
		
		scale = segments[i].localScale;
		scale.x = weight * weightCurve[i] + 1;
		segments[i].localScale = scale;
		
		scale = segments[i].localScale;
		scale.y = weight * weightCurve[i] + 1;
		segments[i].localScale = scale;
	}
	
	public virtual IEnumerator swallowPeriodically()
	{
		// Each new call, and each stopSwallowingPeriodically call, bumps the shared ID. An older
		// loop sees the mismatch after its current wait and exits, so only the newest loop keeps
		// swallowing.
		swallowPeriodicallyID++;
		int internalID = swallowPeriodicallyID;
		
		while(swallowPeriodicallyID == internalID)
		{
			StartCoroutine(swallow());
			yield return new WaitForSeconds(swallowIntervalSpeed);
		}
	}

	public virtual void stopSwallowingPeriodically()
	{
		swallowPeriodicallyID++;
	}
	
	public virtual void squeeze(Vector3 p)
	{
		goingThroughHole = true;
		holePosition = p;
	}
	
	public virtual void stopSqueeze()
	{
		goingThroughHole = false;
	}
	
    public virtual void  LateUpdate()
    {
		// Runs in LateUpdate, after Update's scaling. Only segments within sqrt(holeSqrLength) of
		// the hole are affected, a radius of 0.5 for 0.25.
		if(goingThroughHole)
		{
			float sqrLenBetween;
			
			foreach(Transform segment in segments)
			{
				sqrLenBetween = (holePosition - segment.position).sqrMagnitude;
				if(sqrLenBetween >= holeSqrLength)
					continue;
				
				// The squared-distance ratio sets the scale. A segment 0.25 away gives 0.0625/0.25
				// = 0.25.
				float t = (sqrLenBetween) / holeSqrLength;
				// A change of one from zero gives a scale of t, shrinking the segment in proportion
				// to its distance.
				segment.localScale = Tween.Linear(t, Vector3.zero, Vector3.one, 1);
			}
		}
    }
	
	public virtual void switchShadows(bool b)
	{
		foreach(Renderer renderer in shadowRenderers)
			renderer.enabled = b;
	}
	
	public virtual void curlEarsBack()
	{
		// Three links per ear get fixed Euler poses; resetEars writes the other pose to the same
		// links.
		earChainL[0].localEulerAngles = new Vector3(-69f, -28f, 29.7f);
		earChainL[1].localEulerAngles = new Vector3(-33.55f, 0f, 0f);
		earChainL[2].localEulerAngles = new Vector3(-25f, 0f, 0);
		earChainR[0].localEulerAngles = new Vector3(-68.7f, 30f, -30.5f);
		earChainR[1].localEulerAngles = new Vector3(-36.25f, 0f, 0f);
		earChainR[2].localEulerAngles = new Vector3(-18.1f, 0f, 0);
	}
	
	public virtual void resetEars()
	{
		earChainL[0].localEulerAngles = new Vector3(16.2f, 3f, 10.68f);
		earChainL[1].localEulerAngles = new Vector3(11.9f, 0f, 0f);
		earChainL[2].localEulerAngles = new Vector3(14.6f, 0f, 0);
		
		earChainR[0].localEulerAngles = new Vector3(6.9f, 0f, -10.68f);
		earChainR[1].localEulerAngles = new Vector3(10f, 0f, 0f);
		earChainR[2].localEulerAngles = new Vector3(14.6f, 0f, 0);
	}
}
