/*
 * Defines the shared lifecycle for rooms that lock the player in until cleared. The serialized
 * trigger's OnEnter is wired in Awake to PlayerEnter, which runs the subclass's OnPlayerEnter and
 * then raises the static OnEnterRoom. A subclass calls ClearRoom when its win condition is met,
 * which runs OnClearRoom and raises OnRoomCleared.
 */
using System;
using UnityEngine;

public abstract class BaseRoom : MonoBehaviour
{
    [SerializeField]
    protected Trigger _enterTrigger;

    /// <summary>
    /// Once true it stays true, so a cleared room ignores every later entry.
    /// </summary>
    protected bool _isRoomCleared;
    protected bool _isPlayerInRoom;

    /// <summary>
    /// Static, so every listener hears every room's events and cannot tell which room raised them.
    /// </summary>
    public static event Action OnEnterRoom;
    public static event Action OnRoomCleared;

    protected abstract void OnPlayerEnter();
    protected abstract void OnClearRoom();

    protected void ClearRoom()
    {
        _isRoomCleared = true;
        // Clearing also resets the in-room flag, though PlayerEnter still returns early because
        // the room is cleared.
        _isPlayerInRoom = false;
        OnClearRoom();

        OnRoomCleared?.Invoke();
    }

    private void Awake()
    {
        _enterTrigger.OnEnter.AddListener(PlayerEnter);
    }

    private void PlayerEnter()
    {
        // Re-entering the trigger while inside, or after clearing, must not restart the room's
        // encounter.
        if (_isRoomCleared || _isPlayerInRoom)
            return;

        OnPlayerEnter();
        _isPlayerInRoom = true;
        OnEnterRoom?.Invoke();
    }
}
