/*
 * Runs a tangram level. On start, the caterpillar may walk in, the camera pans in and the hole
 * count is recorded. Each placement through shapePutToHole removes the hole from the open list and
 * from every shape's snap points, and seats the shape 0.1 below the hole. It then rewards
 * according to reward: one balloon per placement, or a burst of balloons after the last hole.
 * camAnimID lets the end-sequence camera move cut off the opening pan.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class GameControllerTangrams : MonoBehaviour //<-- Class
{
	public Reward reward = Reward.Balloons;
	public float balloonScale = 1f;
	private int initBalloonAmount;
	public CaterpillarAI caterpillarScript;
	public bool initWalkIn = true;
	public List<GameObject>       	 			shapes;
	public List<GameObject>       	 			holes;
	public Vector3 endSeqCamPos = Vector3.zero;
	public float endSeqCamXAngle = 33.3f;
	public float endSeqCamFOV = 40;
	public float lookAtVertOffset = 2f;
	private int holesCount = 7;
	
	public GameControllerTangrams() //<-- constructor
	{
	}
	
	public virtual void Start (){
		if (initWalkIn) caterpillarScript.walkIn();
		StartCoroutine(cameraPanIn());
		
		caterpillarScript.addBalloons(initBalloonAmount, balloonScale);
		// Recorded before any placement, because shapePutToHole removes entries from holes.
		holesCount = holes.Count;
	}
	
	public virtual void shapePutToHole (ShapeAndHole shapeAndHole){
		if (holes.Contains(shapeAndHole.hole)) 
		{
			holes.Remove(shapeAndHole.hole);
		} 
		else 
		{
			shapeAndHole.shape.SendMessage("snapBack");
		}
		
		
			
		//remove hole from all possible snap points
		foreach (GameObject shape in shapes)
		{
			var ds = shape.GetComponent(typeof(DragObject)) as DragObject;
			if (ds.availableSnapPoints.Contains(shapeAndHole.hole))
			{
				ds.availableSnapPoints.Remove(shapeAndHole.hole);
			}
		}

		shapeAndHole.shape.transform.position = shapeAndHole.hole.transform.position - Vector3.up*0.1f;
		
		//actions based on complete
		if (reward == Reward.Balloon) {
			caterpillarScript.addBalloons(1, balloonScale);
			if (holes.Count < 1) StartCoroutine(caterpillarScript.flyUp());	
		}
		if (reward == Reward.Balloons && holes.Count < 1) StartCoroutine(addBalloonsAndFlyUp() );
		if (AudioManager.Instance != null) AudioManager.Instance.PlayOneShotRandom(AudioManager.Instance.shapeNotesPaths, 1);
	}
	
	/// <summary>
	/// Clears the caterpillar's point of interest, starts the camera move and waits 2 s. It then
	/// adds one balloon every 0.3 s for each original hole, so 7 holes take 2.1 s, and then flies
	/// up.
	/// </summary>
	public virtual IEnumerator addBalloonsAndFlyUp (){
		caterpillarScript.makeObjOfInterestNull();

		StartCoroutine(endSeqAnimateCamera());
		yield return new WaitForSeconds(2f);

		for (int i = 0; i < holesCount; i++) 
		{
			yield return new WaitForSeconds(0.3f);
			caterpillarScript.addBalloons(1, balloonScale);
		}

		StartCoroutine(caterpillarScript.flyUp());
	}
	
	private int camAnimID;
	public virtual IEnumerator cameraPanIn (){
		camAnimID++;
		int internalAnimID = camAnimID;
		
		Transform cameraTransform = Camera.main.transform;
		float time = 0;
		float duration = 4;
		Vector3 startPos = cameraTransform.position - Vector3.right*6f;
		Vector3 targetPos = cameraTransform.position;
	
		while(time < duration && camAnimID == internalAnimID)
		{
			cameraTransform.position = Tween.QuadInOut(time, startPos, targetPos-startPos, duration);
			
			time += Time.deltaTime;
			yield return null;
		}
		
		if (camAnimID == internalAnimID) cameraTransform.position = targetPos;
	}
	
	public virtual int indexOf (int n, int[] array){
		for (int i = 0; i < array.Length; i++) 
		{
			if (array[i]== n) return i;
		}
		
		return -1;
	}
	
	public virtual IEnumerator endSeqAnimateCamera (){
		// A zero endSeqCamPos means no end camera move is set, so the camera stays where it is.
		if (endSeqCamPos == Vector3.zero) yield break;
		
		// Bumping camAnimID stops a running cameraPanIn at its next check.
		camAnimID++;
		int internalAnimID = camAnimID;
		
		Transform cameraTransform = Camera.main.transform;

		float time = 0;
		float duration = 3;
		Vector3 startPos = cameraTransform.position;
		float startXAngle = cameraTransform.eulerAngles.x;
		float startFOV = Camera.main.fieldOfView;
		
		GameObject cameraLookAtTargetGO = new GameObject();
		Transform cameraLookAtTarget = cameraLookAtTargetGO.transform;
		// A temporary look-at target ahead of the camera. Its x is matched to the camera's x each
		// frame, so LookAt turns the camera toward it without any sideways yaw.
		cameraLookAtTarget.position = Camera.main.transform.position + cameraTransform.forward*(Camera.main.transform.position.y - lookAtVertOffset);
		Vector3 lookAtPos;
		
		while(time < duration && camAnimID == internalAnimID)
		{
			float t = Tween.QuadInOut(time, 0, 1f, duration);
			// Slerp treats the positions as vectors from the origin, so the path curves around the
			// world origin rather than running in a straight line.
			cameraTransform.position = Vector3.Slerp(startPos, endSeqCamPos, t);
			lookAtPos = cameraLookAtTarget.position;
			lookAtPos.x = cameraTransform.position.x;
			cameraLookAtTarget.position = lookAtPos;
			cameraTransform.LookAt(cameraLookAtTarget);
			Camera.main.fieldOfView = Tween.QuadInOut(time, startFOV, endSeqCamFOV-startFOV, duration);
			
			time += Time.deltaTime;
			yield return null;
		}
		
		if (camAnimID == internalAnimID)
		{
			cameraTransform.position = endSeqCamPos;
			lookAtPos = cameraLookAtTarget.position;
			lookAtPos.x = cameraTransform.position.x;
			cameraLookAtTarget.position = lookAtPos;
			cameraTransform.LookAt(cameraLookAtTarget);
			Camera.main.fieldOfView = endSeqCamFOV;
		}
		
		// The helper object is destroyed even when the move was cut off.
		Destroy(cameraLookAtTargetGO);
	}
}
