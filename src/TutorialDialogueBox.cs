/*
 * Dialog box that opens at startup only until the saved tutorial flag is set.
 */
using Zenject;

public class TutorialDialogueBox : DialogueBox
{
    [Inject]
    private SaveSystem _saveSystem;

    protected override void Awake()
    {
        if (_saveSystem.IsTutorialPassed)
            _activateOnEnable = false;
        else
            _activateOnEnable = true;

        // Must run after the flag is set, because base Awake reads it to decide whether to show.
        base.Awake();
    }
}
