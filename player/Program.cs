// The start: does the engine's part of a run on the stand-in and no more. It registers the scenes built in code,
// loads the boot scene, runs frames and reads typed commands from standard input, one per line:
//   tap <object> | tap <x> <y> | drag <x1> <y1> <x2> <y2> | key <KeyCode> | wait <seconds> | frames <n> |
//   load <scene> | quit
// (points are world points seen through the main camera; Escape is the back key). The game's log goes to the
// console; nothing is drawn, so after each command the player prints the scene, the sounds played and the
// buttons on screen ("(off)" when disabled).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    const string Usage = "commands: tap <object> | tap <x> <y> | drag <x1> <y1> <x2> <y2> | key <KeyCode> | wait <s> | frames <n> | load <scene> | quit";
    static int soundsShown;

    static void Main()
    {
        UnityEngine.Random.InitState(Environment.TickCount); // the engine seeds its generator at each launch
        BootScene.Register();
        EngineHost.LoadScene("Boot");
        EngineHost.StepSeconds(1);
        Show();
        while (!EngineHost.QuitRequested)
        {
            Console.Write("> ");
            var line = Console.ReadLine();
            if (line == null) break;
            if (Console.IsInputRedirected) Console.WriteLine(line);
            var a = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) continue;
            if (a[0] == "quit") break;
            try { Run(a); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) { Console.WriteLine(Usage); }
            Show();
        }
    }

    static void Run(string[] a)
    {
        switch (a[0])
        {
            case "tap":
                if (a.Length > 2) { EngineHost.Tap(Point(a, 1)); break; }
                var go = GameObject.Find(a[1]);
                if (go == null || !OnScreen(ScreenPoint(go))) { Console.WriteLine(a[1] + " is not on screen"); break; }
                EngineHost.PressPointer(0, ScreenPoint(go));
                EngineHost.Step();
                EngineHost.ReleasePointer(0);
                EngineHost.Step();
                break;
            case "drag": EngineHost.Drag(Point(a, 1), Point(a, 3)); break;
            case "key":
                var key = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
                EngineHost.PressKey(key);
                EngineHost.Step();
                EngineHost.ReleaseKey(key);
                EngineHost.Step();
                break;
            case "wait": EngineHost.StepSeconds(Number(a[1])); break;
            case "frames": EngineHost.Step(int.Parse(a[1])); break;
            case "load": EngineHost.LoadScene(a[1]); EngineHost.Step(); break;
            default: Console.WriteLine(Usage); break;
        }
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    static Vector3 Point(string[] a, int i) { return new Vector3(Number(a[i]), Number(a[i + 1])); }

    /// <summary>A UI object's centre on screen (overlay canvases: world is screen), else its position through the camera.</summary>
    static Vector2 ScreenPoint(GameObject go)
    {
        var rt = go.transform as RectTransform;
        if (rt == null) return Camera.main.WorldToScreenPoint(go.transform.position);
        var c = new Vector3[4];
        rt.GetWorldCorners(c);
        return (c[0] + c[2]) / 2;
    }

    static bool OnScreen(Vector2 p) { return new Rect(0, 0, Screen.width, Screen.height).Contains(p); }

    static void Show()
    {
        var played = EngineHost.PlayedSounds;
        for (; soundsShown < played.Count; soundsShown++) Console.WriteLine("sound: " + played[soundsShown]);
        var buttons = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => OnScreen(ScreenPoint(b.gameObject)))
            .Select(b => b.name + (b.enabled && b.interactable ? "" : "(off)"));
        Console.WriteLine("[" + Application.loadedLevelName + "] buttons: " + string.Join(" ", buttons));
    }
}
