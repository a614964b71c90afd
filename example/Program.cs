/*
 * Main passes each input line to Command, which turns the words into calls on EngineHost's input
 * setters, its frame runner or a button's onClick. Command returns text only for a state query or
 * an error. State looks up the live objects by type each time it runs and joins one key=value
 * field per fact into a single line, so every value reflects the frame the last wait ended on.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Object = UnityEngine.Object;

/// <summary>
/// The start: does the host's part. Loads the scenes, then reads one command a line on standard
/// input as the player's keyboard and mouse, runs frames on `wait` and prints what the screen shows
/// on `state`. The first argument seeds Random.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // Without an argument the seed comes from the tick count, so runs differ. A non-numeric
        // argument makes int.Parse throw before any scene is built.
        Scenes.Start(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
        string line;
        // The loop stops at end of input, or once the engine has set QuitRequested, which is
        // checked before each read.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string answer = Command(line);
            if (answer != null)
                Console.WriteLine(answer);
        }
        return 0;
    }

    public static string Command(string line)
    {
        // Extra spaces are dropped, so a blank line gives no words, FirstOrDefault returns null
        // and nothing is printed.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Invariant culture makes "0.5" parse the same on every locale. A missing argument throws.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words.FirstOrDefault())
        {
            case null:
                return null;
            case "move":
                // Axes keep their value until the next move, so "move 1 0" keeps the player moving
                // right through later waits.
                EngineHost.SetAxis("Horizontal", Number(1));
                EngineHost.SetAxis("Vertical", Number(2));
                return null;
            case "aim":
                // Aim takes world coordinates, and the camera turns them into the screen position
                // the mouse would have over that point.
                EngineHost.SetMousePosition(ActiveCamera().WorldToScreenPoint(new Vector3(Number(1), Number(2))));
                return null;
            case "fire":
                EngineHost.SetMouseButton(0, words[1] == "on");
                return null;
            case "roll":
                EngineHost.PressKey(KeyCode.Space);
                return null;
            case "click":
                // FindObjectsOfType skips inactive objects, so a button inside a hidden panel is
                // reported as not shown.
                Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == words[1]);
                button?.onClick.Invoke();
                return button == null ? $"no button {words[1]} is shown" : null;
            case "wait":
                EngineHost.RunSeconds(Number(1));
                return null;
            case "state":
                return State();
            default:
                return $"unknown command {words[0]}";
        }
    }

    public static Camera ActiveCamera() => Object.FindObjectsOfType<Camera>().Last(c => c.enabled);

    public static string State()
    {
        Player player = Object.FindObjectsOfType<Player>().First();
        // A panel counts as shown when its first child is active; the scene builder makes that
        // child the inactive "Panel" that holds the buttons.
        string[] panels = Object.FindObjectsOfType<MonoBehaviour>()
            .Where(p => (p is DialogueBox || p is TutorialPanel || p is RespawnPanel || p is WinPanel) && p.transform.GetChild(0).gameObject.activeSelf)
            .Select(p => p is DialogueBox ? "dialogue" : p is TutorialPanel ? "tutorial" : p is RespawnPanel ? "respawn" : "win").ToArray();
        Animator[] doors = Object.FindObjectsOfType<RoomDoor>().Select(d => d.GetComponent<Animator>()).ToArray();
        Animator[] chests = Object.FindObjectsOfType<Chest>(true).Select(c => c.GetComponent<Animator>()).ToArray();
        Boss boss = Object.FindObjectsOfType<Boss>().FirstOrDefault();
        Vector3[] enemies = Object.FindObjectsOfType<EnemyMovement>().Select(e => e.transform.position).ToArray();
        return string.Join(" ",
            $"scene={EngineHost.ActiveScene}",
            $"time={Time.time:F2}",
            $"player=({player.transform.position.x:F2},{player.transform.position.y:F2})",
            $"health={player.Health.Current:0.#}",
            $"bar={Object.FindObjectsOfType<HealthBar>().First().transform.GetChild(0).GetComponent<Image>().fillAmount:F2}",
            $"dodges={player.Inventory.DodgeCount}",
            $"rolls={Object.FindObjectsOfType<PlayerRollCount>().First().GetComponent<TextMeshProUGUI>().text}",
            $"panels={(panels.Length == 0 ? "none" : string.Join(",", panels))}",
            $"transition={(Object.FindObjectsOfType<TransitionScreen>().First().IsVisible ? "shown" : "hidden")}",
            $"enemies={enemies.Length}{string.Concat(enemies.Select((e, i) => $"{(i == 0 ? ":" : ";")}{e.x:F1},{e.y:F1}"))}",
            $"bullets={Object.FindObjectsOfType<Bullet>().Length}",
            $"doors={doors.Count(d => d.GetBool("IsOpened"))}/{doors.Length}open",
            $"chests={chests.Count(c => c.GetBool("Open"))}/{chests.Length}opened",
            $"pickups={Object.FindObjectsOfType<Pickupable>().Length}",
            $"boss={(boss == null ? "none" : boss.GetComponent<Health>().Current.ToString("0.#"))}",
            $"camera={ActiveCamera().name}");
    }
}
