using UnityEngine;

/// <summary>
/// Each helper keeps the named parts of the vector and takes the rest from the argument, or zero.
/// </summary>
public static class VectorExtensions
{
    public static Vector3Int Y(this Vector3Int v) => new Vector3Int(0, v.y, 0);

    public static Vector2 Y(this Vector2 v, float x) => new Vector2(x, v.y);

    public static Vector3 XY(this Vector3 v) => new Vector3(v.x, v.y, 0);

    public static Vector3 Z(this Vector3 v, Vector3 xy) => new Vector3(xy.x, xy.y, v.z);

    public static Vector3 YZ(this Vector3 v, float x) => new Vector3(x, v.y, v.z);
}
