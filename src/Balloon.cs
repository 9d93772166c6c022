/*
 * Drives a floating balloon made of two rigidbodies joined by a spring joint, with a line renderer
 * drawing the string between them. Start detaches the children, picks a texture, derives the
 * string length, collider offset and drag from stringLength and targetSize, and unless
 * startFullyInflated runs inflate to grow the balloon over one second. FixedUpdate pushes the
 * balloon body up and the pivot body down, both scaled by gravityMultiplier. releaseBalloon
 * unparents the object, doubles that multiplier and starts heightCheck, which destroys all three
 * objects once this transform passes height 30.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Balloon : MonoBehaviour {
	
	public Rigidbody balloonRigidbody;
	public Rigidbody balloonPivotRigidbody;
	public Transform balloonTransform;
	public Transform balloonCenter;
	public SphereCollider balloonCollider;
	public Texture2D[] balloonTextures;
	public SpringJoint stringSpringJoint;
	public LineRenderer lineRenderer;

	public float targetSize = 1f;
	public float stringLength = 2.5f;
	public bool startFullyInflated = false;
	public Texture2D forceTexture;

	/// <summary>
	/// Scales both FixedUpdate forces; releaseBalloon raises it to 2.
	/// </summary>
	private float gravityMultiplier = 1f;

	[System.NonSerialized]
	public static int lastTextureIndex = -1;

	void  Start (){
		balloonRigidbody.useGravity = false;
		// The detached children no longer follow this transform; getAllChildrenBack reparents two
		// of them.
		transform.DetachChildren();
		if(!startFullyInflated){
			balloonRigidbody.AddForce(Random.onUnitSphere);
		}

		if(forceTexture == null){
			if(lastTextureIndex < 0)
				lastTextureIndex = Random.Range(0, balloonTextures.Length);

			else {
				lastTextureIndex++;
				lastTextureIndex %= balloonTextures.Length;
			}

			balloonTransform.renderer.material.mainTexture = balloonTextures[lastTextureIndex];

		} else {
			balloonTransform.renderer.material.mainTexture = forceTexture;
		}

		// For the default 2.5 the joint limit lands between 2.125 and 2.875.
		stringSpringJoint.maxDistance = Random.Range(stringLength*0.85f, stringLength*1.15f);
		// targetSize 1 gives 0.15 and targetSize 2 gives 0.9.
		float balloonColliderCenterY = (targetSize-1f)*0.75f + 0.15f;
		balloonCollider.center = new Vector3(balloonCollider.center.x, balloonColliderCenterY, balloonCollider.center.z);
		
		balloonRigidbody.drag = targetSize;
		balloonTransform.rigidbody.drag = targetSize;

		if(!startFullyInflated){
			StartCoroutine(inflate());
		}
	}

	void Update(){
		balloonTransform.LookAt(balloonCenter.position, -Vector3.forward);
		// The string starts 20% of stringLength from this transform toward the balloon, 0.5 units
		// for the default 2.5.
		lineRenderer.SetPosition(0, transform.position + (balloonTransform.position - transform.position).normalized*stringLength*0.2f);
		lineRenderer.SetPosition(1, balloonTransform.position);
	}

	void FixedUpdate(){
		// With gravity off on the balloon body, this lift is the force that raises it; after
		// release the multiplier of 2 doubles it.
		balloonRigidbody.AddForce(Vector3.up * Physics.gravity.magnitude*gravityMultiplier);
		balloonPivotRigidbody.AddForce(-Vector3.up * 0.25f * Physics.gravity.magnitude*gravityMultiplier);
	}

	public IEnumerator inflate(){
		float time = 0;

		// Drag is low while growing, then set to five times targetSize once full size is reached.
		balloonRigidbody.drag = 1f;

		bool audioPlayed = false;

		while(time < 1f){
			balloonTransform.localScale = Vector3.one * Tween.Linear(time, 0, targetSize, 1f);
			balloonCollider.radius = 0.62f * Tween.Linear(time, 0, targetSize, 1f);

			// The inflate sound plays once, on the first frame past 0.3 s.
			if(AudioManager.Instance != null && time > 0.3f && !audioPlayed){
				AudioManager.Instance.PlayOneShot("sfx/balloon_inflateEQ", 1f);
				audioPlayed = true;
			}
			time += Time.deltaTime;
			yield return null;
		}
		
		balloonTransform.localScale = Vector3.one * targetSize;
		balloonCollider.radius = 0.62f * targetSize;
		balloonRigidbody.drag = targetSize * 5;
	}

	public void fingerDown(){
		balloonRigidbody.AddForce((balloonTransform.position - Camera.main.transform.position).normalized * 500f);
	}

	public void releaseBalloon(){

		transform.SetParent(null);
		rigidbody.isKinematic = false;
		gravityMultiplier = 2f;
		StartCoroutine(heightCheck());
	}

	public IEnumerator heightCheck(){
		while(transform.position.y < 30){
			yield return null;
		}

		Destroy(balloonRigidbody.gameObject);
		Destroy(balloonPivotRigidbody.gameObject);
		Destroy(gameObject);

		yield break;
	}

	public void getAllChildrenBack(){
		balloonTransform.SetParent(transform);
		balloonCenter.SetParent(transform);
	}

}
