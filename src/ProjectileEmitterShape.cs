/*
 * Fires a pattern of bullets laid out as template Bullets, which are hidden at Awake and cloned on
 * each Spawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProjectileEmitterShape : MonoBehaviour
{
    [SerializeField] private List<Bullet> _shapeTemplates = new List<Bullet>();

    private void Awake()
    {
        foreach (var shape in _shapeTemplates)
        {
            shape.gameObject.SetActive(false);
        }
    }

    public void Spawn(Vector2 position, float rotation, Vector2 shootDirection, Health owner, float speed)
    {

        for (int i = 0; i < _shapeTemplates.Count; i++)
        {
            // Each bullet flies along its template's right axis unless the caller gives a non-zero
            // shared direction.
            Vector2 direction = _shapeTemplates[i].transform.right;

            if (shootDirection != Vector2.zero)
            {
                direction = shootDirection;
            }

            Bullet bullet = Instantiate(_shapeTemplates[i], null);
            // The copy of an inactive template is inactive too.
            bullet.gameObject.SetActive(true);

            // The template's local offset is rotated by the emitter angle: offset (1, 0) at 90
            // degrees lands at position plus (0, 1).
            bullet.transform.position = position + (Vector2)(Quaternion.Euler(0, 0, rotation) * (Vector2)_shapeTemplates[i].transform.localPosition);

            bullet.Init(owner, direction, speed);
        }
    }
}
