using UnityEngine;

/// <summary>
/// A cell of the station grid: x and y on a layer, z the layer. A value with value equality, so
/// lists of cords can be searched with freshly built ones.
/// </summary>
[System.Serializable]
public struct cord : System.IEquatable<cord>
{
    public int x;
    public int y;
    public int z;

    public cord(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public cord(Vector3Int v)
    {
        x = v.x;
        y = v.y;
        z = v.z;
    }

    /// <summary>
    /// c moved by the offset on its own layer.
    /// </summary>
    public cord(cord c, int dx, int dy)
    {
        x = c.x + dx;
        y = c.y + dy;
        z = c.z;
    }

    /// <summary>
    /// c moved by the offset; (c, 0, 0, 0) is a copy.
    /// </summary>
    public cord(cord c, int dx, int dy, int dz)
    {
        x = c.x + dx;
        y = c.y + dy;
        z = c.z + dz;
    }

    public static bool same(cord a, cord b)
    {
        return a.x == b.x && a.y == b.y && a.z == b.z;
    }

    /// <summary>
    /// Number of steps along the three axes from a to b.
    /// </summary>
    public static int distance(cord a, cord b)
    {
        return System.Math.Abs(a.x - b.x) + System.Math.Abs(a.y - b.y) + System.Math.Abs(a.z - b.z);
    }

    /// <summary>
    /// True when b is a or one of its 8 neighbours on the same layer.
    /// </summary>
    public static bool sameOrAdjacentOrDiagonal(cord a, cord b)
    {
        return a.z == b.z && System.Math.Abs(a.x - b.x) <= 1 && System.Math.Abs(a.y - b.y) <= 1;
    }

    public bool Equals(cord other)
    {
        return same(this, other);
    }

    public override bool Equals(object obj)
    {
        return obj is cord && same(this, (cord)obj);
    }

    public override int GetHashCode()
    {
        return (z * 64 + x) * 64 + y;
    }
}
