/*
 * Spawns enemy waves and reports when every spawned enemy has died. SpawnWave starts one coroutine
 * per spawn point; each shows a mark for _enemySpawnDelay, then instantiates a random prefab from
 * the wave through the DI container at that point. Each enemy is tracked until its Health raises
 * OnDie, and OnAllEnemiesDie fires when the tracked list empties. EnemyWaveData holds a wave's
 * spawn points and its prefab pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using UnityEngine.Events;

public class EnemySpawner : MonoBehaviour
{
    public UnityEvent OnAllEnemiesDie;

    [SerializeField] private GameObject _enemySpawnMark;
    [SerializeField] private float _enemySpawnDelay;

    [Inject] private DiContainer _container;

    private List<EnemyMovement> _enemies = new List<EnemyMovement>();

    public void SpawnWave(EnemyWaveData waveData)
    {
        foreach(var point in waveData.GetSpawnPoints())
        {
            StartCoroutine(SpawnEnemy(point, waveData.GetRandomEnemy()));
        }
    }

    private IEnumerator SpawnEnemy(Transform point, EnemyMovement enemy)
    {
        Destroy(Instantiate(_enemySpawnMark, point), _enemySpawnDelay);
        yield return new WaitForSeconds(_enemySpawnDelay);
        // Instantiating through the container fills [Inject] fields, such as the player reference,
        // on the new enemy.
        enemy = _container.InstantiatePrefab(enemy, point).GetComponent<EnemyMovement>();
        enemy.transform.localPosition = Vector3.zero;
        _enemies.Add(enemy);
        // The lambda captures this spawned instance, so each enemy removes exactly itself from the
        // list.
        enemy.GetComponent<Health>().OnDie.AddListener(() => OnEnemyDie(enemy));
    }

    private void OnEnemyDie(EnemyMovement enemyMovement)
    {
        _enemies.Remove(enemyMovement);

        if (_enemies.Count == 0)
            OnAllEnemiesDie?.Invoke();
    }    
}

[Serializable]
public class EnemyWaveData
{ 
    [SerializeField] private Transform[] _spawnPoints;
    [SerializeField] private EnemyMovement[] _enemies;

    public IEnumerable<Transform> GetSpawnPoints() 
    {
        return _spawnPoints;
    }

    public EnemyMovement GetRandomEnemy()
    {
        // The int Range excludes its upper bound, so every prefab index can be picked and none
        // past the end.
        return _enemies[UnityEngine.Random.Range(0, _enemies.Length)];
    }
}
