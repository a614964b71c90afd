/*
 * Spawns bullets either as one prefab copy fired along this object's right axis or as a pattern
 * handed to a ProjectileEmitterShape with this object's position and z rotation.
 */
using NaughtyAttributes;
using UnityEngine;

public class BulletInstancer : MonoBehaviour
{
    [SerializeField, HideIf(nameof(_emitterShape))] private Bullet _prefab;
    [SerializeField] private Health _owner;
    [SerializeField] private float _speed;
    [SerializeField] private bool _emitterShape;
    [SerializeField, ShowIf(nameof(_emitterShape))] private ProjectileEmitterShape _projectileEmitterShape;
    [SerializeField, ShowIf(nameof(_emitterShape))] private bool _isDirectional;

    public void Spawn()
    {
        if (_emitterShape == false)
        {
            Instantiate((Vector2)transform.right, (Vector2)transform.position);
            return;
        }

        // A zero direction tells the shape to fire each bullet along its own template's axis.
        _projectileEmitterShape.Spawn(transform.position, transform.rotation.eulerAngles.z, _isDirectional ? (Vector2)transform.right : Vector2.zero, _owner, _speed);
    }

    protected void Instantiate(Vector2 direction, Vector2 position)
    {
        // A null parent leaves the copy at the scene root, so it does not follow the shooter.
        Bullet bullet = Instantiate(_prefab, null);
        bullet.transform.position = position;
        bullet.Init(_owner, direction, _speed);
    }
}
