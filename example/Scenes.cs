/*
 * Start registers a builder per scene name in EngineHost.Scenes and hands the project builder and
 * the first scene to the engine, after seeding Random. Every builder makes GameObjects with Make
 * and components with Add, which fills private fields by name through reflection via Data and
 * Field. Both scenes begin with BuildCommon, which makes the player, camera, save system and
 * shared UI, and returns the pieces each scene wires further. Templates for bullets, enemies, loot
 * and rooms are built like scene objects and then taken out of the world by Prefab or MakePrefab,
 * so they only act once copied.
 */
using System;
using System.Linq;
using System.Reflection;
using Pathfinding;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Zenject;
using TMPro;

/// <summary>
/// The host's scenes, built in code as the editor would lay them out: the kept project context,
/// "Level" (first and main) and "Boss". Fields are set as the inspector would set them.
/// </summary>
public static class Scenes
{
    public const string Level = "Level", Boss = "Boss";
    /// <summary>
    /// The player's root is put on this layer and the boss laser is given the same number, so the
    /// two must agree.
    /// </summary>
    public const int PlayerLayer = 7;

    public static void Start(int seed)
    {
        // Seeded before any builder runs, so everything random while scenes are built follows the
        // seed.
        UnityEngine.Random.InitState(seed);
        EngineHost.Scenes[Level] = BuildLevel;
        EngineHost.Scenes[Boss] = BuildBoss;
        EngineHost.Start(BuildProject, Level);
    }

    private static void BuildProject()
    {
        var context = Make("ProjectContext");
        var projectContext = context.Add<ProjectContext>();
        var image = Make("TransitionScreen", context).Add<Image>();
        var transition = image.gameObject.Add<TransitionScreen>("_image", image);
        var sceneManager = Make("SceneManager", context).Add<SceneManager>("_transitionScreen", transition, "_mainScene", Level);
        projectContext.Installers.Add(context.Add<ProjectMonoInstaller>("_sceneManager", sceneManager));
    }

    private static void BuildLevel()
    {
        var (save, _, _) = BuildCommon(-8, 0);

        var dialogue = Make("TutorialDialogueBox");
        // Buttons come back in the order of the names, so answers[0] is Approve and answers[1] is
        // Decline.
        var dialogueBox = Panel(dialogue, out Button[] answers, "Approve", "Decline");
        var tutorial = Make("TutorialPanel");
        var tutorialPanel = tutorial.Add<TutorialPanel>("_panel", Panel(tutorial, out Button[] close, "Close"));
        var tutorialBox = dialogue.Add<TutorialDialogueBox>("_dialogueBox", dialogueBox, "_approveButton", answers[0], "_declineButton", answers[1]);
        // Approve opens the tutorial. Decline and Close both mark the tutorial passed on the save
        // system, and Close also hides the panel.
        tutorialBox.OnApprove.AddListener(tutorialPanel.Show);
        tutorialBox.OnDecline.AddListener(save.PassTutorial);
        close[0].onClick.AddListener(tutorialPanel.Hide);
        close[0].onClick.AddListener(save.PassTutorial);

        // The start area's walls end at x 0 and the portal area's walls begin at x 40. Two 20-wide
        // rooms centred at 10 and 30 (a start of 10 stepped by the generator's part length of 20)
        // would close that gap exactly.
        Wall(null, -7, 5.5f, 14, 1);
        Wall(null, -7, -5.5f, 14, 1);
        Wall(null, -14.5f, 0, 1, 12);
        Wall(null, 44, 5.5f, 8, 1);
        Wall(null, 44, -5.5f, 8, 1);
        Wall(null, 48.5f, 0, 1, 12);
        Box(Make("Crate", null, -4, 2), 1, 1).gameObject.Add<BreakOnDamage>("_minDamage", 1f);
        HealPotion(null, -4, -2);
        PotionOfEvasion(null, -2, -2);
        var torch = Make("Torch", null, -10, 4);
        torch.Add<Torch>("_light2D", torch.Add<Light2D>(), "_torchIntensity",
            new AnimationCurve(new Keyframe(0, 0.8f), new Keyframe(0.5f, 1.2f), new Keyframe(1, 0.8f)));

        // With unit nodes, a 64 by 14 grid centred at x 17 spans x -15 to 49 and y -7 to 7. That
        // covers every wall, from x -14.5 to 48.5 and at y ±5.5.
        var astar = Make("Pathfinding").Add<AstarPath>();
        GridGraph grid = astar.data.gridGraph;
        grid.width = 64;
        grid.depth = 14;
        grid.center = new Vector3(17, 0);
        var rooms = Make("Rooms");

        // Enemy bullets, the spawn mark, loot and enemies are built in place and then turned into
        // prefabs, so they never act themselves and serve only as originals.
        var bullet = Prefab(Bullet("EnemyBullet", 10, 3));
        var mark = EngineHost.MakePrefab(Make("SpawnMark"));
        var loot = new Pickupable[] { Prefab(HealPotion(null, 0, 0)), Prefab(PotionOfEvasion(null, 0, 0)) };
        var enemies = new[] { Prefab(Enemy<EnemyCombat>(bullet)), Prefab(Enemy<EnemyFocusCombat>(bullet)), Prefab(Enemy<EnemyRandomCombat>(bullet)) };
        // There is one room prefab per enemy kind: each room's first wave holds only its own kind,
        // and its second wave all three kinds.
        var roomPrefabs = enemies.Select(e => EngineHost.MakePrefab(Room(e, enemies, mark, loot))).ToList();
        Make("LevelGenerator").Add<LevelGenerator>("_prefabs", roomPrefabs, "_path", astar, "_parent", rooms.transform,
            "_startPosition", 10f, "_partLength", 20f, "_partsCount", 2f);
        Make("EnemyGridBuilder").Add<EnemyGridBuilder>("_maxJumpDistance", 12f);

        var portal = Make("Portal", null, 44, 0);
        portal.Add<Portal>("_nextLevelName", Boss, "_trigger", Trigger(portal, 2, 10));
    }

