/*
 * Tracks an object's hit points between zero and _maxHealth, applies damage with optional
 * knockback and heals, and raises events for other scripts. Zero is final: at zero both Damage and
 * Heal return early, so OnDie fires once.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class Health : Damageable
{
    public UnityEvent OnDie;
    public UnityEvent OnTakeDamage;

    [HideInInspector] public UnityEvent<float> OnHealthChanged;

    [SerializeField] private Rigidbody2D _rigidbody;
    [SerializeField] private float _maxHealth;

    private float _currentHealth;

    /// <summary>
    /// When set, maps the incoming amount to the amount taken; e.g. a function returning zero
    /// cancels the loss, the knockback and the damage events.
    /// </summary>
    public Func<float, float> DamageOverrider { get; set; }

    public float Current => _currentHealth;
    public float Max => _maxHealth;

    private void Awake()
    {
        _currentHealth = _maxHealth;
    }

    public override void Damage(Damage damage, Damageable source)
    {
        if (_currentHealth == 0)
            return;

        float damageValue = damage.Value;

        if (DamageOverrider != null)
            damageValue = DamageOverrider(damageValue);

        // Clamped at zero so the death check below sees exactly zero.
        _currentHealth = Mathf.Max(0, _currentHealth - damageValue);

        if (damage.IsDirectional && damageValue > 0)
        {
            if(source != null)
                _rigidbody.AddForce(damage.Force * (Vector2)source.transform.right);
            else
                _rigidbody.AddForce(damage.Force);
        }

        // On the killing hit OnDie is raised before OnHealthChanged and OnTakeDamage.
        if (_currentHealth == 0)        
            OnDie?.Invoke();

        if(damageValue > 0) 
        {
            OnHealthChanged?.Invoke(_currentHealth);
            OnTakeDamage?.Invoke();
        }      
    }

    public void Heal(float value)
    {
        if (value < 0)
            throw new ArgumentOutOfRangeException(nameof(value));

        if (_currentHealth == 0)
            return;

        _currentHealth = Mathf.Min(_maxHealth, _currentHealth + value);
        OnHealthChanged?.Invoke(_currentHealth);
    }
}
