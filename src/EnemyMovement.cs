/*
 * Moves an enemy along an A* path toward the player by setting physics velocity. Every
 * _pathUpdateSeconds it asks the Seeker for a new path unless the player is within
 * _stoppingDistance; FixedUpdate steers toward the current waypoint while the enemy is not
 * attacking and the player is out of stopping range or out of sight, and otherwise holds it still.
 * It also flips the model by move direction, plays hit and death animations from the Health that
 * EnemyCombat exposes, and shuts both scripts down on death.
 */
using UnityEngine;
using Zenject;
using Pathfinding;
using NaughtyAttributes;

public class EnemyMovement : MonoBehaviour
{
    [SerializeField] private Seeker _seeker;
    [Header("Pathfinding")]    
    [SerializeField] private float _pathUpdateSeconds = 0.5f;
    [SerializeField] private float _stoppingDistance = 3;

    [Header("Physics")]
    [SerializeField] private float _nextWaypointDistance = 3;
    [SerializeField] private float _speed = 5f;

    [Header("Custom Behavior")]
    [SerializeField] private float _deathDestroyDelay = 0.5f;
    [SerializeField] private bool _followEnabled = true;
    [SerializeField] private bool _directionLookEnabled = true;

    [SerializeField] private Animator _animator;
    [SerializeField] private Rigidbody2D _rigidbody2D;

    [SerializeField] private EnemyCombat _enemyCombat;

    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Trigger)] private string _dieParameter;
    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Trigger)] private string _takeDamageParameter;
    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Bool)] private string _moveParameter;

    [Inject] private Player _player;

    private int _currentWaypoint = 0;   
    private Path _path;

    private void Start()
    {
        // Replaces the inspector reference with the Rigidbody2D on this object.
        _rigidbody2D = GetComponent<Rigidbody2D>();

        // The method is found by name, so renaming UpdatePath stops path refresh without a compile
        // error.
        InvokeRepeating("UpdatePath", 0f, _pathUpdateSeconds);

        _enemyCombat.Health.OnDie.AddListener(OnDie);
        // Fires on heals as well as damage, since Health raises this event in both.
        _enemyCombat.Health.OnHealthChanged.AddListener((float health) =>
        {
            _animator.SetTrigger(_takeDamageParameter);
        });
    }

    private void FixedUpdate()
    {
        // Inside stopping distance the enemy still follows when the player is out of sight, but
        // UpdatePath requests no new paths in that range, so it keeps walking the last one.
        if(_followEnabled && !_enemyCombat.IsAttacking && (DistanceToPlayer() > _stoppingDistance || !_enemyCombat.IsPlayerInVision()))        
            PathFollow();          
        else        
            _rigidbody2D.velocity = new Vector2(0, 0);
        
        // Any nonzero velocity counts as moving, so the zero set above is what turns the move
        // animation off.
        _animator.SetBool(_moveParameter, _rigidbody2D.velocity.sqrMagnitude != 0);
    }
    void UpdatePath()
    {
        if (DistanceToPlayer() <= _stoppingDistance)
            return;

        // IsDone keeps a new request from starting while the previous one is still being computed.
        if (_followEnabled && _seeker.IsDone())
            _seeker.StartPath(_rigidbody2D.position, _player.transform.position, OnPathComplete);
    }

    void PathFollow()
    {
        if (_path == null)
            return;

        // Past the last waypoint velocity is not changed here until a new path arrives.
        if (_currentWaypoint >= _path.vectorPath.Count)
            return;

        Vector2 direction = ((Vector2)_path.vectorPath[_currentWaypoint] - _rigidbody2D.position).normalized;
        _rigidbody2D.velocity = direction * _speed;

        float distance = Vector2.Distance(_rigidbody2D.position, _path.vectorPath[_currentWaypoint]);
        // The waypoint advances once the body is within _nextWaypointDistance, so with 3 it
        // switches 3 units before reaching the point.
        if (distance < _nextWaypointDistance)
        {
            _currentWaypoint++;
        }

        RotateModel();
    }
    void OnPathComplete(Path p)
    {
        if (!p.error)
        {
            _path = p;
            // A new path restarts from its first waypoint; a failed result leaves the old path in
            // use.
            _currentWaypoint = 0;
        }
    }

    private void RotateModel()
    {
        if (_directionLookEnabled)
        {
            // The 0.05 dead zone keeps the facing from flipping on tiny sideways speeds; a
            // negative x scale is used while moving right.
            if (_rigidbody2D.velocity.x > 0.05f)
            {
                transform.localScale = new Vector3(-1f * Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
            }
            else if (_rigidbody2D.velocity.x < -0.05f)
            {
                transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
            }
        }
    }

    private void OnDie()
    {
        _animator.SetTrigger(_dieParameter);
        // Both scripts are disabled and a running attack is stopped, so a dying enemy neither
        // attacks nor moves during the destroy delay.
        _enemyCombat.enabled = false;
        // Disabling a MonoBehaviour does not stop its coroutines, so the attack has to be stopped
        // by this call.
        _enemyCombat.StopAllCoroutines();
        enabled = false;
        _rigidbody2D.velocity = Vector2.zero;
        Destroy(gameObject, _deathDestroyDelay);
    }

    private float DistanceToPlayer()
    {
        return Vector2.Distance(transform.position, _player.transform.position);
    }
}
