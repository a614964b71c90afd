/*
 * Exercises game rules through the GameTest helpers. Each fact drives the scene through Player,
 * the One and All lookups, Do commands and reflection on private members, then asserts on health,
 * inventory, UI or scene state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules and branches the jobs rest on, where no job test takes them.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void Health_DeadIgnoresDamageHealNeverRevivesAndRefusesANegativeValue()
    {
        Health health = Player.Health;
        int deaths = 0;
        health.OnDie.AddListener(() => deaths++);
        // The negative heal is rejected before any damage, so the later amounts start from full
        // health.
        Assert.Throws<ArgumentOutOfRangeException>(() => health.Heal(-1));

        // 150 is more than the player has, so it kills. The 10 damage and 50 heal after it change
        // nothing, leaving Current at 0 and OnDie fired once.
        health.Damage(new Damage(150), null);
        health.Damage(new Damage(10), null);
        health.Heal(50);

        Assert.Equal(0, health.Current);
        Assert.Equal(1, deaths);
    }

    [Fact]
    public void Health_OverriderSetsTheDamageAndKnockbackNeedsDamageThatLanded()
    {
        var push = Scenes.Data(new Damage(10), "_isDirectional", true, "_force", new Vector3(100, 0));
        var body = Player.GetComponent<Rigidbody2D>();
        Player.Health.DamageOverrider = d => d / 2;
        Player.Health.Damage(push, null);
        // The overrider halves 10 to 5, so 100 becomes 95, and the directional force pushes the
        // body to an x velocity of 2.
        Assert.Equal(95, Player.Health.Current);
        Assert.Equal(2, body.velocity.x, 3);

        body.velocity = Vector2.zero;
        // With the overrider returning 0, no health is lost and the velocity stays zero, so
        // knockback follows only damage that landed.
        Player.Health.DamageOverrider = _ => 0;
        Player.Health.Damage(push, null);
        Assert.Equal(95, Player.Health.Current);
        Assert.Equal(Vector2.zero, body.velocity);
    }

    [Fact]
    public void Inventory_NoDodgeLeftMeansNoRoll()
    {
        // A false result shows no dodge is left, so the roll must set no animator flag and install
        // no overrider.
        Assert.False(Player.Inventory.UseDodge());
        Do("roll", "wait 0.1");

        Assert.Equal(0, Player.Inventory.DodgeCount);
        Assert.False(Player.GetComponent<Animator>().GetBool("Roll"));
        Assert.Null(Player.Health.DamageOverrider);
    }

    [Fact]
    public void PickupAndChest_ActOnlyOnce()
    {
        Player.Health.Damage(new Damage(50), null);
        var potion = One<HealPotion>();
        potion.Pickup();
        potion.Pickup();
        // 100 minus 50 leaves 50, and the single effective pickup heals 30 to reach 80.
        Assert.Equal(80, Player.Health.Current);

        Chest chest = One<Chest>();
        chest.gameObject.SetActive(true);
        chest.Open();
        chest.Open();
        // The wait lets the chest finish opening; one child shows the second Open added nothing.
        Do("wait 0.6");
        Assert.Equal(1, chest.transform.childCount);
    }

    [Fact]
    public void Dialogue_DeclinePassesTheTutorialAndASecondClickIsIgnored()
    {
        // Clearing prefs lets the tutorial dialogue appear in scene 7.
        PlayerPrefs.DeleteAll();
        Scenes.Start(7);
        var dialogue = One<TutorialDialogueBox>();
        var approve = (Button)Field(dialogue, "_approveButton");

        Do("click Decline");
        // The approve click comes after Decline has already closed the tutorial and must be
        // ignored.
        approve.onClick.Invoke();

        Assert.Equal(1, PlayerPrefs.GetInt("IsTutorialPassed"));
        Assert.False(Shown(One<TutorialPanel>()));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void LevelGenerator_StopsWhenFewerPrefabsThanParts()
    {
        var generator = One<LevelGenerator>();
        var prefabs = (List<GameObject>)Field(generator, "_prefabs");
        // One prefab against three parts makes the generator stop, so only one WavesRoom is added.
        Scenes.Data(generator, "_prefabs", new List<GameObject> { prefabs[0] }, "_partsCount", 3f);
        int before = All<WavesRoom>().Length;

        typeof(LevelGenerator).GetMethod("Generate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(generator, null);

        Assert.Equal(before + 1, All<WavesRoom>().Length);
    }

    [Fact]
    public void SceneManager_LoadingTheActiveSceneDoesNothingReloadCurrentRestartsItAndQuitEnds()
    {
        Player first = Player;
        One<SceneManager>().LoadLevel(Scenes.Level);
        Do("wait 1.5");
        // Loading the level that is already active keeps the same Player alive.
        Assert.True(first);

        One<SceneManager>().ReloadCurrent();
        Do("wait 1.1");
        Assert.False(first);
        Assert.Equal(Scenes.Level, EngineHost.ActiveScene);

        Player.Health.Damage(new Damage(100), null);
        // Killing the player comes before the Quit click.
        Do("click Quit");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void TransitionScreen_IgnoresAHideWhileHiddenAndAShowWhileShown()
    {
        var screen = One<TransitionScreen>();
        Do("wait 1.1");
        screen.Hide();
        Assert.False(screen.IsInProgress);

        screen.Show();
        Do("wait 1.1");
        screen.Show();
        Assert.True(screen.IsVisible);
        Assert.False(screen.IsInProgress);
    }

    [Fact]
    public void WinPanel_ShowsOnlyOnce()
    {
        var win = One<WinPanel>();
        win.Show();
        Do("wait 1.1");
        Assert.True(Shown(win));

        // Hiding the first child by hand shows that a second Show does not display the panel
        // again.
        win.transform.GetChild(0).gameObject.SetActive(false);
        win.Show();
        Do("wait 1.1");
        Assert.False(Shown(win));
    }
}
