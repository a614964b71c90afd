/*
 * Maps player gameplay events to animator parameters. The roll, damage and death events set their
 * matching triggers, and each frame the speed float receives the rigidbody's velocity magnitude,
 * so a blend tree can switch between idle and run.
 */
using UnityEngine;
using NaughtyAttributes;

public class PlayerAnimator : MonoBehaviour
{
    [SerializeField, Required]
    private PlayerMovement _playerMovement;
    [SerializeField, Required]
    private Health _playerHealth;
    [SerializeField, Required]
    private Rigidbody2D _rigidbody;
    [SerializeField, Required]
    private Animator _animator;
    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Trigger)]
    private string _takeDamage;
    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Trigger)]
    private string _roll;
    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Trigger)]
    private string _death;
    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Float)]
    private string _speed;

    private void Awake()
    {
        // Listeners are added in Awake so they are in place before any Start-time event can fire.
        _playerMovement.OnRollStart.AddListener(() => _animator.SetTrigger(_roll));
        _playerHealth.OnTakeDamage.AddListener(() => _animator.SetTrigger(_takeDamage));
        _playerHealth.OnDie.AddListener(() => _animator.SetTrigger(_death));
    }

    private void Update()
    {
        var speed = Mathf.Abs(_rigidbody.velocity.magnitude);
        // A standstill gives 0; walking at _speed gives about _speed.
        _animator.SetFloat(_speed, speed);
    }
}
