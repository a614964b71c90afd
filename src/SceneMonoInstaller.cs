/*
 * Binds the scene's Player and SaveSystem instances as single injectable instances, used by the
 * injected fields elsewhere in the scene.
 */
using UnityEngine;
using Zenject;

public class SceneMonoInstaller : MonoInstaller
{
    [SerializeField]
    private Player _player;
    [SerializeField]
    private SaveSystem _saveSystem;

    public override void InstallBindings()
    {
        Container.Bind<Player>().FromInstance(_player).AsSingle();
        Container.Bind<SaveSystem>().FromInstance(_saveSystem).AsSingle();
    }
}
