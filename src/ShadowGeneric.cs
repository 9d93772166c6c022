/*
 * Drives a ground shadow for its original parent. Awake detaches it, rotates it 90° about x and
 * caches the parent's renderer. Each LateUpdate then puts it under the parent at y = 0, with an
 * alpha that falls as the parent rises. It is hidden while the parent's renderer is off and
 * destroyed once the parent is gone.
 */
using UnityEngine;

[System.Serializable]
public class ShadowGeneric : MonoBehaviour
{
	private Transform parentTransform;
	private Renderer parentRenderer;
	private Vector3 scale;
	public float fadeOffHeight = 2.5f;
	public float heightOffset = 0;
	public float maxStrength = 0;
	public Color tintColor = Color.white;
	public float forceScale = 0;
	private float shadowStrength = 0;
	
	public bool readParentAlpha = false;
	
	
	public virtual void  Awake()
	{
		scale = transform.localScale;
		parentTransform = transform.parent;
		// The shadow is detached so that it no longer inherits the parent's movement and rotation;
		// LateUpdate copies the position by hand instead.
		transform.parent = null;
		parentRenderer = parentTransform.gameObject.renderer;
		transform.eulerAngles = new Vector3(90, 0, 0);
		if(forceScale > 0)
			transform.localScale = Vector3.one * forceScale;
	}
	
	public virtual void  Start()
	{
		// Restores the scale captured in Awake when the current x scale is under 0.02.
		if(transform.localScale.x < 0.02)
		{
			
			transform.localScale = scale;
			Debug.Log("Shadow scale Fix: " + gameObject, gameObject);
		}
		
		renderer.material.color = tintColor;
	}
	
	public virtual void  LateUpdate()
	{
		if(parentTransform == null) Destroy(gameObject);
		else if(parentRenderer.enabled)
		{
			// For example, with maxStrength 0.5, fadeOffHeight 2.5 and parent y 1: 0.5·1.5/2.5 =
			// 0.3. At heights of 2.5 or more the result is 0 or negative, and the clamp below
			// turns it into 0.
			shadowStrength = (maxStrength * (fadeOffHeight - parentTransform.position.y - heightOffset)) / fadeOffHeight;
			if(readParentAlpha) shadowStrength = Mathf.Clamp(shadowStrength, 0, parentRenderer.material.color.a);
			
			Color myColor = renderer.material.color;
			myColor.a = Mathf.Clamp(shadowStrength, 0, maxStrength);
			renderer.material.color = myColor;
			transform.position = parentTransform.position;
			Vector3 myPosition = transform.position;
			myPosition.y = 0;
			transform.position = myPosition;
		}
		else
		{
			Color myColor = renderer.material.color;
			myColor.a = 0;
			renderer.material.color = myColor;
		}
	}
	
	public virtual void  makeReadParentAlpha()
	{
		readParentAlpha = true;
	}
}
