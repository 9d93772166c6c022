using UnityEngine;

/// <summary>
/// Copies of engine values with one component set.
/// </summary>
public static class ValueExtensions
{
    public static Vector2 WithYSetTo(this Vector2 v, float y)
    {
        v.y = y;
        return v;
    }

    public static Vector3 WithZSetTo(this Vector3 v, float z)
    {
        v.z = z;
        return v;
    }

    public static Color WithAlphaSetTo(this Color c, float a)
    {
        c.a = a;
        return c;
    }
}
