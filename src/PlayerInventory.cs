/*
 * Holds the player's dodge charges and collects pickups on trigger contact. Pickups are consumed
 * and destroyed, then OnPickup fires. Every change to the dodge count raises OnUpdate for UI
 * listeners.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider2D))]
public class PlayerInventory : MonoBehaviour
{
    public UnityEvent OnPickup;
    [HideInInspector]
    public UnityEvent OnUpdate;

    public int DodgeCount { get; private set; }

    public void AddDodge()
    {
        DodgeCount += 1;
        OnUpdate?.Invoke();
    }

    public bool UseDodge()
    {
        // With no charges left, nothing changes and false tells the caller to cancel the roll.
        if(DodgeCount <= 0)
            return false;

        DodgeCount -= 1;
        OnUpdate?.Invoke();
        return true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.TryGetComponent(out Pickupable pickupable))
        {
            pickupable.Pickup();
            // The pickup's effect runs before its object is destroyed.
            Destroy(pickupable.gameObject);

            OnPickup?.Invoke();
        }
    }
}
