/*
 * Moves the player from keyboard axes in FixedUpdate and rolls on Space at _rollSpeed for
 * _rollTime seconds. A roll spends one dodge charge from the inventory and makes the player immune
 * to damage for its duration. The model's x scale mirrors to face the mouse while walking, or the
 * roll direction while rolling. IsInputEnabled switches the body between dynamic and kinematic,
 * and Player and death handling use it to freeze the character.
 */
using System.Collections;
using Zenject;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Rigidbody2D))]
public class PlayerMovement : MonoBehaviour
{
    [SerializeField]
    private float _speed;
    [SerializeField]
    private float _rollSpeed;
    [SerializeField]
    private float _rollTime;
    [SerializeField]
    private Camera _camera;
    [SerializeField]
    private Transform _model;

    [Inject]
    private Player _player;

    [HideInInspector]
    public UnityEvent OnRollStart;

    private Coroutine _rollCoroutine;
    private Rigidbody2D _rigidbody;
    private Vector2 _lastMoveDirection;
    /// <summary>
    /// Starts false; Awake enables it once the rigidbody is cached, because the setter needs the
    /// body.
    /// </summary>
    private bool _isInputEnabled;

    public bool IsInputEnabled
    {
        get => _isInputEnabled;
        set
        {
            _isInputEnabled = value;

            if (value)
            {
                _rigidbody.isKinematic = false;
                // Velocity is zeroed both ways, so a toggle never carries leftover momentum.
                _rigidbody.velocity = Vector2.zero;
            }
            else
            {
                _rigidbody.isKinematic = true;
                _rigidbody.velocity = Vector2.zero;
            }
        }
    }

    public void Move(Vector2 direction)
    {
        if (direction.sqrMagnitude == 0)
        {
            // Freezing position with no input stops collisions or leftover velocity from sliding
            // the idle player.
            _rigidbody.constraints = RigidbodyConstraints2D.FreezeAll;
            return;
        }

        _rigidbody.constraints = RigidbodyConstraints2D.FreezeRotation;
        _rigidbody.velocity = direction * _speed;
    }

    public void Disable()
    {
        IsInputEnabled = false;
    }

    public void Enable()
    {
        IsInputEnabled = true;
    }

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        IsInputEnabled = true;
    }

    private void Update()
    {
        // Read in Update, since a key-down lasts one frame and FixedUpdate can miss it.
        if (Input.GetKeyDown(KeyCode.Space))
            StartRoll();
    }

    private void FixedUpdate()
    {
        if (!_isInputEnabled)
            return;

        // A roll overrides axis input until the Roll coroutine clears _rollCoroutine.
        if (_rollCoroutine != null)
        {
            RollMovement();
            return;
        }

        var direction = Input.GetAxis("Horizontal") * Vector2.right + Input.GetAxis("Vertical") * Vector2.up;

        // Caps diagonal speed: input (1, 1) has squared length 2 and becomes about (0.707, 0.707),
        // while analog input under length 1 keeps its size.
        if (direction.sqrMagnitude > 1)
            direction.Normalize();

        // Stored as a unit vector, so the roll speed stays the same however lightly the axes are
        // pressed.
        if (direction.sqrMagnitude != 0)
            _lastMoveDirection = direction.normalized;

        _model.localScale = new Vector3((GetMouseDirection().x > 0) ? 1 : -1, 1, 1);

        Move(direction);
    }

    private Vector3 GetMouseDirection()
    {
        Vector2 playerScreenCoord = _camera.WorldToScreenPoint(transform.position);

        return ((Vector2)Input.mousePosition - playerScreenCoord).normalized;
    }

    private void StartRoll()
    {
        if (_rollCoroutine != null || !_isInputEnabled)
            return;

        if (!_player.Inventory.UseDodge())
            return;

        if(_lastMoveDirection.sqrMagnitude == 0)
        {
            // Without any prior movement, the roll falls back to the model's right axis.
            _lastMoveDirection = _model.right;
        }

        _model.localScale = new Vector3((_lastMoveDirection.x > 0) ? 1 : -1, 1, 1);
        _rollCoroutine = StartCoroutine(Roll());
        OnRollStart?.Invoke();
    }

    private void RollMovement()
    {
        // A roll from standstill finds the body frozen by Move, so it is let go first.
        _rigidbody.constraints = RigidbodyConstraints2D.FreezeRotation;
        _rigidbody.velocity = _lastMoveDirection * _rollSpeed;
    }

    private IEnumerator Roll()
    {
        // An overrider returning 0 for any input is in place for the roll's duration, then
        // removed.
        _player.Health.DamageOverrider = (_) => 0;

        yield return new WaitForSeconds(_rollTime);

        _player.Health.DamageOverrider = null;
        // Clearing the handle last ends RollMovement and allows the next roll.
        _rollCoroutine = null;
    }
}
