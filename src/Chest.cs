using System.Collections;
using UnityEngine;
using Zenject;
using NaughtyAttributes;

/// <summary>
/// Opens once and drops one random loot item. Open fires the animator trigger and starts a
/// coroutine that instantiates a random prefab through the injected container, so its dependencies
/// are injected. The item is hidden for _spawnLootDelay seconds so it shows up only after the
/// opening animation.
/// </summary>
public class Chest : MonoBehaviour
{
    [SerializeField]
    private Pickupable[] _lootPrefabs;
    [SerializeField]
    private Animator _animator;
    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Trigger)]
    private string _openParam;
    [SerializeField]
    private float _spawnLootDelay = 0.5f;

    [Inject]
    private DiContainer _container;

    private bool _isOpened = false;

    public void Open()
    {
        if (_isOpened)
            return;

        // The flag set after this blocks repeat calls, so only one item is ever spawned.
        _animator.SetTrigger(_openParam);
        StartCoroutine(SpawnRandomLoot());

        _isOpened = true;
    }

    private IEnumerator SpawnRandomLoot()
    {
        // Integer Random.Range excludes the upper bound; with three prefabs the index is 0, 1 or
        // 2.
        var randomLoot = _lootPrefabs[Random.Range(0, _lootPrefabs.Length)];
        // Parented to the chest, so the loot spawns at the chest's position.
        var loot = _container.InstantiatePrefab(randomLoot, transform);

        loot.SetActive(false);
        yield return new WaitForSeconds(_spawnLootDelay);
        loot.SetActive(true);
    }
}
