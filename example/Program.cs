using System.Collections.Generic;
using System.Linq;
using TrackGenerator;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: plays Unity's part. It builds the scene, runs the frames, feeds the players' axes
/// and keys, presses the UI's buttons and prints what the screen shows.
/// Arguments (the menu's choices): [seed|-] [player count 1..4] [challenge]
/// </summary>
public static class Program
{
    private static SceneBuilder.GameScene scene;

    public static void Main(string[] args)
    {
        string seed = args.Length > 0 && args[0] != "-" ? args[0] : "";
        int players = args.Length > 1 ? int.Parse(args[1]) : 1;
        bool challenge = args.Length > 2 && args[2] == "challenge";
        scene = SceneBuilder.Build(seed, players, challenge);

        Say($"start: seed '{seed}', {players} player(s), challenge mode {challenge}");
        EngineHost.Frame(1 / 60f);
        ShowTrack();
        ShowOpponents();

        Say("the players drive along the track, full lock at each corner (a drift), straight on between");
        Drive(8, FollowTrack);
        Say("a pickup is put on the track ahead of player 1");
        var first = Cars()[0];
        scene.pickup.transform.position = first.transform.position + first.GetComponent<Rigidbody>().velocity.normalized * 6;
        Drive(3, FollowTrack);
        ShowOpponents();

        Say("player 1 chases the nearest van (it spills oil), then the ambulance (it drops obstacles); the others chase player 1");
        for (int i = 0; i < 4; i++)
        {
            Drive(1.5f, car => Chase(car, car.GetPlayerNumber() > 0 ? Cars()[0].gameObject : Nearest(car, "Van")));
        }
        ShowOpponents();
        for (int i = 0; i < 4; i++)
        {
            Drive(1.5f, car => Chase(car, car.GetPlayerNumber() > 0 ? Cars()[0].gameObject : Nearest(car, "Ambulance")));
        }
        ShowOpponents();

        Say("the volume is set to -10 dB, as the options menu would; then Escape");
        scene.mixer.SetFloat("volume", -10);
        EngineHost.PressKey(KeyCode.Escape);
        Drive(1, FollowTrack);
        Say("Escape");
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame(1 / 60f);
        ShowScreen();
        Say("Escape, then the Continue button");
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame(1 / 60f);
        ShowScreen();
        scene.ui.Continue();
        Drive(1, FollowTrack);

        Say("the Finished button");
        scene.ui.Finished();
        Drive(1, FollowTrack);
        Say("Escape twice on the finished screen");
        for (int i = 0; i < 2; i++)
        {
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Frame(1 / 60f);
        }
        ShowScreen();
        Say("the Restart button");
        scene.ui.Restart();
        nextCorner.Clear();
        EngineHost.Frame(1 / 60f);
        ShowTrack();
        ShowOpponents();
        Drive(3, FollowTrack);
        ShowOpponents();

        Say("Escape, then the Menu button");
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame(1 / 60f);
        scene.ui.LoadMenu();
        EngineHost.Frame(1 / 60f);
        ShowScreen();
        Say($"scene asked for: {EngineHost.LoadedScene}, time scale {Time.timeScale}");
    }

    private static void Say(string text)
    {
        System.Console.WriteLine($"[{Time.time,6:F2}s] {text}");
    }

    private static List<CarBehavior> Cars() =>
        Object.FindObjectsOfType<CarBehavior>().OrderBy(car => car.GetPlayerNumber()).ToList();

    /// <summary>Feeds each player's axes (throttle, steering) every frame and shows the screen every second.</summary>
    private static void Drive(float seconds, System.Func<CarBehavior, (float throttle, float steering)> input)
    {
        for (int frame = 1; frame <= seconds * 60; frame++)
        {
            foreach (var car in Cars())
            {
                var (throttle, steering) = input(car);
                EngineHost.SetAxis("Vertical" + car.GetPlayerNumber(), throttle);
                EngineHost.SetAxis("Horizontal" + car.GetPlayerNumber(), steering);
            }
            EngineHost.Frame(1 / 60f);
            if (frame % 60 == 0)
            {
                ShowScreen();
            }
        }
    }

    private static readonly Dictionary<int, int> nextCorner = new Dictionary<int, int>();

