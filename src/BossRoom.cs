/*
 * Boss room: on entry the player camera hands over to a dedicated boss camera. When the boss's
 * Health fires OnDie, the room clears and the view returns to the main camera after _switchDelay
 * seconds.
 */
using UnityEngine;

public class BossRoom : BaseRoom
{
    [SerializeField]
    private Health _bossHealth;
    [SerializeField]
    private PlayerCamera _playerCamera;
    [SerializeField]
    private Camera _bossCamera;
    [SerializeField]
    private float _switchDelay;

    private void Start()
    {
        // Boss death is the only route to ClearRoom in this room.
        _bossHealth.OnDie.AddListener(ClearRoom);
    }

    protected override void OnPlayerEnter()
    {
        _playerCamera.SwitchToCamera(_bossCamera);
    }

    protected override void OnClearRoom()
    {
        _playerCamera.SwitchToMain(_bossCamera, _switchDelay);
    }
}
