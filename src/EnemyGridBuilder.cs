/*
 * Rewrites the A* grid graph once at start so only cells a short drop above ground stay walkable.
 * Queued as a work item, it measures for each walkable node how far the walkable column below it
 * runs, stores whether that is within _maxJumpDistance in TmpWalkable, copies those flags into
 * Walkable in a second pass, recalculates connections, and raises OnFinish.
 */
using System;
using UnityEngine;
using Pathfinding;
using NaughtyAttributes;

public class EnemyGridBuilder : MonoBehaviour
{
    public static event Action OnFinish;

    [SerializeField] private float _maxJumpDistance;
    // Start is called before the first frame update

    void Start()
    {
        AstarPath.active.AddWorkItem(new AstarWorkItem((IWorkItemContext ctx) =>
        {
            GridGraph gg = AstarPath.active.data.gridGraph;
            for (int i = 0; i < gg.depth; i++)
            {
                for (int j = 0; j < gg.width; j++)
                {
                    GridNodeBase node = gg.GetNode(j, i);
                    if (node.Walkable)
                    {
                        float distance = 0f;

                        // Scans downward from the node itself, one node per step, as many rows as
                        // fit in _maxJumpDistance; e.g. 3 units with node size 1 checks four rows
                        // including the node.
                        for(int row = i; row >= i - (int)(_maxJumpDistance / gg.nodeSize); row--)
                        {
                            GridNodeBase n = gg.GetNode(j, row);

                            if (n == null)
                            {
                                // Running off the grid edge counts as no ground, so the node is
                                // dropped.
                                distance = float.MaxValue;
                                break;
                            }

                            if (!n.Walkable)
                            {
                                break;
                            }

                            distance += gg.nodeSize;
                        }

                        // If every scanned row is walkable, distance ends one node past the limit
                        // and the node is dropped; e.g. limit 3, node size 1 gives 4.
                        node.TmpWalkable = distance <= _maxJumpDistance;
                        Debug.Log($"(x:{j};y:{i}) Distance to ground = {distance}");
                    }
                }
            }

            // Flags are staged in TmpWalkable so the scan above reads the rows below with their
            // earlier Walkable values, not ones already rewritten.
            for (int i = 0; i < gg.depth; i++)
            {
                for (int j = 0; j < gg.width; j++)
                {
                    GridNodeBase node = gg.GetNode(j, i);
                    node.Walkable = node.TmpWalkable;
                }
            }

            // Connections are rebuilt after all flags change, so links follow the new walkable
            // set.
            gg.GetNodes((GraphNode node) =>
            {
                gg.CalculateConnections((GridNodeBase)node);
            });

            OnFinish?.Invoke();
        }, null));
    }
}
