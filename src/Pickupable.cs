/*
 * Base for one-use pickups: Pickup runs the subclass effect only the first time, then destroys the
 * object.
 */
using NaughtyAttributes;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public abstract class Pickupable : MonoBehaviour
{
    private bool _isUsed;

    protected abstract void OnPickup();

    public void Pickup()
    {
        if (_isUsed)
            return;

        // Set before OnPickup, so a second call in the same frame, before Destroy takes effect,
        // does nothing.
        _isUsed = true;

        OnPickup();

        Destroy(gameObject);
    }
}
