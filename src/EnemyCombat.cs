/*
 * Gives an enemy a ranged attack and contact damage. Each frame with no attack running, Update
 * starts one when the player is within _attackDistance and a raycast reaches the player first; the
 * attack fires the animation trigger, runs SpawnBullets, waits _attackDelay, then clears
 * _attackCoroutine. IsAttacking exposes that same field to other scripts, and subclasses override
 * SpawnBullets to change the firing pattern.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using Zenject;

public class EnemyCombat : MonoBehaviour
{
    [SerializeField] private Animator _animator;
    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Trigger)] private string _attackTrigger;

    [Header("Combat")]
    [SerializeField] protected float _attackTime;
    [SerializeField] protected BulletInstancer _bulletInstancer;
    [SerializeField] protected Health _enemyHealth;
    [SerializeField] private Damage _touchDamage;
    [SerializeField] private float _attackDistance;
    [SerializeField] private float _attackDelay;

    [Inject] protected Player _player;

    private Coroutine _attackCoroutine;
    public bool IsAttacking => _attackCoroutine != null;
    public Health Health => _enemyHealth;

    public bool IsPlayerInVision()
    {
        // The setting is turned off for this one cast so the enemy's own collider is not reported,
        // then restored so other queries are unaffected.
        bool queriesState = Physics2D.queriesStartInColliders;
        Physics2D.queriesStartInColliders = false;

        RaycastHit2D hit = Physics2D.Raycast(transform.position, ((Vector2)_player.transform.position - (Vector2)transform.position).normalized);

        Physics2D.queriesStartInColliders = queriesState;

        // Only the first collider hit counts, so any wall or body in between hides the player.
        if (hit && hit.collider.TryGetComponent(out Player player))
            return true;
        
        return false;
    }

    protected virtual IEnumerator SpawnBullets()
    {
        yield return new WaitForSeconds(_attackTime);
        _bulletInstancer.Spawn();
    }

    // Update is called once per frame
    private void Update()
    {
        if (_attackCoroutine != null)
            return;

        if (DistanceToPlayer() <= _attackDistance && IsPlayerInVision())
            _attackCoroutine = StartCoroutine(Attack());
    }
    private IEnumerator Attack()
    {
        _animator.SetTrigger(_attackTrigger);
        // Yielding the enumerator runs the override to completion before the delay begins.
        yield return SpawnBullets();
        yield return new WaitForSeconds(_attackDelay);
        _attackCoroutine = null;
    }

    private float DistanceToPlayer()
    {
        return Vector2.Distance(transform.position, _player.transform.position);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.TryGetComponent(out Player player))
        {
            // The enemy's own Health is passed as source, so directional touch damage pushes along
            // that object's right axis.
            player.Health.Damage(_touchDamage, _enemyHealth);            
        }
    }
}
