/*
 * Moves a fired projectile in a straight line, damages any Damageable it hits except its owner,
 * and tears itself down on impact or when its lifetime ends. Init must run first; after teardown
 * the bullet stops moving, ignores collisions and is removed after a delay while its destroy
 * animation plays.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Bullet : MonoBehaviour
{
    [SerializeField] private Damage _damage;
    [SerializeField] private Rigidbody2D _rigidbody;
    [SerializeField] private Animator _animator;
    [SerializeField] private float _lifetime;
    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Trigger)] private string _detroyParam;
    [SerializeField] private float _detroyDelay = 0.5f;

    private bool _inited = false;
    private float _spawnTime;
    private float _speed;
    private Vector2 _direction;
    private Health _owner;

    public void Init(Health owner, Vector2 direction, float speed)
    {
        _owner = owner;
        _direction = direction;
        _speed = speed;
        _spawnTime = Time.time;

        transform.right = _direction;
        _inited = true;
    }

    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        if (_inited == false)
            return;

        if (collision.collider.TryGetComponent(out Damageable hitbox))
        {
            // Hitting the owner returns early, so the bullet keeps flying instead of being
            // destroyed.
            if (hitbox != _owner)
            {
                hitbox.Damage(_damage, _owner);
            }
            else
                return;
        }

        // Reached for any other hit, including colliders that have no Damageable.
        Destroy();
    }

    private void FixedUpdate()
    {
        if (_inited == false)
            return;

        _rigidbody.MovePosition(_rigidbody.position + _direction * _speed * Time.deltaTime);

        // With lifetime 2 and a spawn at 3 s, teardown happens on the first physics step at or
        // after 5 s.
        if (_spawnTime + _lifetime <= Time.time)
            Destroy();
    }

    protected virtual void Destroy()
    {
        Destroy(gameObject, _detroyDelay);

        List<Collider2D> colliders = new List<Collider2D>();
        _rigidbody.GetAttachedColliders(colliders);

        foreach (var collider in colliders)
        {
            // So the fading bullet cannot hit anything during the removal delay.
            collider.enabled = false;
        }

        _animator.SetTrigger(_detroyParam);

        _inited = false;
        _rigidbody.isKinematic = true;
    }
}
