/*
 * Draws and applies the boss's laser. EnableLine shows a thin warning line from this object to the
 * first non-player surface; UpdateLaser, called each frame of a sweep, places a three-piece beam
 * with the middle stretched and the end at the hit point, and damages the player when a
 * player-layer raycast along the beam hits, at most once per _damageDelay. Disable hides the
 * pieces, and the next UpdateLaser shows them again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using NaughtyAttributes;

public class Laser : MonoBehaviour
{
    [SerializeField] private Damageable _owner;
    [SerializeField] private Damage _damage;
    [SerializeField, Layer] private int _playerLayer;

    [SerializeField] private LineRenderer _lineRenderer;
    [SerializeField] private Transform _start;
    [SerializeField] private Transform _middle;
    [SerializeField] private Transform _end;

    [SerializeField] private float _damageDelay = 0.5f;
    [SerializeField] private float _maxDistance = 1000f;

    private Coroutine _damageCoroutine;

    [Inject] private Player _player;

    public void UpdateLaser(Vector2 start, Vector2 direction)
    {     
        if (!_start.gameObject.activeInHierarchy)
            Enable();

        direction.Normalize(); 

        _start.right = direction;
        _middle.right = direction;
        _end.right = direction;

        _start.position = start;

        bool queriesState = Physics2D.queriesStartInColliders;
        Physics2D.queriesStartInColliders = false;

        // The mask leaves out the player layer, so the beam passes through the player and ends on
        // the surface behind.
        RaycastHit2D hit = Physics2D.Raycast(start, direction, _maxDistance, ~(1 << _playerLayer));

        Physics2D.queriesStartInColliders = queriesState;

        // E.g. a hit 10 units away leaves 6.8, so the middle piece gets x scale 4.25 and is placed
        // 1.6 units along the beam.
        float distance = Vector2.Distance(hit.point, start) - 3.2f;

        // With no hit, hit.point is the zero vector, so the distance is measured to the world
        // origin.
        if (distance > 0)
        {
            _middle.localScale = new Vector3(distance / 1.6f, _middle.localScale.y, _middle.localScale.z);
            _middle.position = start + direction * 1.6f;
        }
        else
        {
            _middle.localScale = new Vector3(0, _middle.localScale.y, _middle.localScale.z);
        }

        _end.position = hit.point;

        // The running coroutine is the cooldown: while it waits, further hits deal no damage.
        if (_damageCoroutine == null && Physics2D.Raycast(start, direction, _maxDistance, 1 << _playerLayer))
            _damageCoroutine = StartCoroutine(DamagePlayer());
    }

    public void Disable()
    { 
        _start.gameObject.SetActive(false);
        _middle.gameObject.SetActive(false);
        _end.gameObject.SetActive(false);
    }

    public void EnableLine(Vector2 direction)
    {
        _lineRenderer.enabled = true;
        _lineRenderer.SetPosition(0, transform.position);

        bool queriesState = Physics2D.queriesStartInColliders;
        Physics2D.queriesStartInColliders = false;

        RaycastHit2D hitPoint = Physics2D.Raycast(transform.position, direction, _maxDistance, ~(1 << _playerLayer));

        Physics2D.queriesStartInColliders = queriesState;

        // The hit point keeps this object's z, so the line stays at the laser's depth.
        _lineRenderer.SetPosition(1, new Vector3(hitPoint.point.x, hitPoint.point.y, transform.position.z));
    }

    public void DisableLine()
    {
        _lineRenderer.enabled = false;
    }

    private void Enable()
    {
        _start.gameObject.SetActive(true);
        _middle.gameObject.SetActive(true);
        _end.gameObject.SetActive(true);
    }

    private IEnumerator DamagePlayer()
    {
        // Damage lands on the first step, then the wait holds off the next hit.
        _player.Health.Damage(_damage, _owner);
        yield return new WaitForSeconds(_damageDelay);
        _damageCoroutine = null;
    }
}
