/*
 * Loads scenes behind a transition screen: cover the screen, wait for that animation, load the
 * scene asynchronously, then fade back in.
 */
using System.Collections;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Its name hides Unity's SceneManager, so Unity's class is called by its full name.
/// </summary>
public class SceneManager : MonoBehaviour
{
    [SerializeField] private TransitionScreen _transitionScreen;
    [SerializeField, Scene] private string _mainScene;

    private void Start()
    {
        _transitionScreen.Hide(1f);
    }

    public void LoadMainLevel()
    {
        StartCoroutine(LoadLevelAsync(_mainScene));
    }

    public void LoadLevel(string name)
    {
        // Asking for the scene that is already active does nothing; ReloadCurrent is the way to
        // load it again.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == name)
            return;

        StartCoroutine(LoadLevelAsync(name));
    }

    public void ReloadCurrent()
    {
        StartCoroutine(LoadLevelAsync(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name));
    }

    private IEnumerator LoadLevelAsync(string name)
    {
        _transitionScreen.Show(1);
        yield return new WaitUntil(() => _transitionScreen.IsInProgress == false);

        var asyncLoadLevel = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name);

        yield return new WaitUntil(() => asyncLoadLevel.isDone);

        yield return _transitionScreen.FadeIn(1);
    }
}
