using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does the engine's part: runs the frame loop at a fixed frame time on scripted input.
/// </summary>
public static class Host
{
    public const float frameTime = 0.02f;

    /// <summary>
    /// Runs one input line, "SECONDS [AXIS=VALUE ...] [KEY ...]": holds those axes and presses
    /// those keys for that many seconds of game time; report is called once a game second.
    /// </summary>
    public static void Run(string line, Action report = null)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        var axes = new Dictionary<string, float>();
        var keys = new List<KeyCode>();
        foreach (var word in words.Skip(1))
        {
            var pair = word.Split('=');
            if (pair.Length == 2) axes[pair[0]] = float.Parse(pair[1], CultureInfo.InvariantCulture);
            else keys.Add(Enum.Parse<KeyCode>(word));
        }
        Input.Set(axes, keys);
        int frames = (int)Math.Round(float.Parse(words[0], CultureInfo.InvariantCulture) / frameTime);
        for (int i = 0; i < frames && !Application.hasQuit; i++)
        {
            int second = (int)Time.time;
            Engine.Step(frameTime);
            if ((int)Time.time > second) report?.Invoke();
        }
    }
}
