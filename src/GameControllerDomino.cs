/*
 * Runs a domino round. Start gives all shapes one texture, which moves to the next texture on each
 * later round. Each shape dropped on a hole snaps into place, picks up the hole's shadow, stops
 * being draggable, closes that hole to the other shapes and plays a note. When every draggable
 * shape is placed, the caterpillar goes to knock the first shape, and knockNow turns the row into
 * physics bodies and pushes the first one over.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GameControllerDomino : MonoBehaviour
{
	public bool initWalkIn = true;
	public CaterpillarAI caterpillarScript;
	public Transform firstShape;
	public GameObject[] dragShapes;
	public GameObject[] allShapes;
	public Rigidbody[] allDominoShpaesRigidbodies;
	public float knockForce = 10;
	[System.NonSerialized]
	public static int colorIndex=-1;
	[System.NonSerialized]
	public static int soundFXIndex=0;
	public Texture2D[] textures;
	
	private int shapeCounter=0;
	
	// Use this for initialization
	public void Start ()
	{
		if(initWalkIn)
			StartCoroutine(caterpillarScript.walkIn(.2f));
		
		StartCoroutine(cameraPanIn());

		soundFXIndex = 0;
		
		// colorIndex is static, so it survives between rounds; with 3 textures a round that used
		// texture 2 leads to texture 0.
		if(colorIndex == -1)
			colorIndex = Random.Range(0,textures.Length);
		else
			colorIndex = (colorIndex+1)%textures.Length;
		
		foreach(GameObject shape in allShapes)
			shape.renderer.material.mainTexture = textures[colorIndex];
	}
	
	public void shapePutToHole(ShapeAndHole shapeAndHole)
	{
		//move shape to target and disable dragging
		
		shapeAndHole.shape.transform.position = shapeAndHole.hole.transform.position;
		shapeAndHole.shape.transform.rotation = shapeAndHole.hole.transform.rotation;
		
		Transform shadowTransform = shapeAndHole.hole.transform.Find("Shadow");
		shadowTransform.gameObject.SetActive(true);
		// The shadow is moved under the shape so it follows it when the row falls.
		shadowTransform.SetParent(shapeAndHole.shape.transform);
		
		DragObject dragObject = shapeAndHole.shape.GetComponent(typeof(DragObject)) as DragObject;
		dragObject.interactable = false;
	 	shapeAndHole.shape.collider.enabled = true;
		
		//remove hole as available snap points
		foreach(GameObject dragShape in dragShapes)
		{
			DragObject dragShapeScript = dragShape.GetComponent(typeof(DragObject)) as DragObject;
			// Taking the filled hole off every draggable shape stops a second shape from snapping
			// into it.
			if(dragShapeScript.availableSnapPoints.Contains(shapeAndHole.hole))
				dragShapeScript.availableSnapPoints.Remove(shapeAndHole.hole);
		}
		
		++shapeCounter;
		
		// Each placement counts once, so the knock starts when the count reaches the number of
		// draggable shapes.
		if(shapeCounter>=dragShapes.Length)
			StartCoroutine(caterpillarScript.gotoAndKnock(firstShape.position, Vector3.right));
		
		// The shape's position in allShapes picks its note from shapeNotesPaths.
		int index = indexOf(shapeAndHole.shape, allShapes);
		AudioManager.Instance.PlayOneShot(AudioManager.Instance.shapeNotesPaths[index], 1f);
	}
	
	public void knockNow()
	{
		foreach(Rigidbody rb in allDominoShpaesRigidbodies)
		{
			// Every domino becomes non-kinematic, and any box collider is set to 1.75 deep on z
			// before the push.
			rb.isKinematic = false;
			BoxCollider thiscol = rb.gameObject.GetComponent(typeof(BoxCollider)) as BoxCollider;
			if(thiscol != null)
			{
				Vector3 colSize = thiscol.size;
				colSize.z = 1.75f;
				thiscol.size = colSize;
			}
		}
		
		// Only the first domino is pushed: a randomised spin about the back axis plus a rightward
		// impulse applied 10 units above its position tips it over.
		allDominoShpaesRigidbodies[0].AddTorque(Vector3.back*(25+Random.Range(0f,5f)), ForceMode.Impulse);
		allDominoShpaesRigidbodies[0].AddForceAtPosition(Vector3.right * (knockForce + Random.Range(0f,3f)), allDominoShpaesRigidbodies[0].gameObject.transform.position + Vector3.up*10, ForceMode.Impulse);
	}
	
	public IEnumerator cameraPanIn()
	{			
		Transform cameraTransform = Camera.main.transform;
		float time = 0;
		float duration = 4;
		Vector3 startPos = cameraTransform.position - Vector3.right*6;
		Vector3 targetPos = cameraTransform.position;
		
		while(time < duration)
		{			
			cameraTransform.position = Tween.QuadInOut(time, startPos, targetPos-startPos, duration);
			
			time+=Time.deltaTime;
			yield return null;
		}
		
		cameraTransform.position = targetPos;
	}

	/// <summary>
	/// Compares by reference and returns -1 when the object is not in the array.
	/// </summary>
	public int indexOf(GameObject go, GameObject[] gos)
	{
		for(int i=0;i<gos.Length;++i)
		{
			if(go == gos[i])
				return i;
		}
		
		return -1;
	}
}
