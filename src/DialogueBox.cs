/*
 * Modal yes/no dialog that pauses the game while it is open. Show activates the box and sets
 * timeScale to 0. Either button calls Hide, which restores timeScale to 1 and then raises
 * OnApprove or OnDecline. Subclasses can set _activateOnEnable before base Awake to open the box
 * at startup.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

public class DialogueBox : MonoBehaviour
{
    [SerializeField]
    private GameObject _dialogueBox;
    [SerializeField]
    private Button _approveButton;
    [SerializeField]
    private Button _declineButton;
    [SerializeField]
    protected bool _activateOnEnable;

    public UnityEvent OnApprove;
    public UnityEvent OnDecline;

    public void Show()
    {
        _dialogueBox.SetActive(true);
        Time.timeScale = 0;
    }

    private void Hide(bool result)
    {
        // Ignores clicks once the box is hidden, so neither event can fire twice for one showing.
        if (!_dialogueBox.activeInHierarchy)
            return;

        _dialogueBox.SetActive(false);
        // Time resumes before the listeners run, so they act on an unpaused game.
        Time.timeScale = 1;

        if (result)
            OnApprove?.Invoke();
        else
            OnDecline?.Invoke();
    }

    protected virtual void Awake()
    {
        _approveButton.onClick.AddListener(() => Hide(true));
        _declineButton.onClick.AddListener(() => Hide(false));

        // This is read during Awake, so a subclass must set it before calling base.Awake.
        if(_activateOnEnable)
            Show();
    }
}
