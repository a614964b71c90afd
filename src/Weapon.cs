/*
 * Fires through its BulletInstancer while IsFiring is set, at most attack-speed shots per second,
 * raising OnFire after each shot.
 */
using UnityEngine;
using UnityEngine.Events;

public class Weapon : MonoBehaviour
{
    public UnityEvent OnFire;

    [SerializeField] private float _attackSpeed;
    [SerializeField] private bool _rotateToTarget;
    [SerializeField] private BulletInstancer _bulletInstancer;

    private float _lastAttackTime;

    public bool IsFiring { get; set; } = false;
    public bool RotateToTarget => _rotateToTarget;

    protected virtual void Fire()
    {
        _lastAttackTime = Time.time;
        _bulletInstancer.Spawn();
        OnFire?.Invoke();
    }

    private void Update()
    {
        // Attack speed 4 means one shot per 0.25 s, counted from time 0 before the first shot.
        if (_lastAttackTime + 1f / _attackSpeed > Time.time)
            return;

        if (IsFiring == false)
            return;

        Fire();
    }
}
