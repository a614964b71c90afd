/*
 * Forwards 2D trigger enter and exit as UnityEvents. With _reactOnlyOnPlayer, only colliders
 * carrying a Player component count.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider2D))]
public class Trigger : MonoBehaviour
{
    [SerializeField]
    private bool _reactOnlyOnPlayer = true;

    public UnityEvent OnEnter;
    public UnityEvent OnExit;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The check is on the entering collider's own GameObject, so a Player component on a
        // parent does not count.
        if (_reactOnlyOnPlayer && !collision.TryGetComponent(out Player _))
            return;

        OnEnter?.Invoke();
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (_reactOnlyOnPlayer && !collision.TryGetComponent(out Player _))
            return;

        OnExit?.Invoke();
    }
}
