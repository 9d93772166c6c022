/*
 * Shows an animated drag hint. A pool of dot objects, built once in Start and kept across scene
 * loads, is laid out along a circular arc between two world points, and a hand icon moves along
 * the same arc. startDragHintCoroutine runs drawDragHint as a coroutine that recomputes the arc
 * every frame, places and fades the dots, and calls drawHand, which calls setAlpha. Unused dots,
 * and at the end every dot and the hand, are parked at z = -9999 instead of being disabled. Awake
 * publishes the component through the static Instance.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class HintsEngine : MonoBehaviour
{
	/// <summary>
	/// Dots per world unit of arc length; the count is capped at the pool size.
	/// </summary>
	public float dotDensity = 1.8f;
	public GameObject dotPrefab;
	
	/// <summary>
	/// The array length set in the inspector fixes how many dots exist; Start fills every slot.
	/// </summary>
	public GameObject[] dotPool;
	
	public float dotBaseSize = 0.4f;
	public Transform handIconTransform;
	public Renderer handIconRenderer;
	
	[System.NonSerialized]
	public static HintsEngine Instance;
	
	public virtual void  Awake()
	{
		Instance = this;
	}

	public virtual void  Start()
	{
		for(int i = 0; i < dotPool.Length; ++i)
		{
			dotPool[i] = (GameObject)Instantiate(dotPrefab);
			
			// Shifts each dot's texture horizontally in eight steps of 0.125 that repeat, so dot
			// 10 gets offset 0.25.
			float offset = 0.125F * (i % 8);
			Vector2 materialTexOffset = dotPool[i].renderer.material.mainTextureOffset;
			materialTexOffset.x = offset;
			dotPool[i].renderer.material.mainTextureOffset = materialTexOffset;
			
			dotPool[i].transform.localScale = dotBaseSize * Vector3.one;
			dotPool[i].hideFlags = HideFlags.HideInHierarchy;
			// Dots and the hand survive scene loads, so a later hint can reuse the same pool.
			DontDestroyOnLoad(dotPool[i]);
		}
		
		DontDestroyOnLoad(handIconTransform.gameObject);
		DontDestroyOnLoad(handIconRenderer.gameObject);
	}
	
	public virtual void  startDragHintCoroutine( Vector3 from ,   Vector3 to ,   GameObject draggedGO  )
	{
		StartCoroutine(drawDragHint(from, to, draggedGO));
	}
	
	public virtual IEnumerator  drawDragHint( Vector3 from ,   Vector3 to ,   GameObject draggedGO  )
	{
		
		Vector3 fromScreenPosition;
		Vector3 toScreenPosition;
		Vector3 fromGameCoord;
		Vector3 toGameCoord;
		Vector3 startToEnd;
		
		int pairCnt = 0;
		float vectorMagn;
		
		Vector2 pivotPt = new Vector2(-100, 0);
		
		Vector2 midpoint;
		float aCoeff;
		float startTime = Time.time;
		float deltaTime = 0;
		
		// Runs for up to 5 seconds. It stops early once the dragged object is destroyed or has
		// been tagged "DraggedObject".
		while(deltaTime < 5 && draggedGO != null && draggedGO.tag != "DraggedObject")
		{
			fromScreenPosition = Camera.main.WorldToScreenPoint(from);
			toScreenPosition = Camera.main.WorldToScreenPoint(to);
			// Projects both endpoints through the main camera, then back through this component's
			// own camera at depth 10, so the arc is built on that plane.
			fromGameCoord = camera.ScreenToWorldPoint(new Vector3(fromScreenPosition.x, fromScreenPosition.y, 10));
			toGameCoord = camera.ScreenToWorldPoint(new Vector3(toScreenPosition.x, toScreenPosition.y, 10));
			startToEnd = toGameCoord - fromGameCoord;
			
			if(fromGameCoord.x < toGameCoord.x && fromGameCoord.y >= toGameCoord.y
				|| fromGameCoord.x >= toGameCoord.x && fromGameCoord.y > toGameCoord.y)
			{
				// Finds the centre on the horizontal line through one endpoint where the circle
				// also meets the other, with radius |m|²/m.x. For from (0,2) and to (2,0): m =
				// (-1,1), aCoeff = -2, pivot.x = 2/(-1) = -2, radius 2. Adding `to` gives the
				// centre (0,0).
				midpoint = (fromGameCoord - toGameCoord) * 0.5F;
				aCoeff = -midpoint.x * midpoint.x - midpoint.y*midpoint.y;
				pivotPt.x = - aCoeff/midpoint.x;
				pivotPt.y = 0;
				
				vectorMagn = Mathf.Abs(pivotPt.x);
				pivotPt += (Vector2)toGameCoord;
			}
			else
			{
				midpoint = (toGameCoord - fromGameCoord) * 0.5F;
				aCoeff = -midpoint.x * midpoint.x - midpoint.y*midpoint.y;
				pivotPt.x = - aCoeff/midpoint.x;
				pivotPt.y = 0;
				
				vectorMagn = Mathf.Abs(pivotPt.x);				
				pivotPt += (Vector2)fromGameCoord;
			}
			
			float arcAngle = Vector2.Angle((Vector2)(fromGameCoord - (Vector3)pivotPt), (Vector2)(toGameCoord - (Vector3)pivotPt));
			// Continuing the example: the angle is 90°, the arc length is π/2·2 ≈ 3.14, and about
			// 5.65 dots are needed.
			float arcLength = arcAngle * Mathf.Deg2Rad * vectorMagn;
			float neededPairCount = arcLength * dotDensity;
			if(neededPairCount > dotPool.Length) neededPairCount = dotPool.Length;
			
			// Each dot's angular step. One of the two signs below is flipped, so the rotation from
			// Vector3.left follows the arc in the right direction.
			float angle = arcAngle / neededPairCount;
			
			if(fromGameCoord.x < toGameCoord.x && fromGameCoord.y > toGameCoord.y
				|| fromGameCoord.x >= toGameCoord.x && fromGameCoord.y <= toGameCoord.y)
			{
				vectorMagn*=-1; // negative
			}
			else
			{
				angle*=-1; // negative
			}
			
			float alphaTarget;
			float fadeProgress;
			float colorMagn;
			Vector3 myRot;
			if(fromGameCoord.y < toGameCoord.y)
			{
				// With 5.65 needed, dots 0 to 5 are placed, and the loop after this hides from
				// index 5 onward.
				for(pairCnt = 0; pairCnt < neededPairCount; ++ pairCnt)
				{
					myRot = Quaternion.AngleAxis(pairCnt * angle, Vector3.forward) * Vector3.left;
					myRot.Normalize();
					myRot *= vectorMagn;
					dotPool[pairCnt].transform.position = pivotPt + (Vector2)myRot;
					
					// The input is clamped, so the reveal threshold only changes between 1.5 s and
					// 3.5 s. A dot is shown once its fraction along the arc is below this
					// threshold.
					alphaTarget = Tween.QuadInOut(Mathf.Clamp(deltaTime, 0, 3.5f) - 1.5f, 0, 1, 2);
					fadeProgress = Tween.Linear(deltaTime - 1.5f, 0, 1, 1.75f);
					colorMagn = pairCnt/neededPairCount;
					
					if(colorMagn < alphaTarget && deltaTime > 1.5f)
					{
						Color myColor = dotPool[pairCnt].renderer.material.color;
						// Dots further along the arc keep a higher alpha while fadeProgress grows.
						myColor.a = 1 - fadeProgress + colorMagn;
						dotPool[pairCnt].renderer.material.color = myColor;
					}
					else
					{
						Color myColor = dotPool[pairCnt].renderer.material.color;
						myColor.a = 0;
						dotPool[pairCnt].renderer.material.color = myColor;
					}
				}
				
				// Passes 5 - deltaTime, so the hand animation runs in reverse on this branch.
				if(fromGameCoord.x < toGameCoord.x)
					drawHand(5f - deltaTime, pivotPt, -arcAngle, vectorMagn);
				else
					drawHand(5f - deltaTime, pivotPt, arcAngle, vectorMagn);
			}
			else
			{
				// Walks from the far end. With 5.65 needed it starts at index 4, and colorMagn
				// counts from the other end.
				for(pairCnt = (int)(neededPairCount - 1); pairCnt > -1; -- pairCnt)
				{
					myRot = Quaternion.AngleAxis(pairCnt * angle, Vector3.forward) * Vector3.left;
					myRot.Normalize();		
					myRot *= vectorMagn;
					dotPool[pairCnt].transform.position = pivotPt + (Vector2)myRot;
					
					alphaTarget = Tween.QuadInOut(Mathf.Clamp(deltaTime, 0, 3.5f) - 1.5f, 0, 1, 2);
					fadeProgress = Tween.Linear(deltaTime - 1.5f, 0, 1, 1.75f);
					colorMagn = (neededPairCount - pairCnt)/neededPairCount;
					
					if(colorMagn < alphaTarget && deltaTime > 1.5f)
					{
						Color myColor = dotPool[pairCnt].renderer.material.color;
						myColor.a = 1 - fadeProgress + colorMagn;
						dotPool[pairCnt].renderer.material.color = myColor;
					}
					else
					{
						Color myColor = dotPool[pairCnt].renderer.material.color;
						myColor.a = 0;
						dotPool[pairCnt].renderer.material.color = myColor;
					}
				}
				
				if(fromGameCoord.x < toGameCoord.x)
					drawHand(deltaTime, pivotPt, arcAngle, vectorMagn);
				else
					drawHand(deltaTime, pivotPt, -arcAngle, vectorMagn);
			}
			
			// Parks the dots left over after this frame's count so that earlier, longer arcs leave
			// nothing behind.
			for(pairCnt = ((int)neededPairCount); pairCnt < dotPool.Length; ++ pairCnt)
			{
				Vector3 dotPosition = dotPool[pairCnt].transform.position;
				dotPosition.z = -9999;
				dotPool[pairCnt].transform.position = dotPosition;
			}
			
			// Elapsed time is measured after the first frame, so that frame always sees 0.
			deltaTime = Time.time - startTime;
			yield return null;
		}
		
		for(pairCnt = 0; pairCnt < dotPool.Length; ++ pairCnt)
		{
			Vector3 dotPosition = dotPool[pairCnt].transform.position;
			dotPosition.z = -9999;
			dotPool[pairCnt].transform.position = dotPosition;
		}
			
		Vector3 handPosition = handIconTransform.position;
		handPosition.z = -9999;
		handIconTransform.position = handPosition;
		
		Debug.Log("End Of HINT");
	}
	
	/// <summary>
	/// Sets alpha from time: it rises from 0 to 1 over the first second, holds at 1 until 4 s, then
	/// falls to 0 as 5 - time. For example, 4.5 gives 0.5.
	/// </summary>
	public virtual void  setAlpha( Renderer objectRenderer ,   float time  )
	{
		if (time < 1)
		{	
			Color myColor = objectRenderer.material.color;
			myColor.a = time;
			objectRenderer.material.color = myColor;
		}
		else if(time < 4)
		{
			Color myColor = objectRenderer.material.color;
			myColor.a = 1;
			objectRenderer.material.color = myColor;
		}
		else
		{
			Color myColor = objectRenderer.material.color;
			myColor.a = 5-time;
			objectRenderer.material.color = myColor;
		}
	}
	
	/// <summary>
	/// Chooses the hand's texture frame and angle from the time phase, and places the hand at
	/// radius from pivot, rotated from Vector3.left. A negative radius from the caller mirrors the
	/// position.
	/// </summary>
	public virtual void  drawHand( float time ,   Vector3 pivot ,   float angle ,   float radius  )
	{
		Vector3 myRot = new Vector3();
		float rotDegree = 0;
		float alpha;
		Vector2 uvOffset;
		
		if (time < 1)
		{
			alpha = Tween.Linear(time, 0, 1, 1);
			Color myColor = handIconRenderer.material.color;
			myColor.a = alpha;
			handIconRenderer.material.color = myColor;
			
			uvOffset = handIconRenderer.material.mainTextureOffset;
			uvOffset.x = 0;
			handIconRenderer.material.mainTextureOffset = uvOffset;
			
			rotDegree = angle;
		}
		else if(time < 1.5f)
		{			
			uvOffset = handIconRenderer.material.mainTextureOffset;
			uvOffset.x = 0.5f;
			handIconRenderer.material.mainTextureOffset = uvOffset;
			
			rotDegree = angle;
		}
		else if(time < 3.5f)
		{
			uvOffset = handIconRenderer.material.mainTextureOffset;
			uvOffset.x = 0.5f;
			handIconRenderer.material.mainTextureOffset = uvOffset;
			
			// Between 1.5 s and 3.5 s the angle moves from `angle` toward 0 through
			// Tween.QuadInOut.
			rotDegree = Tween.QuadInOut(time - 1.5f, angle, -angle, 2);
		}
		else
		{
			uvOffset = handIconRenderer.material.mainTextureOffset;
			uvOffset.x = 0;
			handIconRenderer.material.mainTextureOffset = uvOffset;
			
			rotDegree = 0;
		}
		
		// Runs after the first branch, so it overwrites the alpha set there.
		setAlpha(handIconRenderer, time);
		
		myRot = Quaternion.AngleAxis(rotDegree, Vector3.forward) * Vector3.left;
		myRot.Normalize();
		myRot *= radius;
		handIconTransform.position = pivot + myRot;
	}
}
