/*
 * Serializable damage description: an amount and an optional knockback force that the inspector
 * shows only when directional. The constructor sets only the amount.
 */
using NaughtyAttributes;
using System;
using UnityEngine;

[Serializable]
public class Damage
{
    [SerializeField, Min(0)] private float _value;
    [SerializeField] private bool _isDirectional;
    [SerializeField, AllowNesting, ShowIf(nameof(_isDirectional))] private Vector3 _force;

    public float Value => _value;
    public bool IsDirectional => _isDirectional;
    public Vector2 Force => _force;

    public Damage(float value)
    {
        _value = value;
    }
}
