// The host's part, which the Unity editor and player do for the game: registers the two scenes,
// starts the engine stand-in and plays the input script from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Host
{
    static readonly List<(KeyCode key, int from, int to)> presses = new List<(KeyCode key, int from, int to)>();
    static Vector3? click;

    public static void Main()
    {
        Start();
        Run(Console.In);
    }

    /// <summary>Registers the scenes and starts the engine, which opens TitleScene.</summary>
    public static void Start()
    {
        Engine.RegisterScene("TitleScene", Scenes.Title);
        Engine.RegisterScene("GameScene", Scenes.Game);
        Engine.Start("TitleScene");
        presses.Clear();
        click = null;
    }

    /// <summary>
    /// Lines of the script: "&lt;seconds&gt; &lt;KeyCode&gt; [held seconds]", "&lt;seconds&gt; click &lt;x&gt; &lt;y&gt;",
    /// "&lt;seconds&gt; show" and "&lt;seconds&gt; quit". Seconds count frames since the start.
    /// </summary>
    public static void Run(TextReader script)
    {
        string line;
        while ((line = script.ReadLine()) != null)
        {
            var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2) continue;
            var at = (int)Math.Round(Number(words[0]) * 60);
            while (Engine.frame < at)
            {
                var next = Engine.frame + 1;
                Input.Feed(presses.Where(p => p.from <= next && next <= p.to).Select(p => p.key), click);
                click = null;
                Engine.Frame();
            }
            if (words[1] == "quit") return;
            if (words[1] == "show") Engine.Show();
            else if (words[1] == "click") click = new Vector3(Number(words[2]), Number(words[3]), 0);
            else
            {
                var frames = words.Length > 2 ? Math.Max(1, (int)Math.Round(Number(words[2]) * 60)) : 1;
                presses.Add((Enum.Parse<KeyCode>(words[1]), at + 1, at + frames));
            }
        }
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
}
