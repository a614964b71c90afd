/*
 * Common base that lets attacks damage health and breakable objects through one Damage method.
 */
using UnityEngine;

public abstract class Damageable : MonoBehaviour
{
    public abstract void Damage(Damage damage, Damageable source);
}
