/*
 * Serializable holder for reference transforms of holes and shapes.
 */
using UnityEngine;
using System;

[System.Serializable]
public class RefPositions
{
public Transform[] refHolesTransforms;

public Transform[] refShapeTransforms;
}
