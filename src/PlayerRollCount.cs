/*
 * Shows the player's dodge count as text: once at Start, then after each inventory OnUpdate.
 */
using TMPro;
using UnityEngine;
using Zenject;

public class PlayerRollCount : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _count;

    [Inject]
    private Player _player;

    private void Start()
    {
        _count.text = _player.Inventory.DodgeCount.ToString();

        _player.Inventory.OnUpdate.AddListener(() => _count.text = _player.Inventory.DodgeCount.ToString());
    }
}
