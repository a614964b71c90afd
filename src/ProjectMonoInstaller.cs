/*
 * Binds the serialized SceneManager as a single injectable instance for any [Inject] field that
 * requests it.
 */
using UnityEngine;
using Zenject;

public class ProjectMonoInstaller : MonoInstaller
{
    [SerializeField]
    private SceneManager _sceneManager;

    public override void InstallBindings()
    {
        Container.Bind<SceneManager>().FromInstance(_sceneManager).AsSingle();
    }
}
