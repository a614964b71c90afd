using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

/// <summary>One test a job, played through the scenes with the host's input.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void Move_AxesMoveThePlayerWithDiagonalCappedAndTheModelFacesTheMouse()
    {
        Do("aim -20 0", "move 1 1", "wait 1");

        Assert.Equal(-8 + 5 / System.MathF.Sqrt(2), PlayerAt.x, 1);
        Assert.Equal(5 / System.MathF.Sqrt(2), PlayerAt.y, 1);
        Assert.Equal(-1, Player.transform.GetChild(0).localScale.x);
    }

    [Fact]
    public void Roll_SpaceSpendsADodgeAndBlocksDamageWhileRolling()
    {
        Player.Inventory.AddDodge();
        Do("move 1 0", "wait 0.1", "roll", "wait 0.1");
        Player.Health.Damage(new Damage(30), null);

        Assert.Equal(0, Player.Inventory.DodgeCount);
        Assert.Equal(100, Player.Health.Current);
        Assert.Equal(12, Player.GetComponent<Rigidbody2D>().velocity.x, 1);

        Do("wait 0.3");
        Player.Health.Damage(new Damage(30), null);
        Assert.Equal(70, Player.Health.Current);

        // From a standstill the roll still moves; with input off it costs nothing.
        Player.Inventory.AddDodge();
        Player.Inventory.AddDodge();
        Do("move 0 0", "wait 0.1");
        float x = PlayerAt.x;
        Do("roll", "wait 0.1");
        Assert.InRange(PlayerAt.x - x, 0.9f, 1.3f);
        Player.Movement.Disable();
        Do("wait 0.3", "roll", "wait 0.1");
        Assert.Equal(1, Player.Inventory.DodgeCount);
    }

    [Fact]
    public void Shoot_HoldingTheButtonFiresAtTheRateTowardTheMouseAndBulletsExpire()
    {
        Do("aim 20 0", "fire on", "wait 1", "fire off");

        Bullet[] bullets = All<Bullet>();
        Assert.Equal(3, bullets.Length);
        Assert.All(bullets, b => Assert.True(b.transform.position.x > PlayerAt.x && Mathf.Abs(b.transform.position.y) < 0.1f));
        Assert.Equal(100, Player.Health.Current);

        Do("wait 2");
        Assert.Empty(All<Bullet>());
    }

    [Fact]
    public void Health_DamageKnocksBackHealsFillsTheBarAndDeathDisablesThePlayer()
    {
        var push = Scenes.Data(new Damage(40), "_isDirectional", true, "_force", new Vector3(100, 0));
        Player.Health.Damage(push, null);
        Assert.True(Player.GetComponent<Rigidbody2D>().velocity.x > 0);
        Player.Health.Heal(10);
        Do("wait 0.1");

        Assert.Equal(70, Player.Health.Current);
        Assert.Equal(0.7f, One<HealthBar>().transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().fillAmount, 3);

        Player.Health.Damage(new Damage(100), null);
        Do("move 1 0", "wait 0.5");
        Assert.False(Player.Movement.IsInputEnabled);
        Assert.False(Player.WeaponHolder.enabled);
        Assert.Equal(-8, PlayerAt.x, 3);
        Assert.True(Shown(One<RespawnPanel>()));
    }

    [Fact]
    public void Potions_WalkingIntoThemHealsAndGivesADodgeShownAsText()
    {
        Player.Health.Damage(new Damage(50), null);
        Do("move 0 -1", "wait 0.4", "move 1 0", "wait 1.4");

        Assert.Equal(80, Player.Health.Current);
        Assert.Equal(1, Player.Inventory.DodgeCount);
        Assert.Equal("1", One<PlayerRollCount>().GetComponent<TextMeshProUGUI>().text);
        Assert.Empty(All<Pickupable>());
    }

    [Fact]
    public void Crates_BreakWhenShot()
    {
        Do("aim -4 2", "fire on", "wait 0.5");

        Assert.Empty(All<BreakOnDamage>());
    }

    [Fact]
    public void LevelGeneration_PlacesDistinctRoomsScansAndReworksTheGridBeforePaths()
    {
        GridGraph grid = AstarPath.active.data.gridGraph;
        Assert.True(grid.GetNode(20, 0).Walkable);
        var seeker = new GameObject("Seeker").AddComponent<Seeker>();
        bool reworked = false;
        seeker.StartPath(PlayerAt, new Vector3(20, 0), p => reworked = !grid.GetNode(20, 0).Walkable && !p.error);
        Assert.False(seeker.IsDone());

        Do("wait 0.1");

        Assert.True(reworked);
        Assert.False(grid.GetNode(20, 1).Walkable);
        Assert.True(grid.GetNode(20, 5).Walkable);
        WavesRoom[] rooms = All<WavesRoom>();
        Assert.Equal(new[] { 10f, 30f }, rooms.Select(r => r.transform.position.x).OrderBy(x => x));
        Assert.NotEqual(rooms[0].name, rooms[1].name);
    }

    [Fact]
    public void WavesRoom_EntryClosesDoorsWavesRunInOrderAndClearingOpensDoorsAndDropsLoot()
    {
        Player.transform.position = new Vector3(2, 0);
        Do("wait 0.1");
        Assert.All(All<RoomDoor>(), d => Assert.False(d.GetComponent<Animator>().GetBool("IsOpened")));

        Do("wait 0.5");
        Assert.Equal(2, LiveEnemies.Length);
        KillEnemies();
        Do("wait 0.6");
        Assert.Equal(3, LiveEnemies.Length);
        KillEnemies();

        Assert.All(All<RoomDoor>(), d => Assert.True(d.GetComponent<Animator>().GetBool("IsOpened")));
        Chest chest = All<Chest>().Single();
        Assert.True(chest.GetComponent<Animator>().GetBool("Open"));
        Do("wait 0.6");
        Assert.True(chest.transform.GetChild(0).GetComponent<Pickupable>().isActiveAndEnabled);
    }

    [Fact]
    public void Enemies_ChaseThePlayerAlongAPath()
    {
        Player.transform.position = new Vector3(2, 0);
        Do("wait 0.7");
        EnemyMovement enemy = LiveEnemies.First();
        float before = Vector2.Distance(enemy.transform.position, PlayerAt);

        Do("wait 1");

        Assert.True(Vector2.Distance(enemy.transform.position, PlayerAt) < before - 1);
        Assert.True(((Path)Field(enemy, "_path")).vectorPath.Count > 1);
    }

    [Fact]
    public void Enemies_AttackByKindAndOnTouch()
    {
        Do("wait 0.1");
        Player.Health.DamageOverrider = _ => 0;
        Health plain = SpawnEnemy<EnemyCombat>(new Vector2(-3, 0)).GetComponent<Health>();
        Do("wait 0.35");
        Assert.Equal(8, All<Bullet>().Count(b => Field(b, "_owner") == (object)plain));
        Object.Destroy(plain.gameObject);

        var focus = SpawnEnemy<EnemyFocusCombat>(new Vector2(-3, -1));
        Do("wait 0.35");
        Bullet aimed = All<Bullet>().Single(b => Field(b, "_owner") == (object)focus.GetComponent<Health>());
        Assert.Equal(((Vector2)PlayerAt - (Vector2)aimed.transform.position).normalized.y, aimed.transform.right.y, 1);
        // Dying mid-attack ends the attack: no more bullets during the destroy delay.
        KillEnemies();
        Do("wait 0.4");
        Assert.Single(All<Bullet>(), b => Field(b, "_owner") == (object)focus.GetComponent<Health>());

        var random = SpawnEnemy<EnemyRandomCombat>(new Vector2(-3, 1));
        Do("wait 0.35");
        Bullet spread = All<Bullet>().Single(b => Field(b, "_owner") == (object)random.GetComponent<Health>());
        float cos = Vector2.Dot(spread.transform.right, (PlayerAt - new Vector2(-3, 1)).normalized);
        Assert.InRange(System.Math.Acos(cos) * Mathf.Rad2Deg, 0, 90 / 5.1);

        Player.Health.DamageOverrider = null;
        random.transform.position = Player.transform.position;
        Do("wait 0.05");
        Assert.Equal(90, Player.Health.Current);
    }

    [Fact]
    public void Boss_HandsOverTheCameraAttacksInTurnAndDeathClearsTheRoomAndShowsTheWin()
    {
        One<SceneManager>().LoadLevel(Scenes.Boss);
        Do("wait 1.2", "move 0 1", "wait 0.6", "move 0 0");
        var hits = new List<float>();
        Player.Health.DamageOverrider = d => { hits.Add(d); return 0; };

        // With the upper wall on a layer of its own the beam ends on it and hurts only a player in its way.
        All<BoxCollider2D>().Single(b => b.transform.position.y == 8.5f).gameObject.layer = 6;
        Laser laser = One<Laser>();
        laser.UpdateLaser(laser.transform.position, Vector2.up);
        Assert.Equal(8, ((Transform)Field(laser, "_end")).position.y, 2);
        Assert.Empty(hits);
        laser.UpdateLaser(laser.transform.position, new Vector2(0, -1));
        Assert.Equal(new[] { 20f }, hits);
        laser.Disable();

        // The hand-over glides position and size together before the boss camera takes the view.
        Do("wait 1.5");
        Assert.Equal("Main Camera", Program.ActiveCamera().name);
        Assert.InRange(Program.ActiveCamera().orthographicSize, 7, 9);
        var attacks = new List<string>();
        Animator animator = One<Boss>().GetComponent<Animator>();
        for (int i = 0; i < 1000; i++)
        {
            Do("wait 0.02");
            foreach (string attack in new[] { "LaserStart", "AttackCircle", "AttackLeft", "AttackRight" }.Where(animator.GetBool))
            {
                attacks.Add(attack.Replace("Right", "Left"));
                animator.ResetTrigger(attack);
            }
        }
        Assert.Equal("Boss Camera", Program.ActiveCamera().name);
        Assert.Superset(new HashSet<float> { 10, 15, 20 }, hits.ToHashSet());
        Assert.Equal(3, attacks.Distinct().Count());
        Assert.All(attacks.Skip(1).Zip(attacks), p => Assert.NotEqual(p.First, p.Second));

        Boss boss = One<Boss>();
        Do("aim 0 4", "fire on", "wait 2", "fire off", "wait 1");
        Assert.InRange(boss.GetComponent<Health>().Current, 1, 199);
        // Killed between two attacks, while no action runs.
        while (Field(boss, "_actionCoroutine") != null)
            Do("wait 0.02");
        boss.GetComponent<Health>().Damage(new Damage(1000), null);
        // After the delay the boss camera glides back to the main one's size, then hides.
        Do("wait 2");
        Assert.Equal("Boss Camera", Program.ActiveCamera().name);
        Assert.InRange(Program.ActiveCamera().orthographicSize, 5.5f, 8.5f);
        Do("wait 6");
        Assert.Empty(All<Boss>());
        Assert.Equal("Main Camera", Program.ActiveCamera().name);
        Assert.True(Shown(One<WinPanel>()));
    }

    [Fact]
    public void Camera_FollowsThePlayer()
    {
        Do("move 1 0", "wait 1");

        Vector3 camera = One<PlayerCamera>().transform.position;
        Assert.InRange(PlayerAt.x - camera.x, 0, 1);
        Assert.Equal(-10, camera.z);
    }

    [Fact]
    public void SceneFlow_PortalFadesOutLoadsTheBossSceneAndFadesIn()
    {
        var screen = One<TransitionScreen>();
        Do("wait 1.1");
        Assert.False(screen.IsVisible);

        Player.transform.position = new Vector3(43, 0);
        Do("wait 0.1");
        Assert.True(screen.IsInProgress);
        Do("wait 1");
        Assert.Equal(Scenes.Boss, EngineHost.ActiveScene);
        Assert.True(screen.IsVisible);
        Do("wait 1.1");
        Assert.False(screen.IsVisible);
    }

    [Fact]
    public void Saving_CarriesHealthAndDodgesAcrossLoadsClearsThemOnDeathAndKeepsTheTutorial()
    {
        Player.Health.Damage(new Damage(40), null);
        Player.Inventory.AddDodge();
        Player.Inventory.AddDodge();
        One<SceneManager>().LoadLevel(Scenes.Boss);
        Do("wait 1.1");
        Assert.Equal(Scenes.Boss, EngineHost.ActiveScene);
        Assert.Equal(60, Player.Health.Current);
        Assert.Equal(2, Player.Inventory.DodgeCount);

        Player.Health.Damage(new Damage(100), null);
        Do("click Respawn", "wait 1.1");

        Assert.Equal(Scenes.Level, EngineHost.ActiveScene);
        Assert.Equal(100, Player.Health.Current);
        Assert.Equal(0, Player.Inventory.DodgeCount);
        Assert.False(Shown(One<TutorialDialogueBox>()));
    }

    [Fact]
    public void Tutorial_DialoguePausesUntilApprovedThenThePanelClosesAndPassesIt()
    {
        PlayerPrefs.DeleteAll();
        Scenes.Start(7);
        Do("move 1 0", "wait 1");
        Assert.True(Shown(One<TutorialDialogueBox>()));
        Assert.Equal(-8, PlayerAt.x);

        Do("click Approve");
        Assert.True(Shown(One<TutorialPanel>()));
        Assert.Equal(0, Time.timeScale);

        Do("click Close", "wait 1");
        Assert.False(Shown(One<TutorialPanel>()));
        Assert.True(PlayerAt.x > -8);

        Scenes.Start(7);
        Assert.False(Shown(One<TutorialDialogueBox>()));
    }

    [Fact]
    public void Torch_FlickersAlongItsCurveInALoop()
    {
        var light = One<Light2D>();
        Do("wait 0.5");
        Assert.Equal(1.2f, light.intensity, 2);
        Do("wait 0.7");
        Assert.Equal(0.96f, light.intensity, 2);
    }
}