    private static void BuildBoss()
    {
        // The player starts at (0, -7), below the boss's enter trigger.
        var (_, playerCamera, win) = BuildCommon(0, -7);
        Wall(null, 0, 8.5f, 22, 1);
        Wall(null, 0, -8.5f, 22, 1);
        Wall(null, -10.5f, 0, 1, 18);
        Wall(null, 10.5f, 0, 1, 18);
        // An orthographic size of 9 shows 18 units of height, enough for the 16-unit arena plus
        // its walls. The camera starts inactive and is handed to BossRoom next to the player's
        // camera.
        var bossCamera = Make("Boss Camera", null, 0, 0, -10).Add<Camera>("orthographicSize", 9f);
        bossCamera.gameObject.SetActive(false);

        var boss = Make("Boss", null, 0, 4);
        Box(boss, 2, 2);
        var animator = boss.Add<Animator>();
        var health = boss.Add<Health>("_maxHealth", 200f);
        var laser = Make("Laser", boss);
        var line = laser.Add<LineRenderer>("_enabled", false);
        var parts = new[] { "Start", "Middle", "End" }.Select(n => Make(n, laser).transform).ToArray();
        var bullet = Prefab(Bullet("BossBullet", 15, 4));
        var directional = Make("Directional", boss).Add<BulletInstancer>("_prefab", bullet, "_owner", health, "_speed", 8f);
        var circle = Make("Circle", boss);
        boss.Add<Boss>("_laser", laser.Add<Laser>("_owner", health, "_damage", new Damage(20), "_playerLayer", PlayerLayer, "_lineRenderer", line,
                "_start", parts[0], "_middle", parts[1], "_end", parts[2]),
            "_laserDelay", 0.5f, "_laserReload", 1f, "_laserTime", 2f, "_laserSpeedInAngles", 30f,
            "_directionalAttack", directional, "_directionalDelay", 0.3f, "_directionalReload", 1f,
            "_circleAttack", Ring(circle, health, "CircleBullet", 1.5f),
            "_circleCount", 3, "_circleDelay", 0.3f, "_circleReload", 1f, "_health", health, "_spawnDelay", 1f, "_destroyDelay", 1f,
            "_animator", animator, "_laserStart", "LaserStart", "_laserEnd", "LaserEnd", "_die", "Die",
            "_attackCircle", "AttackCircle", "_attackLeft", "AttackLeft", "_attackRight", "AttackRight");
        // The boss stays inactive, so none of its scripts wake, until the enter trigger's listener
        // below activates it.
        boss.SetActive(false);

        var room = Make("BossRoom");
        // The trigger is 20 by 13 around y 1.5, covering y -5 to 8, so the player starting at y -7
        // is outside it and must walk in.
        var enter = Trigger(Make("Enter", room, 0, 1.5f), 20, 13);
        room.Add<BossRoom>("_enterTrigger", enter, "_bossHealth", health, "_playerCamera", playerCamera, "_bossCamera", bossCamera, "_switchDelay", 1f);
        enter.OnEnter.AddListener(() => boss.SetActive(true));
        // Killing the boss shows the win panel that BuildCommon returned.
        health.OnDie.AddListener(win.Show);
    }

