/*
 * Fires _attacksCount shots, each aimed at the player and then turned by a random angle whose
 * spread narrows as distance grows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyRandomCombat : EnemyCombat
{
    [SerializeField] private int _attacksCount;

    protected override IEnumerator SpawnBullets()
    {
        for (int i = 0; i < _attacksCount; i++)
        {
            yield return new WaitForSeconds(_attackTime);
            Vector2 direction = (Vector2)_player.transform.position - (Vector2)_bulletInstancer.transform.position;
            direction.Normalize();
            _bulletInstancer.transform.right = RotateOnRandomAngle(direction, Vector2.Distance(_player.transform.position, transform.position));
            _bulletInstancer.Spawn();
        }
    }

    private Vector2 RotateOnRandomAngle(Vector2 direction, float distance)
    {
        // The spread is 90 over the distance: 10 units gives up to 9 degrees either way, 45 units
        // up to 2, and closer players get a wider cone.
        float maxAngle = 90 / distance;
        float angle = Random.Range(-maxAngle, maxAngle);
        return Quaternion.Euler(0, 0, angle) * direction;
    }
}
