/*
 * Fires the weapon while the left mouse button is held and turns the holder toward the cursor. The
 * holder is mirrored whenever the parent is flipped, so the weapon sprite stays upright.
 */
using UnityEngine;
using NaughtyAttributes;

public class WeaponHolder : MonoBehaviour
{
    [SerializeField, Required]
    private Camera _camera;
    [SerializeField, Required]
    private Transform _holder;
    [SerializeField]
    private Weapon _weapon;

    private void Update()
    {
        _weapon.IsFiring = Input.GetMouseButton(0);

        // Aiming stops while timeScale is 0, so paused dialogs do not swing the weapon.
        if (_weapon.RotateToTarget && Time.timeScale > 0)
            RotateToTarget();
    }

    private void RotateToTarget()
    {
        Vector2 centerPointOnScreen = _camera.WorldToScreenPoint(_holder.position);

        Vector2 lookDirection = ((Vector2)Input.mousePosition - centerPointOnScreen).normalized;

        _holder.right = lookDirection;

        // A negative world x scale means the player model faces left, so flipping both holder axes
        // keeps the weapon the right way up.
        if (transform.parent.lossyScale.x < 0)
            _holder.localScale = new Vector3(-1, -1, _holder.localScale.z);
        else
            _holder.localScale = new Vector3(1, 1, _holder.localScale.z);
    }

    private void OnDisable()
    {
        // Without this, disabling the holder mid-shot would leave IsFiring true, since Update no
        // longer runs.
        _weapon.IsFiring = false;
    }
}