    /// <summary>SceneContext first, then the player, camera, save system and the UI both scenes share.</summary>
    private static (SaveSystem, PlayerCamera, WinPanel) BuildCommon(float x, float y)
    {
        var context = Make("SceneContext");
        var sceneContext = context.Add<SceneContext>();

        var root = Make("Player", null, x, y);
        root.layer = PlayerLayer;
        var body = root.Add<Rigidbody2D>();
        Box(root, 0.8f, 0.8f);
        var animator = root.Add<Animator>();
        var health = root.Add<Health>("_rigidbody", body, "_maxHealth", 100f);
        var inventory = root.Add<PlayerInventory>();
        var model = Make("Model", root);
        var holder = Make("WeaponHolder", model);
        var gun = Make("Gun", holder, 0.5f, 0);
        // The camera starts over the player and 10 units back on z, so the z 0 plane lies in front
        // of it.
        var camera = Make("Main Camera", null, x, y, -10).Add<Camera>();
        // Player bullets deal 10 damage, live 1.5 seconds and fly at 15; the player's Health is
        // their owner.
        var instancer = gun.Add<BulletInstancer>("_prefab", Prefab(Bullet("Bullet", 10, 1.5f)), "_owner", health, "_speed", 15f);
        var weapon = gun.Add<Weapon>("_attackSpeed", 4f, "_rotateToTarget", true, "_bulletInstancer", instancer);
        var weaponHolder = holder.Add<WeaponHolder>("_camera", camera, "_holder", holder.transform, "_weapon", weapon);
        var movement = root.Add<PlayerMovement>("_speed", 5f, "_rollSpeed", 12f, "_rollTime", 0.3f, "_camera", camera, "_model", model.transform);
        var player = root.Add<Player>("_playerMovement", movement, "_weaponHolder", weaponHolder, "_playerInventory", inventory, "_health", health);
        root.Add<PlayerAnimator>("_playerMovement", movement, "_playerHealth", health, "_rigidbody", body, "_animator", animator,
            "_takeDamage", "TakeDamage", "_roll", "Roll", "_death", "Death", "_speed", "Speed");
        var playerCamera = camera.gameObject.Add<PlayerCamera>("_player", player, "_smoothTime", 0.1f);

        var save = Make("SaveSystem").Add<SaveSystem>();
        // The installer receives the player and the save system and is registered on the
        // SceneContext made first.
        sceneContext.Installers.Add(context.Add<SceneMonoInstaller>("_player", player, "_saveSystem", save));

        var bar = Make("HealthBar");
        // The fill Image is the bar's first child, which is where Program.State reads the fill
        // amount.
        bar.Add<HealthBar>("_hpValue", Make("Fill", bar).Add<Image>(), "_health", health);
        var count = Make("RollCount");
        // The count text sits on the same object as PlayerRollCount, which is where Program.State
        // reads it.
        count.Add<PlayerRollCount>("_count", count.Add<TextMeshProUGUI>());
        var respawn = Make("RespawnPanel");
        // Buttons are Respawn then Quit, matching the indices passed next.
        respawn.Add<RespawnPanel>("_panel", Panel(respawn, out Button[] respawnButtons, "Respawn", "Quit"),
            "_respawnButton", respawnButtons[0], "_quitButton", respawnButtons[1]);
        var win = Make("WinPanel");
        var winPanel = win.Add<WinPanel>("_delay", 1f, "_panel", Panel(win, out Button[] winButtons, "Restart", "Quit"),
            "_restartButton", winButtons[0], "_quitButton", winButtons[1]);
        return (save, playerCamera, winPanel);
    }

