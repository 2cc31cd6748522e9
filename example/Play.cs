/*
 * Runs the game from a file of timed inputs and writes a trace. Run first reads all the input into
 * a list of changes and an end time, then builds the scene through Host.Load and steps 1/60 s
 * frames until the end. Before each frame it applies the changes that have come due; after it, it
 * writes the camera rect once, then a trace line each whole second and whenever Main's status
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;

/// <summary>
/// The host's part: builds the scene, plays frames of 1/60 s from an input file and writes a trace.
/// An input line is "seconds name value" (a button: 1 down, 0 up; an axis: -1 to 1), "seconds end",
/// "screen width height" or "joystick name"; "#" starts a comment.
/// </summary>
public static class Play
{
    const float frame = 1f / 60f;

    /// <summary>Plays the input and writes the trace; after_frame, where given, sees every frame.</summary>
    public static void Run(IEnumerable<string> input, TextWriter trace, Action after_frame = null)
    {
        var changes = new List<(float seconds, string name, float value)>();
        float end = 0f;
        // Reset comes first because it clears the joysticks and sets the screen to 1280x720, which
        // screen and joystick lines then override.
        Host.Reset(1);
        foreach (var raw in input)
        {
            var words = raw.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) { continue; }
            if (words[0] == "screen") { Host.SetScreen(int.Parse(words[1]), int.Parse(words[2])); continue; }
            if (words[0] == "joystick") { Host.AddJoystick(string.Join(" ", words.Skip(1))); continue; }
            float seconds = Number(words[0]);
            // An end line sets the end outright, but a later change line can still raise it
            // through Math.Max.
            if (words[1] == "end") { end = seconds; continue; }
            changes.Add((seconds, words[1], Number(words[2])));
            end = Math.Max(end, seconds);
        }

        Host.Load(GameScene.Build);
        Main.GameStatus? status = null;
        int next = 0, frames = 0;
        // The 1e-4 slack absorbs float error in frames times 1/60: with end 2.5 this runs 150
        // frames, stopping once 150/60 reaches 2.5.
        while (frames * frame < end - 1e-4f)
        {
            // ToList takes a copy, so due changes can be removed from the list during the loop.
            foreach (var change in changes.Where(c => c.seconds <= frames * frame + 1e-4f).ToList())
            {
                // Names starting with Horizontal or Vertical are axes; any other name is a button,
                // down for any value above 0.
                if (change.name.StartsWith("Horizontal") || change.name.StartsWith("Vertical")) { Host.SetAxis(change.name, change.value); }
                else { Host.SetButton(change.name, change.value > 0f); }
                changes.Remove(change);
            }
            Host.Frame(frame);
            after_frame?.Invoke();
            if (frames++ == 0)
            {
                var rect = Camera.main.rect;
                trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "camera rect=({0:0.000},{1:0.000},{2:0.000},{3:0.000})", rect.x, rect.y, rect.width, rect.height));
            }
            // next is the next whole second to report: the first frame writes t=0.02, frame 60
            // writes t=1.00, frame 120 t=2.00, with extra lines whenever the status changes.
            if (frames * frame >= next - 1e-4f || Main.core.status != status)
            {
                if (frames * frame >= next - 1e-4f) { next++; }
                status = Main.core.status;
                trace.WriteLine(Line(frames * frame));
            }
        }
        Host.Quit();
    }

    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static string Line(float seconds)
    {
        var main = Main.core;
        var boss = main.boss_gameobj;
        return string.Format(CultureInfo.InvariantCulture,
            "t={0:0.00} status={1} timer=\"{2}\" p1={3} {4} p2={5} {6} boss={7} hp={8} dinos={9} arrows={10} shown={11}",
            seconds, main.status, GameScene.timer_label.text,
            Point(main.p1().transform.position), main.p1().is_alive ? "alive" : "dead",
            Point(main.p2().transform.position), main.p2().is_alive ? "alive" : "dead",
            Point(boss.transform.position), boss.GetComponent<Boss>().get_hp(),
            GameObject.Find("dino-factory").transform.childCount,
            GameObject.FindGameObjectsWithTag("arrow").Length,
            string.Join(",", GameScene.shown.Where(Shown)));
    }

    /// <summary>Active, and not scaled to nothing.</summary>
    static bool Shown(string name)
    {
        var obj = GameObject.Find(name);
        return obj != null && obj.transform.localScale.x != 0f;
    }

    static string Point(Vector3 p) => string.Format(CultureInfo.InvariantCulture, "({0:0.00},{1:0.00})", p.x, p.y);
}

public static class Program
{
    public static void Main(string[] args) => Play.Run(File.ReadAllLines(args[0]), Console.Out);
}
