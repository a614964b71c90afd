/*
 * Shows or hides a panel, pausing the game while it is shown and resuming it when it is hidden.
 */
using UnityEngine;

public class TutorialPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject _panel;

    public void Show()
    {
        _panel.SetActive(true);
        Time.timeScale = 0;
    }

    public void Hide()
    {
        _panel.SetActive(false);
        Time.timeScale = 1;
    }
}
