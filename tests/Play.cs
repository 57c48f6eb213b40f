/*
 * Starts the game from a seeded scene and steps it at 60 frames a second for the tests. The
 * constructor clears the event bus's handlers, resets the difficulty to 0, seeds
 * UnityEngine.Random with 1 and listens to the log before building, so each test starts from the
 * same state, and it runs one frame. Helpers read private fields and call private methods by
 * reflection. Tests run one at a time because they share static state such as Eventbus.Instance
 * and Difficulty.Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the example starts it, from an empty event bus. Disposing fails the test if a
/// frame logged an exception or error.
/// </summary>
public sealed class Play : IDisposable
{
    public readonly SceneBuilder.GameScene scene;
    private readonly List<string> exceptions = new List<string>();

    public Play(string seed = "test", int players = 1, bool challenge = false)
    {
        ((IDictionary)Field(Eventbus.Instance, "handlers")).Clear();
        Difficulty.Instance.SetDifficulty(0);
        UnityEngine.Random.InitState(1);
        // Subscribing before the scene is built means errors logged while building are caught as
        // well.
        Application.logMessageReceived += OnLog;
        scene = SceneBuilder.Build(seed, players, challenge);
        Frames(1);
    }

    private void OnLog(string message, string stackTrace, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error) exceptions.Add(message + "\n" + stackTrace);
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++) EngineHost.Frame(1 / 60f);
    }

    /// <summary>
    /// Fractions of a frame are dropped, so 0.5 seconds is 30 frames and 0.51 seconds is also 30.
    /// </summary>
    public void Seconds(float seconds) => Frames((int)(seconds * 60));

    /// <summary>
    /// Sorting by player number makes index i the car of player i.
    /// </summary>
    public List<CarBehavior> Players =>
        UnityEngine.Object.FindObjectsOfType<CarBehavior>().OrderBy(car => car.GetPlayerNumber()).ToList();

    public List<AICarBehavior> Opponents => UnityEngine.Object.FindObjectsOfType<AICarBehavior>().ToList();

    public AICarBehavior Opponent(string name) => Opponents.First(car => car.name.StartsWith(name));

    public int UnderEnvObject(string tag)
    {
        var env = scene.environment.EnvObject.transform;
        // Only direct children of EnvObject with that tag are counted.
        return Enumerable.Range(0, env.childCount).Count(i => env.GetChild(i).gameObject.tag == tag);
    }

    public static void Drive(CarBehavior car, float throttle, float steering)
    {
        EngineHost.SetAxis("Vertical" + car.GetPlayerNumber(), throttle);
        EngineHost.SetAxis("Horizontal" + car.GetPlayerNumber(), steering);
    }

    public static GameObject Box(string tag, Vector3 position)
    {
        var box = GameObject.CreatePrimitive(PrimitiveType.Cube);
        box.tag = tag;
        box.transform.position = position;
        return box;
    }

    /// <summary>Reads a private field, as the inspector shows it.</summary>
    public static object Field(object target, string name)
    {
        // GetField does not return private fields declared on a base class, so the loop walks up
        // the type hierarchy until a type declares the field. It throws MissingFieldException if
        // none does.
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (field != null) return field.GetValue(target);
        }
        throw new MissingFieldException(name);
    }

    public static object Call(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        // The handler is removed before asserting, so a failed assertion still leaves no listener
        // behind for the next test.
        Assert.Empty(exceptions);
    }
}
