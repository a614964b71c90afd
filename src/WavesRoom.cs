/*
 * Room cleared by fighting through its waves in order. Entering spawns wave 0 and listens for the
 * spawner's OnAllEnemiesDie, and each time the spawner reports all enemies dead the next wave
 * spawns. After the last wave the room clears and reveals and opens the loot chest.
 */
using UnityEngine;
using Zenject;

public class WavesRoom : BaseRoom
{
    [SerializeField]
    private EnemySpawner _spawner;
    [SerializeField]
    private EnemyWaveData[] _waves;
    [SerializeField]
    private Chest _lootChest;

    private int _currentWave;

    protected override void OnPlayerEnter()
    {
        _spawner.SpawnWave(_waves[_currentWave]);
        _spawner.OnAllEnemiesDie.AddListener(OnWaveCleared);
    }

    protected override void OnClearRoom()
    {
        _lootChest.gameObject.SetActive(true);
        _lootChest.Open();
    }

    private void OnWaveCleared()
    {
        // With three waves the room clears after the wave at index 2 is defeated.
        if (_currentWave >= _waves.Length - 1)
        {
            ClearRoom();
            return;
        }   

        _currentWave++;

        _spawner.SpawnWave(_waves[_currentWave]);
    }
}
