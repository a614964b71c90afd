/*
 * Full-screen fade image used as a scene transition. It starts visible. FadeOut raises the image
 * to full alpha and makes it block raycasts, while FadeIn lowers it to zero and lets raycasts
 * through. Calls made mid-fade or already in the target state do nothing. The coroutines are
 * public so callers can yield on them; Show and Hide start them without waiting.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TransitionScreen : MonoBehaviour
{
    [SerializeField]
    private Image _image;

    private bool _isInProgress;
    /// <summary>
    /// True initially, so the first call that has an effect must be FadeIn, typically at scene
    /// start.
    /// </summary>
    private bool _isVisible = true;

    public bool IsInProgress => _isInProgress;
    public bool IsVisible => _isVisible;

    public void Show(float duration = 1f)
    {
        StartCoroutine(FadeOut(duration));
    }

    public void Hide(float duration = 1f)
    {
        StartCoroutine(FadeIn(duration));
    }

    public IEnumerator FadeOut(float duration = 1f)
    {
        if (_isInProgress || _isVisible)
            yield break;

        // The last argument makes the fade ignore timeScale, so it runs even while the game is
        // paused.
        _image.CrossFadeAlpha(1, duration, true);
        // Blocking raycasts stops clicks reaching the UI underneath while the screen is covered.
        _image.raycastTarget = true;

        _isInProgress = true;
        yield return new WaitForSeconds(duration);

        _isInProgress = false;
        _isVisible = true;
    }

    public IEnumerator FadeIn(float duration = 1f)
    {
        if (_isInProgress || !_isVisible)
            yield break;

        _image.CrossFadeAlpha(0, duration, true);
        _image.raycastTarget = false;

        _isInProgress = true;
        yield return new WaitForSeconds(duration);

        _isInProgress = false;
        _isVisible = false;
    }
}
