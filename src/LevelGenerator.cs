/*
 * Builds a level from prefab sections placed end to end along local x, in random order and without
 * repeats. After placement the A* graph is scanned, then pathfinding is paused until
 * EnemyGridBuilder.OnFinish releases the lock.
 */
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class LevelGenerator : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> _prefabs;
    [SerializeField]
    private AstarPath _path;
    [SerializeField]
    private Transform _parent;
    [SerializeField]
    private float _startPosition;
    [SerializeField]
    private float _partLength;
    [SerializeField]
    private float _partsCount;

    [Inject]
    private DiContainer _container;

    private void Awake()
    {
        Generate();
        // The scan must follow Generate so the graph includes the newly placed sections.
        _path.Scan();

        var graphLock = _path.PausePathfinding();

        EnemyGridBuilder.OnFinish += () => graphLock.Release();
    }

    private void Generate()
    {
        // Works on a copy so picked prefabs can be removed without changing the serialized list.
        var list = new List<GameObject>(_prefabs);
        float startPosition = _startPosition;

        for (int i = 0; i < _partsCount; i++)
        {
            // With fewer prefabs than _partsCount, generation stops once every prefab has been
            // used once.
            if (list.Count == 0)
                break;

            var randomIndex = UnityEngine.Random.Range(0, list.Count);

            PlacePart(list[randomIndex], startPosition);
            list.RemoveAt(randomIndex);
            // With start 0 and length 20, three parts land at x = 0, 20 and 40.
            startPosition += _partLength;

        }
    }

    private void PlacePart(GameObject prefab, float position)
    {
        GameObject level = _container.InstantiatePrefab(prefab, _parent);
        level.transform.localPosition = new Vector3(position, 0, 0);
    }
}
