/*
 * Turns a seed's landing into root coverage on a grid of square nodes over the level. Awake sizes
 * the grid from the Grid component on the same object and marks, once, which nodes overlap a
 * collider on the unwalkable layers. On each wall hit, the node under the object tagged Seed
 * starts a breadth-first spread, and then GameManager is asked to add the coverage score. Rooted
 * nodes stay rooted, so TilesSpread counts each node at most once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spreads roots over the level's grid from where a seed lands: node by node to the four
/// neighbours, each step costing one node's path cost of the seed's energy, around unwalkable nodes.
/// </summary>
public class GridPathFinder : MonoBehaviour
{
    public static GridPathFinder instance;

    [Header("Listening To")]
    [SerializeField] VoidEventChannelSO _wallHitEvent;

    [Header("Runtime Values")]
    public int CurrentSeedEnergy = 250;
    public int TilesSpread;

    const int _nodePathCost = 10;
    Node[,] _nodes;
    bool[,] _rooted;
    Vector3 _worldBottomLeft;
    float _nodeDiameter;

    private void Awake()
    {
        instance = this;
        Grid grid = GetComponent<Grid>();
        _nodeDiameter = grid.nodeRadius * 2;
        // For example, a 40 x 20 world size with radius 0.5 gives 1-unit nodes in a 40 x 20 array,
        // with centres half a node in from the corner.
        int sizeX = Mathf.RoundToInt(grid.gridWorldSize.x / _nodeDiameter);
        int sizeY = Mathf.RoundToInt(grid.gridWorldSize.y / _nodeDiameter);
        _worldBottomLeft = transform.position - new Vector3(grid.gridWorldSize.x / 2, grid.gridWorldSize.y / 2, 0);

        _nodes = new Node[sizeX, sizeY];
        _rooted = new bool[sizeX, sizeY];
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                Vector3 worldPoint = _worldBottomLeft + new Vector3(x * _nodeDiameter + grid.nodeRadius, y * _nodeDiameter + grid.nodeRadius, 0);
                bool walkable = Physics2D.OverlapCircle(worldPoint, grid.nodeRadius, grid.unwalkableMask.value) == null;
                _nodes[x, y] = new Node(walkable, worldPoint);
            }
        }
    }
    private void OnEnable()
    {
        _wallHitEvent.OnEventRaised += OnWallHit;
    }
    private void OnDisable()
    {
        _wallHitEvent.OnEventRaised -= OnWallHit;
    }
    private void OnWallHit()
    {
        Vector3 landing = GameObject.FindWithTag("Seed").transform.position;
        // Clamping makes a landing outside the grid root from the nearest edge node. With the
        // corner at (-20, -10), a landing at (3.2, -4.7) gives node (23, 5).
        int x = Mathf.Clamp(Mathf.FloorToInt((landing.x - _worldBottomLeft.x) / _nodeDiameter), 0, _nodes.GetLength(0) - 1);
        int y = Mathf.Clamp(Mathf.FloorToInt((landing.y - _worldBottomLeft.y) / _nodeDiameter), 0, _nodes.GetLength(1) - 1);
        SpreadRoots(x, y, CurrentSeedEnergy / _nodePathCost);
        // Runs even when the start node is blocked and nothing spread.
        GameManager.instance.AddRootCoverageScore();
    }
    /// <summary>
    /// Reaches every walkable node within the given steps of the start; the first root on a node
    /// adds one to TilesSpread.
    /// </summary>
    void SpreadRoots(int startX, int startY, int steps)
    {
        if (!_nodes[startX, startY].walkable)
        {
            return;
        }
        // reached is new for each spread, so earlier landings do not stop this walk; _rooted
        // persists and only decides what is counted.
        bool[,] reached = new bool[_nodes.GetLength(0), _nodes.GetLength(1)];
        Queue<(int x, int y, int stepsLeft)> frontier = new Queue<(int x, int y, int stepsLeft)>();
        reached[startX, startY] = true;
        frontier.Enqueue((startX, startY, steps));
        while (frontier.Count > 0)
        {
            var (x, y, stepsLeft) = frontier.Dequeue();
            if (!_rooted[x, y])
            {
                _rooted[x, y] = true;
                TilesSpread++;
            }
            // A node with no steps left is rooted but not expanded. With 2 steps on open ground, 1
            // + 4 + 8 = 13 nodes are reached.
            if (stepsLeft == 0)
            {
                continue;
            }
            foreach (var (nextX, nextY) in new[] { (x + 1, y), (x - 1, y), (x, y + 1), (x, y - 1) })
            {
                if (nextX < 0 || nextY < 0 || nextX >= _nodes.GetLength(0) || nextY >= _nodes.GetLength(1)
                    || reached[nextX, nextY] || !_nodes[nextX, nextY].walkable)
                {
                    continue;
                }
                reached[nextX, nextY] = true;
                frontier.Enqueue((nextX, nextY, stepsLeft - 1));
            }
        }
    }
}
