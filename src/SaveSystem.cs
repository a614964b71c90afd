/*
 * Keeps the player's health and dodge count in PlayerPrefs, restoring them at Awake and writing
 * them at OnDestroy, along with a tutorial flag that survives death. When the player dies, the
 * stored health and dodge count are erased.
 */
using UnityEngine;
using Zenject;

public class SaveSystem : MonoBehaviour
{
    [Inject] private Player _player;

    public bool IsTutorialPassed
    {
        get
        {
            if (PlayerPrefs.GetInt("IsTutorialPassed", 0) != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public void PassTutorial()
    {
        PlayerPrefs.SetInt("IsTutorialPassed", 1);
        PlayerPrefs.Save();
    }

    private void Awake()
    {
        Load();

        _player.Health.OnDie.AddListener(Clear);
        
        if (_player.Health.Current == 0)
            Clear();
    }

    private void OnDestroy()
    {
        Save();
    }

    private void Clear()
    {
        PlayerPrefs.DeleteKey("Health");
        PlayerPrefs.DeleteKey("Dodge");
        PlayerPrefs.Save();
    }

    private void Save()
    {
        // Skipping a dead player keeps the values Clear deleted from being written back.
        if (_player.Health.Current <= 0)
            return;

        PlayerPrefs.SetFloat("Health", _player.Health.Current);
        PlayerPrefs.SetInt("Dodge", _player.Inventory.DodgeCount);
        PlayerPrefs.Save();
    }

    private void Load()
    {
        float health = PlayerPrefs.GetFloat("Health", _player.Health.Max);
        int dodgeCount = PlayerPrefs.GetInt("Dodge", 0);

        // Health is restored as damage: with Max 10 and a saved 6, the player takes 4; with no
        // saved value the damage is 0.
        _player.Health.Damage(new Damage(_player.Health.Max - health), null);

        for (int i = 0; i < dodgeCount; i++)
        {
            _player.Inventory.AddDodge();
        }
    }
}
