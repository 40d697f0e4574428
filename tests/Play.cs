using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Starts the app as a player's phone does: the example's scenes on the engine stand-in, with
/// PlayerPrefs in a file of the tests' own. Commands are the example's.
/// </summary>
static class Play
{
    static Play()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".prefs"));
        Scenes.Register();
    }

    /// <summary>A first start ever: empty PlayerPrefs plus the given ones, then scene 0, run for the given seconds.</summary>
    public static GameManager Fresh(float seconds = 4f, params (string key, object value)[] prefs)
    {
        PlayerPrefs.DeleteAll();
        foreach (var (key, value) in prefs)
        {
            if (value is int i) PlayerPrefs.SetInt(key, i); else PlayerPrefs.SetString(key, (string)value);
        }
        PlayerPrefs.Save();
        return Start(seconds);
    }

    /// <summary>Quits the app (saving PlayerPrefs) and starts it again from scene 0.</summary>
    public static GameManager Restart(float seconds = 4f)
    {
        Host.Quit();
        return Start(seconds);
    }

    static GameManager Start(float seconds)
    {
        Host.Reset();
        ResetStatics();
        PlayerPrefs.Reload();
        SceneManager.LoadScene(0);
        Host.Step();
        Host.Run(seconds);
        return Game;
    }

    /// <summary>
    /// The scripts' static fields as a new process has them, read before any script runs. A static
    /// constructor runs once per process (invoking it again does nothing), so its values are kept.
    /// </summary>
    static readonly (FieldInfo field, object value)[] initialStatics = typeof(GameManager).Assembly.GetTypes()
        .Where(t => t.Namespace == null && !t.IsGenericTypeDefinition && !t.Name.Contains("<"))
        .SelectMany(t =>
        {
            RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            return t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly);
        })
        .Select(f => (f, f.GetValue(null))).ToArray();

    /// <summary>A new process: the scripts' static fields back to their initial values.</summary>
    static void ResetStatics()
    {
        foreach (var (field, value) in initialStatics) field.SetValue(null, value);
        IronSource.Agent.Reset();
    }

    public static GameManager Game => UnityEngine.Object.FindObjectOfType<GameManager>();

    /// <summary>Runs the example's commands, as typed.</summary>
    public static void Do(params string[] commands)
    {
        foreach (string c in commands) Program.Execute(c);
    }

    public static void Wait(float seconds) => Host.Run(seconds);

    public static T Find<T>(string name) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>(true).First(c => c.name == name);

    /// <summary>The text of the named Text object.</summary>
    public static string Text(string name) => Find<Text>(name).text;

    /// <summary>Every enabled, active text on screen, as the example's show command prints them.</summary>
    public static string Screen() => string.Join("\n", UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text != "").Select(t => t.name + ": " + t.text));

    public static bool Active(string name) => UnityEngine.Object.FindObjectsOfType<Transform>(true).Any(t => t.name == name && t.gameObject.activeInHierarchy);
}
