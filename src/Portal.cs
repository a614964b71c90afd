/*
 * Level exit that loads the named scene through the injected SceneManager when the linked trigger
 * fires.
 */
using NaughtyAttributes;
using UnityEngine;
using Zenject;

public class Portal : MonoBehaviour
{
    [SerializeField, Scene]
    private string _nextLevelName;
    [SerializeField]
    private Trigger _trigger;

    [Inject]
    private SceneManager _sceneManager;

    private void Awake()
    {
        // Which objects activate the portal depends on the Trigger's player-only setting.
        _trigger.OnEnter.AddListener(Use);
    }

    private void Use()
    {
        _sceneManager.LoadLevel(_nextLevelName);
    }
}
