using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

// Engine state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game afresh: seeded Random, PlayerPrefs in a temporary file.</summary>
public abstract class GameTest : IDisposable
{
    private readonly string _prefs = Path.GetTempFileName();

    protected GameTest()
    {
        PlayerPrefs.FilePath = _prefs;
        PlayerPrefs.SetInt("IsTutorialPassed", 1);
        Scenes.Start(7);
    }

    public void Dispose()
    {
        EngineHost.Reset();
        File.Delete(_prefs);
    }

    protected static void Do(params string[] commands) => Array.ForEach(commands, c => Assert.Null(Program.Command(c)));
    protected static T One<T>() where T : Object => Object.FindObjectsOfType<T>(true).First();
    protected static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    protected static Player Player => One<Player>();
    protected static Vector2 PlayerAt => Player.transform.position;
    protected static bool Shown(MonoBehaviour panel) => panel.transform.GetChild(0).gameObject.activeSelf;
    protected static object Field(object target, string name) => Scenes.Field(target.GetType(), name).GetValue(target);
    protected static EnemyMovement[] LiveEnemies => All<EnemyMovement>().Where(e => e.enabled).ToArray();

    protected static void KillEnemies()
    {
        foreach (EnemyMovement enemy in LiveEnemies)
            enemy.GetComponent<Health>().Damage(new Damage(1000), null);
    }

    /// <summary>Places a copy of an enemy prefab of the given kind, as EnemySpawner does.</summary>
    protected static EnemyMovement SpawnEnemy<T>(Vector2 at) where T : EnemyCombat
    {
        var room = ((System.Collections.Generic.List<GameObject>)Field(One<LevelGenerator>(), "_prefabs"))[0].GetComponent<WavesRoom>();
        var prefab = ((EnemyMovement[])Field(((EnemyWaveData[])Field(room, "_waves"))[1], "_enemies")).First(e => e.GetComponent<T>()?.GetType() == typeof(T));
        var enemy = One<SceneContext>().Container.InstantiatePrefab(prefab, null);
        enemy.transform.position = at;
        return enemy.GetComponent<EnemyMovement>();
    }
}
