/*
 * Serializable record of touch data: positions, deltas, phase, finger id, tap count, world point.
 */
using UnityEngine;
using System;

[Serializable]
public class UIArtificialTouch
{
    public Vector2 deltaPosition;
    public float deltaTime;
    public int fingerId;
    public TouchPhase phase;
    public Vector2 position;
    public Vector2 rawPosition;
    public int tapCount;
    public Vector3 worldPosition;
}
