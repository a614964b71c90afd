/*
 * Single access point to the player's movement, weapon, inventory and health components. It also
 * switches input and shooting off together, and does so automatically on death.
 */
using UnityEngine;
using NaughtyAttributes;

public class Player : MonoBehaviour
{
    [SerializeField, Required]
    private PlayerMovement _playerMovement;
    [SerializeField, Required]
    private WeaponHolder _weaponHolder;
    [SerializeField, Required]
    private PlayerInventory _playerInventory;
    [SerializeField, Required]
    private Health _health;

    public Health Health => _health;
    public PlayerInventory Inventory => _playerInventory;
    public WeaponHolder WeaponHolder => _weaponHolder;
    public PlayerMovement Movement => _playerMovement;

    /// <summary>
    /// Disabling the WeaponHolder also stops firing, through WeaponHolder.OnDisable.
    /// </summary>
    public void Disable()
    {
        _playerMovement.IsInputEnabled = false;
        _weaponHolder.enabled = false;
    }

    public void Enable()
    {
        _playerMovement.IsInputEnabled = true;
        _weaponHolder.enabled = true;
    }

    private void Awake()
    {
        _health.OnDie?.AddListener(Disable);
    }
}
