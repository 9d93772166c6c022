/*
 * Plain serializable containers that mirror a Unity touch's fields, plus a wrapper pairing such a
 * touch with an extra delta.
 */
using UnityEngine;

[System.Serializable]
public class ArgumentTouch {
	public ArtificialTouch touch;
	public Vector2 delta;
}

[System.Serializable]
public class ArtificialTouch {
	public Vector2 deltaPosition;
	public float deltaTime;
	public int fingerId;
	public TouchPhase phase;
	public Vector2 position;
	public Vector2 rawPosition;
	public int tapCount;
	public Vector3 worldPosition;
}
