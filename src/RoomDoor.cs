/*
 * Animates a door in step with every room: closes when any room is entered and opens when any room
 * is cleared. It listens only while enabled.
 */
using NaughtyAttributes;
using UnityEngine;

public class RoomDoor : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;
    [SerializeField, AnimatorParam(nameof(_animator), AnimatorControllerParameterType.Bool)]
    private string _isOpenedParam;

    private void OnEnable()
    {
        BaseRoom.OnEnterRoom += Close;
        BaseRoom.OnRoomCleared += Open;
    }

    private void OnDisable()
    {
        // Unsubscribing here stops the static events from calling into disabled or destroyed
        // doors.
        BaseRoom.OnEnterRoom -= Close;
        BaseRoom.OnRoomCleared -= Open;
    }

    private void Open()
    {
        _animator.SetBool(_isOpenedParam, true);
    }

    private void Close()
    {
        _animator.SetBool(_isOpenedParam, false);
    }
}
