/*
 * Destroys its object on any single hit of at least _minDamage; weaker hits have no effect.
 */
using NaughtyAttributes;
using UnityEngine;

public class BreakOnDamage : Damageable
{
    [SerializeField, Min(0)] private float _minDamage;

    public override void Damage(Damage damage, Damageable source)
    {
        if(damage.Value >= _minDamage)
        {
            Destroy(gameObject);
        }
    }
}