    /// <summary>Drives round the hull's corners counter-clockwise, from the start line on.</summary>
    private static (float, float) FollowTrack(CarBehavior car)
    {
        var hull = scene.trackGenerator.GetHull();
        int player = car.GetPlayerNumber();
        if (!nextCorner.ContainsKey(player))
        {
            nextCorner[player] = hull.IndexOf(hull.OrderByDescending(line => line.GetLength()).First());
        }
        var corner = hull[nextCorner[player]].Last().Pos.AsVec3();
        if (Vector3.Distance(new Vector3(car.transform.position.x, 0, car.transform.position.z), corner) < 12)
        {
            nextCorner[player] = (nextCorner[player] + 1) % hull.Count;
        }
        var (_, steering) = Chase(car, corner);
        return (0.7f, steering);
    }

    /// <summary>Full throttle, steering toward the target as a player would.</summary>
    private static (float, float) Chase(CarBehavior car, Vector3 target)
    {
        var local = car.transform.InverseTransformPoint(target);
        return (1, Mathf.Clamp(local.x / 2, -1, 1));
    }

    private static (float, float) Chase(CarBehavior car, GameObject target) => Chase(car, target.transform.position);

    private static GameObject Nearest(CarBehavior car, string name) =>
        GameObject.FindGameObjectsWithTag(Constants.Tags.aiCar).Where(ai => ai.name.StartsWith(name))
            .OrderBy(ai => ai.GetDistance(car.gameObject)).First();

    private static void ShowScreen()
    {
        var pointTexts = GameObject.FindGameObjectWithTag(Constants.Tags.carPointCanvas).transform;
        var texts = Enumerable.Range(0, pointTexts.childCount).Select(i => pointTexts.GetChild(i).GetComponent<Text>())
            .Where(t => t).Select(t => $"{t.text.Replace("\n", " x")} #{ColorUtility.ToHtmlStringRGB(t.color)}");
        var totals = scene.scoreTexts.Where(t => t.gameObject.activeInHierarchy).Select(t => t.text);
        Say($"  points: [{string.Join(", ", texts)}]  totals: [{string.Join(", ", totals)}]");

        var cars = Cars().Select(c => $"P{c.GetPlayerNumber() + 1} {Ground(c.transform.position)}{(c.IsDrifting() ? " drifting" : "")}");
        Say($"  cars: {string.Join("; ", cars)}");
        var panels = new[] { scene.escapePanel, scene.finishedPanel }.Where(p => p.activeSelf).Select(p => p.name);
        var finished = scene.playerScores.Where(t => t.gameObject.activeInHierarchy).Select(t => t.text);
        scene.mixer.GetFloat("volume", out float volume);
        Say($"  camera: centre {Ground(scene.camFocus.transform.position)} fov {scene.vcam.m_Lens.FieldOfView:F1}  sounds played: "
            + $"{EngineHost.Played(scene.sound).Count}  panels: [{string.Join(", ", panels.Concat(finished))}]  time scale {Time.timeScale} volume {volume}");
    }

    private static void ShowTrack()
    {
        var hull = scene.trackGenerator.GetHull();
        Say($"track: seed {scene.trackGenerator.Seed?.ToString() ?? "none (random)"}, hull of {hull.Count} lines, total length {hull.Sum(l => l.GetLength()):F0}");
        foreach (var line in hull)
        {
            Say($"  hull line {line}, length {line.GetLength():F1}");
        }
        var borders = GameObject.FindGameObjectsWithTag(Constants.Tags.border);
        var ground = GameObject.FindGameObjectWithTag(Constants.Tags.track).GetComponent<MeshFilter>().mesh;
        Say($"  {borders.Count(b => b.GetComponent<BoxCollider>())} walls and {borders.Count(b => b.GetComponent<CapsuleCollider>())} posts tagged {Constants.Tags.border}, "
            + $"ground tagged {Constants.Tags.track} with {ground.triangles.Length / 3} triangles");
    }

    private static void ShowOpponents()
    {
        var ai = Object.FindObjectsOfType<AICarBehavior>();
        var env = scene.environment.EnvObject;
        var envChildren = Enumerable.Range(0, env.transform.childCount).Select(i => env.transform.GetChild(i).gameObject.tag).ToList();
        Say($"opponents: {ai.Length} ({ai.Count(a => a.name.StartsWith("Ambulance"))} ambulances), driving: {ai.Count(a => a.Play)}, "
            + $"hunting: {ai.Count(a => !a.enabled)}; under {env.name}: {envChildren.Count(t => t == Constants.Tags.obstacle)} obstacles, "
            + $"{envChildren.Count(t => t == Constants.Tags.oil)} oil; skid mark sections: {scene.skidmarks.Sections.Count}");
        Say("  " + string.Join("; ", ai.Select(a => $"{a.name.Replace("(Clone)", "")} {Ground(a.transform.position)}")));
    }

    private static string Ground(Vector3 p) => $"({p.x:F0}, {p.z:F0})";
}
