// The host: registers the scene builders, loads scene 0, runs frames and turns the commands read
// from standard input (one a line) into what a player and the device do: wait S, tap OBJECT METHOD
// [ARG], edit OBJECT TEXT, press X Y, drag X Y, release, pause, resume, show, prefs, quit. A tap or
// an edit reaches only an object that is active in the scene (as a button can only be pressed while
// it shows) and is handled within a frame, which then runs; show prints the active, enabled, non-empty
// texts as "name: text".
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        Host.Step();
        bool any = false;
        for (string line; (line = Console.ReadLine()) != null;)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#")) continue;
            any = true;
            if (!Execute(line)) break;
        }
        if (!any) Host.Run(3);
        Host.Quit();
        if (Host.Errors.Count > 0) Console.Error.WriteLine(Host.Errors.Count + " script exception(s)");
    }

    /// <summary>Runs one command; false for quit.</summary>
    public static bool Execute(string line)
    {
        string[] w = line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        switch (w[0])
        {
            case "wait": Host.Run(F(1)); break;
            case "tap": Tap(w[1], w[2], w.Length > 3 ? w[3] : null); Host.Step(); break;
            case "edit":
                var field = Named(w[1]).Select(t => t.GetComponent<InputField>()).FirstOrDefault(f => f != null);
                string text = line.Split(' ', 3).Length > 2 ? line.Split(' ', 3)[2] : "";
                if (field == null) Console.WriteLine("edit: no active input field " + w[1]);
                else { field.text = text; field.onEndEdit.Invoke(text); }
                Host.Step();
                break;
            case "press": Host.Press(F(1), F(2)); break;
            case "drag": Host.Drag(F(1), F(2)); break;
            case "release": Host.Release(); break;
            case "pause": Host.Pause(true); break;
            case "resume": Host.Pause(false); break;
            case "show":
                Console.WriteLine("-- screen at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s");
                foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
                    if (t.enabled && t.text != "") Console.WriteLine(t.name + ": " + t.text.Replace("\n", "\\n"));
                break;
            case "prefs":
                foreach (var kv in PlayerPrefs.All) Console.WriteLine(kv.Key + " = " + Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
                break;
            case "quit": return false;
            default: Console.WriteLine("unknown command: " + line); break;
        }
        return true;
    }

    static Transform[] Named(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name).ToArray();

    /// <summary>
    /// What a UI button's click does: calls the public method of the named active object's component that
    /// has it (an enabled one first), with the string argument if one is given.
    /// </summary>
    public static void Tap(string objectName, string method, string argument)
    {
        int args = argument == null ? 0 : 1;
        var target = Named(objectName).SelectMany(t => t.GetComponents<MonoBehaviour>())
            .Select(b => (b, m: b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null, args == 0 ? Type.EmptyTypes : new[] { typeof(string) }, null)))
            .Where(x => x.m != null).OrderBy(x => x.b.enabled ? 0 : 1).FirstOrDefault();
        if (target.m == null) { Console.WriteLine("tap: no active " + objectName + "." + method + "(" + (args == 0 ? "" : "string") + ")"); return; }
        try { target.m.Invoke(target.b, args == 0 ? null : new object[] { argument }); }
        catch (TargetInvocationException e)
        {
            Host.Errors.Add(e.InnerException);
            Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
        }
    }
}