    private static GameObject Room(EnemyMovement kind, EnemyMovement[] all, GameObject mark, Pickupable[] loot)
    {
        // The room is named after the enemy prefab, for example "Room EnemyFocusCombat".
        var room = Make("Room " + kind.name);
        // Rooms have only top and bottom walls; their ends at x ±10 are the doors.
        Wall(room, 0, 5.5f, 20, 1);
        Wall(room, 0, -5.5f, 20, 1);
        foreach (float x in new[] { -10f, 10f })
        {
            var door = Make("Door", room, x, 0);
            var animator = door.Add<Animator>();
            // Doors start with IsOpened true, so a new room counts as open in Program.State.
            animator.SetBool("IsOpened", true);
            door.Add<RoomDoor>("_animator", animator, "_isOpenedParam", "IsOpened");
        }
        var spawner = Make("Spawner", room).Add<EnemySpawner>("_enemySpawnMark", mark, "_enemySpawnDelay", 0.5f);
        // The first wave uses the first two points, (3, 3) and (3, -3); the second wave uses all
        // three.
        var points = new[] { (3f, 3f), (3f, -3f), (7f, 0f) }.Select(p => Make("SpawnPoint", room, p.Item1, p.Item2).transform).ToArray();
        var chestObject = Make("Chest", room, 7, 0);
        var chest = chestObject.Add<Chest>("_lootPrefabs", loot, "_animator", chestObject.Add<Animator>(), "_openParam", "Open");
        // The chest starts inactive and is handed to the room as its loot chest, which is why
        // Program.State counts inactive chests too.
        chestObject.SetActive(false);
        // The enter trigger, 2 by 10 at x -7, sits just inside the left door at x -10.
        room.Add<WavesRoom>("_enterTrigger", Trigger(Make("Enter", room, -7, 0), 2, 10), "_spawner", spawner, "_lootChest", chest, "_waves", new[]
        {
            Data(new EnemyWaveData(), "_spawnPoints", points.Take(2).ToArray(), "_enemies", new[] { kind }),
            Data(new EnemyWaveData(), "_spawnPoints", points, "_enemies", all),
        });
        return room;
    }

    private static EnemyMovement Enemy<T>(Bullet bullet) where T : EnemyCombat
    {
        var enemy = Make(typeof(T).Name);
        var body = enemy.Add<Rigidbody2D>();
        Box(enemy, 0.8f, 0.8f);
        // A solid 0.8 box handles collisions, and a larger 1.2 trigger box surrounds it.
        Box(enemy, 1.2f, 1.2f, true);
        var animator = enemy.Add<Animator>();
        var health = enemy.Add<Health>("_rigidbody", body, "_maxHealth", 30f);
        var gun = Make("Gun", enemy);
        // The plain kind does not aim, so it fires a ring.
        var instancer = typeof(T) == typeof(EnemyCombat) ? Ring(gun, health, "EnemyBullet", 0.6f)
            : gun.Add<BulletInstancer>("_prefab", bullet, "_owner", health, "_speed", 6f);
        var touch = Data(new Damage(10), "_isDirectional", true, "_force", new Vector3(50, 0));
        var combat = enemy.Add<T>("_animator", animator, "_attackTrigger", "Attack", "_attackTime", 0.3f, "_bulletInstancer", instancer,
            "_enemyHealth", health, "_touchDamage", touch, "_attackDistance", 6f, "_attackDelay", 1f);
        // Only the aiming kinds get _attacksCount. Data resolves the field on combat's runtime
        // type and searches its base types too.
        if (typeof(T) != typeof(EnemyCombat))
            Data(combat, "_attacksCount", 3);
        return enemy.Add<EnemyMovement>("_seeker", enemy.Add<Seeker>(), "_animator", animator, "_rigidbody2D", body, "_enemyCombat", combat,
            "_nextWaypointDistance", 0.5f, "_speed", 3f, "_dieParameter", "Die", "_takeDamageParameter", "TakeDamage", "_moveParameter", "Move");
    }

