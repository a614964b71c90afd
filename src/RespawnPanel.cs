/*
 * Death screen: it appears when the player's health fires OnDie. Its respawn button reloads the
 * main level through SceneManager, and its quit button exits the application.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class RespawnPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject _panel;
    [SerializeField]
    private Button _respawnButton;
    [SerializeField]
    private Button _quitButton;

    [Inject]
    private Player _player;
    [Inject]
    private SceneManager _sceneManager;

    private void Awake()
    {
        // The player is injected, so this depends on injection running before Awake.
        _player.Health.OnDie.AddListener(Show);

        _respawnButton.onClick.AddListener(Respawn);
        _quitButton.onClick.AddListener(Quit);
    }

    private void Show()
    {
        _panel.SetActive(true);
    }

    private void Quit()
    {
        Application.Quit();
    }

    private void Respawn()
    {
        _sceneManager.LoadMainLevel();
    }
}
