/*
 * Replaces the single shot with _attacksCount shots, each after _attackTime and re-aimed from the
 * spawner at the player's current position, so the volley follows a moving target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyFocusCombat : EnemyCombat
{
    [SerializeField] private int _attacksCount;

    protected override IEnumerator SpawnBullets()
    {
        for(int i = 0; i < _attacksCount; i++)
        {
            yield return new WaitForSeconds(_attackTime);
            Vector2 direction = (Vector2)_player.transform.position - (Vector2)_bulletInstancer.transform.position;
            direction.Normalize();
            _bulletInstancer.transform.right = direction;
            _bulletInstancer.Spawn();
        }
    }
}
