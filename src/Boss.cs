/*
 * Drives a boss that runs one attack coroutine at a time, picked at random whenever none is
 * running: a sweeping laser, a spiral of bullet bursts, or an aimed shot. _actionCoroutine is the
 * shared lock: Update starts an attack only while it is null, and each attack sets it back to null
 * after its reload wait, so the reload is also the gap between attacks. OnEnable fills the lock
 * with a spawn wait, so no attack starts before _spawnDelay passes. The player's death stops new
 * picks; the boss's own death also stops the running attack and destroys the object after
 * _destroyDelay.
 */
using NaughtyAttributes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class Boss : MonoBehaviour
{
    [Header("Laser")]
    [SerializeField] private Laser _laser;
    [SerializeField] private float _laserDelay;
    [SerializeField] private float _laserReload;
    [SerializeField] private float _laserTime;
    [SerializeField] private float _laserSpeedInAngles;

    [Header("Directional")]
    [SerializeField] private BulletInstancer _directionalAttack;
    [SerializeField] private float _directionalDelay;
    [SerializeField] private float _directionalReload;

    [Header("Cicle")]
    [SerializeField] private BulletInstancer _circleAttack;
    [SerializeField] private int _circleCount;
    [SerializeField] private float _circleDelay;
    [SerializeField] private float _circleReload;

    [Header("Boss")]
    [SerializeField] private Health _health;
    [SerializeField] private float _spawnDelay;
    [SerializeField] private float _destroyDelay;

    [SerializeField] private Animator _animator;
    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Trigger)] private string _laserStart;
    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Trigger)] private string _laserEnd;
    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Trigger)] private string _die;
    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Trigger)] private string _attackCircle;
    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Trigger)] private string _attackLeft;
    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Trigger)] private string _attackRight;

    [Inject] private Player _player;

    private Coroutine _actionCoroutine;
    private bool _isDead;
    private bool _isPlayerDead;
    /// <summary>
    /// Attack coroutine factories indexed by the random pick in Update; Awake fills them, so the
    /// order there fixes which index means which attack.
    /// </summary>
    private List<Func<IEnumerator>> _bossAttacks = new List<Func<IEnumerator>>();
    /// <summary>
    /// -1 means no attack has run yet, which lets the first pick use the whole range.
    /// </summary>
    private int _lastAttack = -1;

    private void Awake()
    {
        // Player death only blocks new picks in Update; an attack already running finishes on its
        // own.
        _player.Health.OnDie.AddListener(() => _isPlayerDead = true);
        _health.OnDie.AddListener(OnDie);

        _bossAttacks.Add(LaserAttack);
        _bossAttacks.Add(CircleAttack);
        _bossAttacks.Add(DirectionalAttack);
    }

    private void Update()
    {
        // The lock also holds the spawn wait from OnEnable, so nothing is picked before it ends.
        if (_actionCoroutine != null || _isDead || _isPlayerDead)
            return;

        int attacksCount = _bossAttacks.Count;
        int random = -1;
        // After the first attack the previous index is excluded, so with three attacks the same
        // one never runs twice in a row.
        if (_lastAttack != -1)
            random = RandomExcept(0, attacksCount, _lastAttack);
        else
            random = UnityEngine.Random.Range(0, attacksCount);

        // Invoke builds a fresh enumerator each time, so every run starts from the top of the
        // attack.
        _actionCoroutine = StartCoroutine(_bossAttacks[random].Invoke());

        _lastAttack = random;
    }

    private void OnDie()
    {
        _isDead = true;

        // Between two attacks no action runs, and StopCoroutine refuses null.
        if (_actionCoroutine != null)
            StopCoroutine(_actionCoroutine);
        _actionCoroutine = null;
        // A sweep stopped here never reaches its own Disable.
        _laser.Disable();

        _animator.SetTrigger(_die);
        Destroy(gameObject, _destroyDelay);
    }

    private IEnumerator LaserAttack()
    {
        // Taken once and then rotated in place; it is both the aim of the warning line and the
        // running direction of the sweep.
        Vector2 startDirection = DirectionToPlayer();

        // The thin line is a warning shown for _laserDelay before the damaging beam appears.
        _laser.EnableLine(startDirection);
        _animator.SetTrigger(_laserStart);

        yield return new WaitForSeconds(_laserDelay);

        _laser.DisableLine();

        float startTime = Time.time;
        // This first call also reactivates the beam pieces, since they are inactive after an
        // earlier Disable.
        _laser.UpdateLaser(_laser.transform.position, startDirection);

        bool clockwise = false;

        Vector2 playerDirection = DirectionToPlayer();

        // The player may have moved during the warning; the sweep turns by positive angles when
        // the new direction lies further along +x, otherwise by negative ones, including when the
        // direction is unchanged.
        if(playerDirection != startDirection)
        {
            clockwise = (playerDirection - startDirection).x > 0;
        }

        while (Time.time < startTime + _laserTime)
        {
            // Degrees per second times frame time keeps the turn rate independent of frame rate;
            // e.g. 90 per second over a 0.02 s frame turns 1.8 degrees.
            startDirection = Quaternion.Euler(0, 0, _laserSpeedInAngles * Time.deltaTime * (clockwise ? 1 : -1)) * startDirection;

            _laser.UpdateLaser(_laser.transform.position, startDirection);
            yield return null;
        }

        _laser.Disable();

        _animator.SetTrigger(_laserEnd);

        yield return new WaitForSeconds(_laserReload);

        _actionCoroutine = null;
    }

    private IEnumerator CircleAttack()
    {
        _animator.SetTrigger(_attackCircle);

        yield return new WaitForSeconds(_circleDelay);

        for(int i = 0; i < _circleCount; i++)
        {
            _circleAttack.Spawn();
            // Each burst turns the spawner 30 degrees, so 12 bursts cover a full turn; the
            // rotation is not reset, so the next circle attack starts where this one stopped.
            _circleAttack.transform.right = Quaternion.Euler(0, 0, 30) * (Vector2)_circleAttack.transform.right;

            // The same _circleDelay sets both the windup before the first burst and the gap
            // between bursts.
            yield return new WaitForSeconds(_circleDelay);
        }

        yield return new WaitForSeconds(_circleReload);

        _actionCoroutine = null;
    }

    private IEnumerator DirectionalAttack()
    {
        // The animation side is chosen from the player's direction before the windup, while the
        // shot below aims at the direction after it.
        if(DirectionToPlayer().x > 0)
            _animator.SetTrigger(_attackRight);
        else
            _animator.SetTrigger(_attackLeft);

        yield return new WaitForSeconds(_directionalDelay);

        Vector3 direction = DirectionToPlayer();

        // Spawn is called after the spawner's right axis faces the player as of the end of the
        // windup.
        _directionalAttack.transform.right = direction;
        _directionalAttack.Spawn();

        yield return new WaitForSeconds(_directionalReload);

        _actionCoroutine = null;
    }

    private IEnumerator SpawnDelay()
    {
        yield return new WaitForSeconds(_spawnDelay);
        // Releasing the lock is what lets Update start the first attack.
        _actionCoroutine = null;
    }

    private void OnEnable()
    {
        // OnEnable runs before the first Update, so Update finds the lock already held.
        _actionCoroutine = StartCoroutine(SpawnDelay());
    }

    private Vector2 DirectionToPlayer()
    {
        // Unit-length direction from boss to player, used to aim all three attacks.
        return (_player.transform.position - transform.position).normalized;
    }

    /// <summary>
    /// Picks from [min, max - 1) skipping except by moving hits at or past it up one, e.g. max 3,
    /// except 1: 0 stays 0, 1 becomes 2.
    /// </summary>
    private int RandomExcept(int min, int max, int except)
    {
        // Range with int bounds excludes its upper bound, so this draws from one value fewer than
        // [min, max), leaving room for the shift below.
        int random = UnityEngine.Random.Range(min, max - 1);

        if(random >= except)
            random = (random + 1) % max;

        return random;
    }
}
