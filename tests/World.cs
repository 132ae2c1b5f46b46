using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The host's part for tests: the example's scene, saved data in a fresh folder, frames at 60 per second.</summary>
public static class World
{
    public const float Frame = 1 / 60f;

    /// <summary>A fresh scene with its first frame run (data loaded), saved data starting from defaults.</summary>
    public static GameManager Build()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        typeof(ForeverDataHolder).GetField("_foreverData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        GameManager.IsPause = false;
        var gm = Scene.Build();
        Run(Frame);
        return gm;
    }

    /// <summary>Build, then RestartGame as the menu does, and run until the player stands ready.</summary>
    public static GameManager StartRound(float seconds = 1.6f)
    {
        var gm = Build();
        gm.RestartGame();
        Run(seconds);
        return gm;
    }

    public static void Run(float seconds)
    {
        for (int i = 0; i < (int)Math.Round(seconds / Frame); i++)
        {
            EngineHost.Step(Frame);
        }
    }

    /// <summary>The T components now under the game container.</summary>
    public static T[] All<T>() => GameManager.Instance.GameContainer.GetComponentsInChildren<T>();

    /// <summary>Errors and exceptions logged while the action runs, each as "Type:message".</summary>
    public static List<string> Errors(Action run)
    {
        var logs = new List<string>();
        Application.LogCallback log = (m, s, t) => { if (t == LogType.Error || t == LogType.Exception) logs.Add(t + ":" + m); };
        Application.logMessageReceived += log;
        try { run(); }
        finally { Application.logMessageReceived -= log; }
        return logs;
    }

    public static void Press(float x, float y)
    {
        var cam = UICamera.currentCamera;
        UICamera.lastTouchPosition = new Vector2(x + cam.pixelWidth / 2, y + cam.pixelHeight / 2);
        Input.SetKey(KeyCode.Mouse0, true);
    }

    public static void Release()
    {
        Input.SetKey(KeyCode.Mouse0, false);
    }
}
