/*
 * Unity lookup helpers: name searches over a transform hierarchy, a layer filter over loaded
 * objects, a walk to the root transform and linear index searches.
 */
using UnityEngine;

public static class ObjectFinding {
	public static GameObject FindInChildren (GameObject go, string name) {
		// GetComponentsInChildren includes go itself and skips inactive children, so the first
		// name match in that list wins.
		var transforms = go.GetComponentsInChildren(typeof(Transform));
		foreach (Transform x in transforms) {
			if (x.gameObject.name == name)
				return x.gameObject;
		}
		return null;
	}
	
	public static Transform FindTransformInChildren (GameObject go, string name) {
		var transforms = go.GetComponentsInChildren(typeof(Transform));
		foreach (Transform x in transforms) {
			if (x.gameObject.name == name)
				return x.gameObject.transform;
		}
		return null;
	}
	
	public static GameObject[] FindGameObjectsWithLayer (int layer) {
		var objects = GameObject.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		var result = new UnityScript.Lang.Array();
		foreach (GameObject o in objects) {
			if (o.layer == layer) {
				result.Add(o);
			}
		}
		// No match gives null rather than an empty array.
		if (result.length == 0) {
			return null;
		} else {
			return result.ToBuiltin(typeof(GameObject)) as GameObject[];
		}
	}

	public static Transform FindTopParent (Transform t) {
		var result = t;
		// A root's parent is null, so a root input returns itself.
		while (result.parent != null) {
			result = result.parent;
		}
		return result;
	}

	public static int IndexOf (GameObject go, GameObject[] array) {
		for (int i=0; i<array.Length; i++) {
			if (go == array[i])
				return i;
		}
		return -1;
	}
	public static int IndexOf (int n, int[] array) {
		for (int i=0; i<array.Length; i++) {
			if (n == array[i])
				return i;
		}
		return -1;
	}
}
