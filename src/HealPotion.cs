/*
 * Restores _healValue of the player's health when picked up.
 */
using UnityEngine;
using Zenject;

public class HealPotion : Pickupable
{
    [SerializeField] private float _healValue;

    [Inject] private Player _player;

    protected override void OnPickup()
    {
        _player.Health.Heal(_healValue);       
    }
}
