/*
 * Holds grid settings: an unwalkable layer mask, a world size and a node radius.
 */
using UnityEngine;

public class Grid : MonoBehaviour
{
    public LayerMask unwalkableMask;
    public Vector2 gridWorldSize;
    public float nodeRadius;
    Node[,] grid;

    void OnDrawGizmos()
    {
    }
}
