/*
 * Controls one food item in the scene: it swaps in a mesh with a hole, wiggles, fades out, and
 * drops or throws the item to a free spot on the floor. dropFruitInLine,
 * dropFruitBetweenRestrictions and throwFoodOnFloor follow the same order. They disable the
 * collider and untag the item, then pick a landing point and animate the fall with eased tweens.
 * Finally they enable a NavMeshObstacle, retag the item "Food" and send checkForNextActivity to
 * the object tagged "Caterpillar". Landing points come from getNewPosForFoodBetweenRestrictions,
 * which slides the point sideways past nearby food and placeholders. When no point is found the
 * item sends itself snapFruitBack.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Food : MonoBehaviour
{
	/// <summary>
	/// Assigned to this object's MeshFilter by createHole; when it is left unset, createHole only
	/// logs an error.
	/// </summary>
	public Mesh meshWithHole;

	/// <summary>
	/// Read only by dropFruitBetweenRestrictions, which needs entries 0 and 1: their x values bound
	/// the landing range and their z values set the landing depth.
	/// </summary>
	public Transform[] restrictions;

	/// <summary>
	/// Base floor depth for landing spots and the z at which getMinXPos and getMaxXPos test screen
	/// visibility; landing spots add a random offset in [-0.75, 0.75].
	/// </summary>
	public float targetZPos = -1.8f;

	/// <summary>
	/// Minimum x gap between items: currentPosColliding counts anything closer than foodSpread -
	/// 0.05 as overlapping, sideways moves step by foodSpread, and the screen-edge scans step by
	/// half of it.
	/// </summary>
	public float foodSpread = 2f;

	public Renderer meshRenderer;

	public Transform foodTransform;

	/// <summary>
	/// Generation counter for wiggles: each startWiggle keeps the value it set, and any later
	/// increment from a new wiggle, stopWiggle or the step limit makes the older loop exit.
	/// </summary>
	private int wiggleID;

	public virtual void Start()
	{
		// Items tagged "Food" are the obstacles that other items' landing searches collect with
		// FindGameObjectsWithTag.
		gameObject.tag = "Food";
	}

	public virtual void createHole()
	{
		if (meshWithHole != null)
		{
			(GetComponent(typeof(MeshFilter)) as MeshFilter).mesh = meshWithHole;
		}
		else
		{
			Debug.LogError(gameObject.name + " doesn't have a mesh with hole assigned");
		}
	}

	public virtual IEnumerator startWiggle()
	{
		wiggleID++;
		int internalID = wiggleID;
		// The collider is not re-enabled when the wiggle ends.
		collider.enabled = false;
		float wiggleAmount = 3f;
		// Rest angles that each random target is offset from, so successive steps stay centred on
		// the starting pose instead of drifting.
		Vector3 initValue = Geometry.EulerAnglesToHumanAngles(transform.eulerAngles);
		Vector3 startValue = default(Vector3);
		Vector2 randomCircleValue = default(Vector2);
		Vector3 targetValue = default(Vector3);
		Vector3 changeInValue = default(Vector3);
		float time = default(float);
		float duration = default(float);
		for (int stepCount = 0; wiggleID == internalID; )
		{
			stepCount++;
			time = 0.0167f;
			startValue = Geometry.EulerAnglesToHumanAngles(transform.eulerAngles);
			// Random tilt within a circle of radius 3, applied to the x and z angles while y stays
			// at the rest value.
			randomCircleValue = UnityEngine.Random.insideUnitCircle * wiggleAmount;
			targetValue = new Vector3(randomCircleValue.x, 0, randomCircleValue.y) + initValue;
			changeInValue = targetValue - startValue;
			// Each step lasts between 0.05 and 0.1 seconds; the inner loop also checks the counter
			// so a stop takes effect mid-step.
			duration = UnityEngine.Random.Range(0.05f, 0.1f);
			while (!(time >= duration) && wiggleID == internalID)
			{
				transform.eulerAngles = Tween.QuadInOut(time, startValue, changeInValue, duration);
				time += Time.deltaTime;
				yield return null;
			}
			// After more than 100 steps the wiggle ends itself by bumping the counter, which fails
			// the outer loop condition.
			if (stepCount > 100)
			{
				wiggleID++;
			}
		}
	}

	public virtual void stopWiggle()
	{
		wiggleID++;
	}

	public virtual IEnumerator fadeOut()
	{
		float time = Time.deltaTime;
		float duration = 1f;
		while (time < duration)
		{
			Color color = meshRenderer.material.color;
			// Alpha runs from 1 toward 0 (start 1, change -1) over one second; the object is
			// destroyed once the loop ends.
			color.a = Tween.QuadIn(time, 1, -1, duration);
			meshRenderer.material.color = color;
			time += Time.deltaTime;
			yield return null;
		}
		Destroy(gameObject);
	}

	public virtual IEnumerator dropFruit(Vector3 targetPos)
	{
		collider.enabled = false;
		// Untagging first keeps this item out of the "Food" search below, so it does not push
		// against itself.
		gameObject.tag = "Untagged";
		float time = Time.deltaTime;
		float duration = default(float);
		Vector3 startValue = transform.position;
		Vector3 targetValue = new Vector3(targetPos.x, 0, targetPos.z);
		GameObject[] objectsOnFloor = GameObject.FindGameObjectsWithTag("Food");
		GameObject caterpillar = GameObject.FindWithTag("Caterpillar");
		// The caterpillar is appended to the obstacle array, so the landing spot also keeps 2
		// units away from it.
		UnityScript.Lang.Array obstacleList = objectsOnFloor;
		obstacleList.Push(caterpillar);
		objectsOnFloor = (obstacleList.ToBuiltin(typeof(GameObject)) as GameObject[]);
		bool colliding = true;
		float minDistance = 2f;
		Vector3 pushPoint = Vector3.zero;
		int pushPointCount = 0;
		int passesLeft = 100;
		// Repulsion loop, at most 100 passes: each pass averages every obstacle within 2 units of
		// the target and moves the target 0.3 units straight away from that average. Example:
		// target (0,0,0) with one obstacle at (1,0,0) moves to (-0.3,0,0) and keeps moving until
		// the gap reaches 2.
		while (colliding && passesLeft > 0)
		{
			colliding = false;
			passesLeft--;
			pushPointCount = 0;
			pushPoint = Vector3.zero;
			int i = 0;
			while (i < objectsOnFloor.Length)
			{
				if (!((targetValue - objectsOnFloor[i].transform.position).sqrMagnitude >= minDistance * minDistance))
				{
					pushPoint += objectsOnFloor[i].transform.position;
					pushPointCount++;
					colliding = true;
				}
				i++;
			}
			if (colliding)
			{
				pushPoint /= pushPointCount;
				Vector3 normPushDirVector = (targetValue - pushPoint).normalized;
				targetValue += normPushDirVector * 0.3f;
				targetValue.y = 0;
			}
		}
		// If the target is still crowded when the passes run out, the item is destroyed instead of
		// landing.
		if (passesLeft <= 0)
		{
			print("Cannot place fruit!!!!!!!!!!!!");
			Destroy(gameObject);
			yield break;
		}
		Vector3 changeInValue = targetValue - startValue;
		// Fall time is sqrt(2h/15), a free fall under an acceleration of 15: a 7.5 unit drop takes
		// 1 s. Only the height change counts, so a drop with no height change skips the animation.
		duration = Mathf.Sqrt(Mathf.Abs(changeInValue.y) * 2f / 15f);
		while (time < duration)
		{
			// Horizontal motion is linear while height uses QuadIn, so the item speeds up as it
			// falls.
			transform.position = Tween.Linear(time, startValue, changeInValue, duration);
			Vector3 position = transform.position;
			position.y = Tween.QuadIn(time, startValue.y, changeInValue.y, duration);
			transform.position = position;
			time += Time.deltaTime;
			yield return null;
		}
		// The loop stops before time reaches duration, so y is snapped to the floor at 0.
		Vector3 finalPosition = transform.position;
		finalPosition.y = 0;
		transform.position = finalPosition;
		// The NavMeshObstacle must be on this object itself; this method does not look in
		// children.
		NavMeshObstacle foodNavMeshObstacle = GetComponent(typeof(NavMeshObstacle)) as NavMeshObstacle;
		foodNavMeshObstacle.enabled = true;
		yield return new WaitForSeconds(0.1f);
		gameObject.tag = "Food";
	}

	public virtual IEnumerator dropFruitInLine(Vector3 targetPos)
	{
		collider.enabled = false;
		gameObject.tag = "Untagged";
		Vector3 angles = transform.eulerAngles;
		// Random yaw within ±35 degrees, plus 180 degrees half the time, since the integer
		// Range(0, 2) returns 0 or 1.
		angles.y = UnityEngine.Random.Range(-35f, 35f) + UnityEngine.Random.Range(0, 2) * 180;
		transform.eulerAngles = angles;
		// Vector3.zero comes back when no free spot exists and is treated as failure below.
		targetPos = getNewPosForFood(targetPos);
		print(targetPos);
		if (targetPos != Vector3.zero)
		{
			// The placeholder claims the landing spot while the item is in flight. Later searches
			// also collect "FruitFloorPlaceHolder" objects, so other items avoid this spot until
			// it is destroyed on landing.
			GameObject tempPlaceHolder = new GameObject();
			tempPlaceHolder.transform.position = targetPos;
			tempPlaceHolder.tag = "FruitFloorPlaceHolder";
			float time = Time.deltaTime;
			Vector3 startValue = transform.position;
			Vector3 changeInValue = targetPos - startValue;
			float duration = Mathf.Sqrt(Mathf.Abs(changeInValue.y) * 2f / 15f);
			print("animating drop, change in value is: " + changeInValue);
			while (time < duration)
			{
				transform.position = Tween.Linear(time, startValue, changeInValue, duration);
				Vector3 position = transform.position;
				position.y = Tween.QuadIn(time, startValue.y, changeInValue.y, duration);
				transform.position = position;
				time += Time.deltaTime;
				yield return null;
			}
			transform.position = new Vector3(targetPos.x, 0, targetPos.z);
			NavMeshObstacle foodNavMeshObstacle = GetComponent(typeof(NavMeshObstacle)) as NavMeshObstacle;
			foodNavMeshObstacle.enabled = true;
			yield return new WaitForSeconds(0.1f);
			gameObject.tag = "Food";
			collider.enabled = true;
			Destroy(tempPlaceHolder);
			GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("checkForNextActivity");
		}
		else
		{
			// SendMessage reaches snapFruitBack on every component of this object that defines it.
			gameObject.SendMessage("snapFruitBack");
		}
	}

	public virtual IEnumerator dropFruitBetweenRestrictions(Vector3 targetPos)
	{
		collider.enabled = false;
		gameObject.tag = "Untagged";
		Vector3 angles = transform.eulerAngles;
		angles.y = UnityEngine.Random.Range(-35f, 35f) + UnityEngine.Random.Range(0, 2) * 180;
		transform.eulerAngles = angles;
		// The random z from the search is replaced just below by a depth taken from the
		// restrictions.
		targetPos = getNewPosForFoodBetweenRestrictions(targetPos, restrictions[0].position, restrictions[1].position);
		if (targetPos != Vector3.zero)
		{
			// Landing z lies on the straight line between the two restriction points at the chosen
			// x. Example: restrictions (0,0,-2) and (4,0,-1) with x = 1 give z = -2 + (1/4)·1 =
			// -1.75.
			float width = restrictions[1].position.x - restrictions[0].position.x;
			float offset = targetPos.x - restrictions[0].position.x;
			targetPos.z = Tween.Linear(offset, restrictions[0].position.z, restrictions[1].position.z - restrictions[0].position.z, width);
			// When restriction 0 lies right of restriction 1, the width and offset are measured
			// from restriction 1 so they stay positive.
			if (!(restrictions[0].position.x <= restrictions[1].position.x))
			{
				width = restrictions[0].position.x - restrictions[1].position.x;
				offset = targetPos.x - restrictions[1].position.x;
				targetPos.z = Tween.Linear(offset, restrictions[1].position.z, restrictions[0].position.z - restrictions[1].position.z, width);
			}
			print("Coconut target position is: " + targetPos);
			GameObject tempPlaceHolder = new GameObject();
			tempPlaceHolder.transform.position = targetPos;
			tempPlaceHolder.tag = "FruitFloorPlaceHolder";
			float time = Time.deltaTime;
			Vector3 startValue = transform.position;
			Vector3 changeInValue = targetPos - startValue;
			float duration = Mathf.Sqrt(Mathf.Abs(changeInValue.y) * 2f / 15f);
			print("animating drop, change in value is: " + changeInValue);
			while (time < duration)
			{
				transform.position = Tween.Linear(time, startValue, changeInValue, duration);
				Vector3 position = transform.position;
				position.y = Tween.QuadIn(time, startValue.y, changeInValue.y, duration);
				transform.position = position;
				time += Time.deltaTime;
				yield return null;
			}
			transform.position = new Vector3(targetPos.x, 0, targetPos.z);
			NavMeshObstacle foodNavMeshObstacle = GetComponent(typeof(NavMeshObstacle)) as NavMeshObstacle;
			foodNavMeshObstacle.enabled = true;
			yield return new WaitForSeconds(0.1f);
			gameObject.tag = "Food";
			collider.enabled = true;
			Destroy(tempPlaceHolder);
			GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("checkForNextActivity");
		}
		else
		{
			gameObject.SendMessage("snapFruitBack");
		}
	}

	public virtual IEnumerator throwFoodOnFloor(Vector3 startPos)
	{
		collider.enabled = false;
		gameObject.tag = "Untagged";
		Vector3 angles = transform.eulerAngles;
		angles.y = UnityEngine.Random.Range(-35f, 35f) + UnityEngine.Random.Range(0, 2) * 180;
		transform.eulerAngles = angles;
		Vector3 targetPos = getNewPosForFood(startPos);
		print("TargetPos is: " + targetPos);
		if (targetPos != Vector3.zero)
		{
			GameObject tempPlaceHolder = new GameObject();
			tempPlaceHolder.transform.position = targetPos;
			tempPlaceHolder.tag = "FruitFloorPlaceHolder";
			// The throw has two phases. The item first rises to the horizontal midpoint and to
			// height 5, at least 2 above the start, easing out; it then falls to the target,
			// easing in. Example: a start height of 1 gives a rise of 4 over sqrt(8/25) ≈ 0.57 s.
			Vector3 changeInPos = targetPos - startPos;
			changeInPos *= 0.5f;
			changeInPos.y = 5f - startPos.y;
			if (!(changeInPos.y >= 2f))
			{
				changeInPos.y = 2f;
			}
			float time = Time.deltaTime;
			float duration = Mathf.Sqrt(Mathf.Abs(changeInPos.y) * 2f / 25f);
			while (time < duration)
			{
				transform.position = Tween.Linear(time, startPos, changeInPos, duration);
				Vector3 position = transform.position;
				position.y = Tween.QuadOut(time, startPos.y, changeInPos.y, duration);
				transform.position = position;
				time += Time.deltaTime;
				yield return null;
			}
			// The second phase starts from the computed apex, not from wherever the first loop's
			// last frame left the item.
			startPos += changeInPos;
			time = 0;
			changeInPos = targetPos - startPos;
			duration = Mathf.Sqrt(Mathf.Abs(changeInPos.y) * 2f / 25f);
			while (time < duration)
			{
				transform.position = Tween.Linear(time, startPos, changeInPos, duration);
				Vector3 position = transform.position;
				position.y = Tween.QuadIn(time, startPos.y, changeInPos.y, duration);
				transform.position = position;
				time += Time.deltaTime;
				yield return null;
			}
			transform.position = targetPos;
			NavMeshObstacle foodNavMeshObstacle = GetComponent(typeof(NavMeshObstacle)) as NavMeshObstacle;
			// The obstacle may sit on a child named "NavMeshObstacle" instead of on this object.
			if (foodNavMeshObstacle == null)
			{
				foodNavMeshObstacle = transform.Find("NavMeshObstacle").gameObject.GetComponent(typeof(NavMeshObstacle)) as NavMeshObstacle;
			}
			foodNavMeshObstacle.enabled = true;
			yield return new WaitForSeconds(0.1f);
			gameObject.tag = "Food";
			collider.enabled = true;
			Destroy(tempPlaceHolder);
			GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("checkForNextActivity");
		}
		else
		{
			print("Snapping fruit back");
			gameObject.SendMessage("snapFruitBack");
		}
	}

	public virtual void snapFruitBack()
	{
		// No free place: the drop is undone, the fruit stays where it is and can be touched again.
		gameObject.tag = "Food";
		collider.enabled = true;
	}

	/// <summary>
	/// Only x distance is compared, so items at different depths still count as overlapping.
	/// Returns true at the first close item; an empty array gives false.
	/// </summary>
	public virtual bool currentPosColliding(Vector3 pos, GameObject[] foods)
	{
		int i = 0;
		while (i < foods.Length)
		{
			if (!(Mathf.Abs(foods[i].transform.position.x - pos.x) >= foodSpread - 0.05f))
			{
				return true;
			}
			i++;
		}
		return false;
	}

	/// <summary>
	/// Returns the index of the nearest item strictly left of pos.x, or -1 when none is.
	/// </summary>
	public virtual int getIndexOfFoodOnLeft(Vector3 pos, GameObject[] gos)
	{
		float closestDistance = float.PositiveInfinity;
		int result = -1;
		int i = 0;
		while (i < gos.Length)
		{
			float distance = pos.x - gos[i].transform.position.x;
			if (!(Mathf.Abs(distance) >= closestDistance) && !(pos.x <= gos[i].transform.position.x))
			{
				closestDistance = distance;
				result = i;
			}
			i++;
		}
		return result;
	}

	/// <summary>
	/// Returns the index of an item strictly right of pos.x, or -1 when none is.
	/// </summary>
	public virtual int getIndexOfFoodOnRight(Vector3 pos, GameObject[] gos)
	{
		float closestDistance = float.PositiveInfinity;
		int result = -1;
		int i = 0;
		while (i < gos.Length)
		{
			float distance = pos.x - gos[i].transform.position.x;
			if (!(Mathf.Abs(distance) >= closestDistance) && !(pos.x >= gos[i].transform.position.x))
			{
				closestDistance = distance;
				result = i;
			}
			i++;
		}
		return result;
	}

	/// <summary>
	/// Steps left from the camera's x by half foodSpread, at most 50 times, at height 0 and depth
	/// targetZPos. It returns the last x whose screen projection is still right of the left edge,
	/// or 0 if the first probe is already off screen. Example: camera x 0 and foodSpread 2 probe
	/// -1, -2, and so on.
	/// </summary>
	public virtual float getMinXPos()
	{
		bool onScreen = true;
		int i = 0;
		float result = 0;
		while (onScreen && i > -50)
		{
			i--;
			Vector3 pos = new Vector3(Camera.main.transform.position.x + i * foodSpread * 0.5f, 0, targetZPos);
			Vector2 screenPos = Camera.main.WorldToScreenPoint(pos);
			onScreen = screenPos.x > 0;
			if (onScreen)
			{
				result = pos.x;
			}
		}
		return result;
	}

	/// <summary>
	/// Mirror of getMinXPos, stepping right until the projection reaches Screen.width.
	/// </summary>
	public virtual float getMaxXPos()
	{
		bool onScreen = true;
		int i = 0;
		float result = 0;
		while (onScreen && i < 50)
		{
			i++;
			Vector3 pos = new Vector3(Camera.main.transform.position.x + i * foodSpread * 0.5f, 0, targetZPos);
			Vector2 screenPos = Camera.main.WorldToScreenPoint(pos);
			onScreen = screenPos.x < Screen.width;
			if (onScreen)
			{
				result = pos.x;
			}
		}
		return result;
	}

	/// <summary>
	/// Bubble sort in place by absolute x distance from pos, nearest first. Only strictly farther
	/// items swap, so ties keep their order; it runs n-1 full passes.
	/// </summary>
	public virtual void sortArray(Vector3 pos, GameObject[] array)
	{
		GameObject temp = null;
		for (int i = 0; i < array.Length - 1; i++)
		{
			for (int j = 0; j < array.Length - 1; j++)
			{
				if (!(Mathf.Abs(array[j].transform.position.x - pos.x) <= Mathf.Abs(array[j + 1].transform.position.x - pos.x)))
				{
					temp = array[j];
					array[j] = array[j + 1];
					array[j + 1] = temp;
				}
			}
		}
	}

	public virtual Vector3 getNewPosForFood(Vector3 targetPos)
	{
		return getNewPosForFoodBetweenRestrictions(targetPos, Vector3.zero, Vector3.zero);
	}

	/// <summary>
	/// Equal restrictions, such as the two zero vectors from getNewPosForFood, select the visible
	/// screen range and leave targetPos.x unclamped. Otherwise the range is the restrictions' x
	/// values in either order.
	/// </summary>
	public virtual Vector3 getNewPosForFoodBetweenRestrictions(Vector3 targetPos, Vector3 leftRestriction, Vector3 rightRestriction)
	{
		// One random depth is chosen up front and applied to whichever spot is returned.
		float zPos = UnityEngine.Random.Range(-0.75f, 0.75f) + targetZPos;
		targetPos.y = 0;
		float minX = default(float);
		float maxX = default(float);
		if (leftRestriction == rightRestriction)
		{
			minX = getMinXPos();
			maxX = getMaxXPos();
		}
		else
		{
			minX = leftRestriction.x;
			maxX = rightRestriction.x;
			if (!(minX <= maxX))
			{
				minX = rightRestriction.x;
				maxX = leftRestriction.x;
			}
			targetPos.x = Mathf.Clamp(targetPos.x, minX, maxX);
		}
		print("Min x pos: " + minX);
		print("Max x pos: " + maxX);
		UnityScript.Lang.Array foodOnScreenList = new UnityScript.Lang.Array();
		GameObject[] foodOnFloor = GameObject.FindGameObjectsWithTag("Food");
		GameObject[] placeHolders = GameObject.FindGameObjectsWithTag("FruitFloorPlaceHolder");
		GameObject[] foodOnScreen = null;
		int leftIndex;
		int rightIndex;
		Vector3 newPos;
		Vector3 leftPos;
		Vector3 rightPos;
		bool bothSidesFree;
		bool positionFound;
		int i = 0;
		while (i < foodOnFloor.Length)
		{
			if (!(foodOnFloor[i].transform.position.x < minX))
			{
				if (!(foodOnFloor[i].transform.position.x > maxX))
				{
					foodOnScreenList.Push(foodOnFloor[i]);
				}
			}
			i++;
		}
		int j = 0;
		while (j < placeHolders.Length)
		{
			if (!(placeHolders[j].transform.position.x < minX))
			{
				if (!(placeHolders[j].transform.position.x > maxX))
				{
					foodOnScreenList.Push(placeHolders[j]);
				}
			}
			j++;
		}
		foodOnScreen = (foodOnScreenList.ToBuiltin(typeof(GameObject)) as GameObject[]);
		// Sorting nearest-first makes the loop below try the neighbours closest to the target
		// first.
		sortArray(targetPos, foodOnScreen);
		print("foodOnFloor.length: " + foodOnFloor.Length);
		print("foodOnScreen.length: " + foodOnScreen.Length);
		leftIndex = getIndexOfFoodOnLeft(targetPos, foodOnScreen);
		rightIndex = getIndexOfFoodOnRight(targetPos, foodOnScreen);
		newPos = targetPos;
		leftPos = default(Vector3);
		rightPos = default(Vector3);
		bothSidesFree = true;
		positionFound = true;
		// For each neighbour in order, if the candidate overlaps anything, it tries one foodSpread
		// left and right of that neighbour. A side counts only if it is clear and inside [minX,
		// maxX], and when both are free the one nearer the target wins. Example: target 0, one
		// item at 0.5, spread 2: left -1.5 beats right 2.5.
		for (int k = 0; k < foodOnScreen.Length; k++)
		{
			if (currentPosColliding(newPos, foodOnScreen))
			{
				positionFound = false;
				bothSidesFree = true;
				if (k < foodOnScreen.Length - 1)
				{
					// When neither side works, the candidate moves onto the next neighbour's
					// position, which then overlaps and forces a side test around that neighbour.
					newPos = foodOnScreen[k + 1].transform.position;
				}
				leftPos.x = foodOnScreen[k].transform.position.x - foodSpread;
				if (!currentPosColliding(leftPos, foodOnScreen) && leftPos.x >= minX)
				{
					newPos = leftPos;
					positionFound = true;
				}
				else
				{
					bothSidesFree = false;
				}
				rightPos.x = foodOnScreen[k].transform.position.x + foodSpread;
				if (!currentPosColliding(rightPos, foodOnScreen) && rightPos.x <= maxX)
				{
					newPos = rightPos;
					positionFound = true;
				}
				else
				{
					bothSidesFree = false;
				}
				if (bothSidesFree)
				{
					positionFound = true;
					if (!(Mathf.Abs(leftPos.x - targetPos.x) >= Mathf.Abs(rightPos.x - targetPos.x)))
					{
						newPos = leftPos;
					}
					else
					{
						newPos = rightPos;
					}
				}
			}
			// A candidate that overlaps nothing keeps positionFound true and is returned at once.
			if (positionFound)
			{
				newPos.z = zPos;
				return newPos;
			}
		}
		// With no items in range, the target itself is accepted.
		if (foodOnScreen.Length <= 0)
		{
			newPos.z = zPos;
			return newPos;
		}
		// Zero signals failure to the drop coroutines.
		return Vector3.zero;
	}
}
