/*
 * Pairs an artificial touch with a movement delta.
 */
using UnityEngine;
using System;

[Serializable]
public class UIArgumentTouch
{
    public UIArtificialTouch touch;
    public Vector2 delta;
}
