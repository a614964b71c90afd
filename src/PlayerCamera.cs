/*
 * Controls the main camera: it trails the player and can hand over to another camera and back.
 * LateUpdate follows the player with SmoothDamp at z = -10 unless a switch coroutine is running.
 * SwitchToCamera glides toward a target camera and matches its orthographic size, then deactivates
 * itself and activates the target. SwitchToMain reactivates this camera and, after a delay, glides
 * the other camera back to it before deactivating that camera. _switchCoroutine both blocks
 * following and stops overlapping switches.
 */
using System.Collections;
using UnityEngine;
using NaughtyAttributes;

[RequireComponent(typeof(Camera))]
public class PlayerCamera : MonoBehaviour
{
    [SerializeField, Required]
    private Player _player;
    [SerializeField]
    private float _smoothTime;

    private Camera _camera;
    /// <summary>
    /// Shared SmoothDamp velocity, so following and switching move without a jump in speed.
    /// </summary>
    private Vector2 _currentVelocity;
    private Coroutine _switchCoroutine;

    private void Awake()
    {
        _camera = GetComponent<Camera>();
    }

    private void LateUpdate()
    {
        if (_switchCoroutine != null)
            return;

        var position = _player.transform.position;
        transform.position = Vector2.SmoothDamp(transform.position, position, ref _currentVelocity, _smoothTime);
        // Vector2.SmoothDamp drops z, so the -10 offset is added back to keep the camera in front
        // of the 2D scene.
        transform.position += Vector3.forward * -10;
    }

    public void SwitchToCamera(Camera camera)
    {
        // A switch out is only possible while this camera is the active one.
        if (!gameObject.activeInHierarchy || _switchCoroutine != null)
            return;

        _switchCoroutine = StartCoroutine(SwitchCoroutine(camera));
    }

    public void SwitchToMain(Camera from, float delay)
    {
        // Returning is only possible after a switch out has finished and deactivated this camera.
        if (gameObject.activeInHierarchy || _switchCoroutine != null)
            return;

        // The object must be active before StartCoroutine, because an inactive MonoBehaviour
        // cannot start coroutines.
        gameObject.SetActive(true);
        _switchCoroutine = StartCoroutine(BackToMainCamera(from, delay));
    }

    private IEnumerator SwitchCoroutine(Camera target)
    {
        // Saved so this camera is back at its normal zoom the next time it is shown.
        float mainDefaultSize = _camera.orthographicSize;

        while (Vector2.Distance(target.transform.position, transform.position) > 0.1f
            || Mathf.Abs(target.orthographicSize - _camera.orthographicSize) > 0.1f)
        {
            transform.position = Vector2.SmoothDamp(transform.position, target.transform.position, ref _currentVelocity, _smoothTime);
            transform.position += Vector3.forward * -10;

            // Min caps growth at 2 units per second, while shrinking runs at the full difference
            // per second: a gap of +3 gives 2*dt per frame, a gap of -3 gives -3*dt.
            _camera.orthographicSize += Mathf.Min(target.orthographicSize - _camera.orthographicSize, 2) * Time.deltaTime;

            yield return null;
        }

        // Cleared before SetActive(false), since deactivation stops the coroutine and the flag
        // could no longer be reset afterward.
        _switchCoroutine = null;
        _camera.orthographicSize = mainDefaultSize;
        transform.position = target.transform.position;
        // Deactivation is the signal SwitchToMain later checks for.
        gameObject.SetActive(false);
        target.gameObject.SetActive(true);
    }

    private IEnumerator BackToMainCamera(Camera from, float delay)
    {
        // The boss camera's pose is saved and restored so a later switch finds it where it began.
        Vector3 startPosition = from.transform.position;
        float bossDefaultSize = from.orthographicSize;

        yield return new WaitForSeconds(delay);

        while (Vector2.Distance(from.transform.position, transform.position) > 0.1f
            || Mathf.Abs(from.orthographicSize - _camera.orthographicSize) > 0.1f)
        {
            from.transform.position = Vector2.SmoothDamp(from.transform.position, transform.position, ref _currentVelocity, _smoothTime);
            from.transform.position += Vector3.forward * -10;

            from.orthographicSize += Mathf.Min(_camera.orthographicSize - from.orthographicSize, 2) * Time.deltaTime;

            yield return null;
        }

        _switchCoroutine = null;
        from.orthographicSize = bossDefaultSize;
        // Snapping to the boss camera's end point means following resumes without a jump.
        transform.position = from.transform.position;
        from.transform.position = startPosition;
        from.gameObject.SetActive(false);
    }
}
