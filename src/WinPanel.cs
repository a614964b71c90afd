/*
 * Victory screen: Show opens the panel after _delay seconds. Its restart button reloads the main
 * level through SceneManager, and its quit button exits the application.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class WinPanel : MonoBehaviour
{
    [SerializeField]
    private float _delay;
    [SerializeField]
    private GameObject _panel;
    [SerializeField]
    private Button _restartButton;
    [SerializeField]
    private Button _quitButton;

    [Inject]
    private SceneManager _sceneManager;

    private Coroutine _showCoroutine;

    public void Show()
    {
        // The handle is never cleared, so only the first call has any effect.
        if (_showCoroutine != null)
            return;

        _showCoroutine = StartCoroutine(ShowCoroutine());
    }

    private void Awake()
    {
        _restartButton.onClick.AddListener(Respawn);
        _quitButton.onClick.AddListener(Quit);
    }

    private void Quit()
    {
        Application.Quit();
    }

    private void Respawn()
    {
        _sceneManager.LoadMainLevel();
    }

    private IEnumerator ShowCoroutine()
    {
        // Uses scaled time, so the delay does not advance while timeScale is 0.
        yield return new WaitForSeconds(_delay);
        _panel.SetActive(true);
    }
}