    /// <summary>A circle BulletInstancer through a ProjectileEmitterShape of eight templates facing out.</summary>
    private static BulletInstancer Ring(GameObject emitter, Health owner, string bullet, float radius)
    {
        var shape = emitter.Add<ProjectileEmitterShape>("_shapeTemplates", Enumerable.Range(0, 8).Select(i =>
        {
            var template = Bullet(bullet, 10, 3);
            template.transform.SetParent(emitter.transform);
            // Template i sits at angle i·45° on the circle: with radius 1.5, i = 2 gives (0, 1.5)
            // and i = 4 gives (-1.5, 0).
            template.transform.localPosition = Quaternion.Euler(0, 0, i * 45) * new Vector3(radius, 0);
            template.transform.localAngle = i * 45;
            return template;
        }).ToList());
        return emitter.Add<BulletInstancer>("_owner", owner, "_speed", 6f, "_emitterShape", true, "_projectileEmitterShape", shape);
    }

    private static Bullet Bullet(string name, float damage, float lifetime)
    {
        var bullet = Make(name);
        var body = bullet.Add<Rigidbody2D>();
        Box(bullet, 0.3f, 0.3f);
        return bullet.Add<Bullet>("_damage", new Damage(damage), "_rigidbody", body, "_animator", bullet.Add<Animator>(),
            "_lifetime", lifetime, "_detroyParam", "Destroy", "_detroyDelay", 0.2f);
    }

    private static HealPotion HealPotion(GameObject parent, float x, float y)
    {
        var potion = Make("HealPotion", parent, x, y);
        Box(potion, 0.8f, 0.8f, true);
        return potion.Add<HealPotion>("_healValue", 30f);
    }

    private static PotionOfEvasion PotionOfEvasion(GameObject parent, float x, float y)
    {
        var potion = Make("PotionOfEvasion", parent, x, y);
        Box(potion, 0.8f, 0.8f, true);
        return potion.Add<PotionOfEvasion>();
    }

    /// <summary>An inactive "Panel" child holding the named buttons.</summary>
    private static GameObject Panel(GameObject parent, out Button[] buttons, params string[] names)
    {
        var panel = Make("Panel", parent);
        buttons = names.Select(n => Make(n, panel).Add<Button>()).ToArray();
        // The panel is deactivated after its buttons are made, so panels start hidden.
        // Program.State reads this child's active state as shown or not.
        panel.SetActive(false);
        return panel;
    }

    private static void Wall(GameObject parent, float x, float y, float width, float height) => Box(Make("Wall", parent, x, y), width, height);

    private static Trigger Trigger(GameObject go, float width, float height)
    {
        Box(go, width, height, true);
        return go.Add<Trigger>();
    }

    private static BoxCollider2D Box(GameObject go, float width, float height, bool trigger = false) =>
        go.Add<BoxCollider2D>("size", new Vector2(width, height), "isTrigger", trigger);

    /// <summary>
    /// Returns the same component, so the call can wrap a builder, as in Prefab(Bullet(...)).
    /// </summary>
    private static T Prefab<T>(T component) where T : Component
    {
        EngineHost.MakePrefab(component.gameObject);
        return component;
    }

    private static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Fields are set right after AddComponent. Scripts are not woken until the whole scene is
    /// built, so every field is in place before Awake.
    /// </summary>
    private static T Add<T>(this GameObject go, params object[] fields) where T : Component => Data(go.AddComponent<T>(), fields);

    /// <summary>Sets fields by name, as the inspector does: pairs of name and value.</summary>
    public static T Data<T>(T target, params object[] fields)
    {
        // Fields alternate name and value, so an odd count leaves the last name without a value
        // and fields[i + 1] throws.
        for (int i = 0; i < fields.Length; i += 2)
            Field(target.GetType(), (string)fields[i]).SetValue(target, fields[i + 1]);
        return target;
    }

    public static FieldInfo Field(Type type, string name) =>
        type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) ?? Field(type.BaseType, name);
}
