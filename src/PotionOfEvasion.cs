/*
 * Calls AddDodge on the player's inventory when picked up.
 */
using UnityEngine;
using Zenject;

public class PotionOfEvasion : Pickupable
{
    [Inject] private Player _player;

    protected override void OnPickup()
    {
        _player.Inventory.AddDodge();
    }
}
