using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Analytics;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each job played through the scene that example/ builds, from an input script.</summary>
public class GameTests
{
    /// <summary>Plays the input lines and returns the trace.</summary>
    static List<string> Run(params string[] input)
    {
        var trace = new StringWriter();
        Play.Run(input, trace);
        return trace.ToString().Split('\n').Where(line => line.Length > 0).ToList();
    }

    /// <summary>Plays one of example/'s input files.</summary>
    static List<string> RunFile(string name) =>
        Run(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "inputs", name)));

    static string At(List<string> trace, string time) => trace.First(line => line.StartsWith("t=" + time + " "));

    [Fact]
    public void Fire1_on_the_menu_fades_removes_the_menu_and_starts_the_intro()
    {
        var trace = Run("0.5 Fire1 1", "0.6 Fire1 0", "4 end");
        Assert.Contains("status=menu ", trace[1]);
        Assert.Contains("shown=ui-menu,", trace[1]);
        Assert.Contains("status=menuTransition", At(trace, "0.62"));
        Assert.Contains("shown=overlay,ui-menu,", At(trace, "1.00"));
        Assert.Contains("shown=overlay,treasure", At(trace, "2.00"));
        Assert.Contains("shown=ui-cut-scene,treasure", At(trace, "3.00"));
        Assert.Contains("p1=(-5.13,0.00)", At(trace, "4.00"));
    }

    [Fact]
    public void The_intro_plays_to_stage1_and_Fire1_skips_it()
    {
        var trace = Run("0.5 Fire1 1", "0.6 Fire1 0", "21 end");
        Assert.Contains("p1=(-3.90,0.00) alive p2=(0.00,5.60) dead boss=(3.20,6.50) hp=70 dinos=0 arrows=0 shown=ui-cut-scene,player-xmark,treasure", At(trace, "6.00"));
        Assert.Contains("p1=(-0.20,0.00)", At(trace, "9.00"));
        Assert.Contains("shown=ui-cut-scene,got-treasure-text,treasure,egg,cut-scene-dino", At(trace, "10.00"));
        Assert.Contains("shown=ui-cut-scene,treasure,cut-scene-dino,dino-xmark", At(trace, "14.00"));
        Assert.Contains("p1=(6.93,0.00)", At(trace, "16.00"));
        Assert.Contains("status=stage1 timer=\"29.98\" p1=(-0.03,0.00) alive", At(trace, "20.52"));
        Assert.Contains("shown=ui-main", At(trace, "20.52"));

        var skipped = Run("0.5 Fire1 1", "0.6 Fire1 0", "4 Fire1 1", "4.1 Fire1 0", "9 end");
        Assert.Contains("p1=(5.20,0.00) alive p2=(0.00,5.60) dead boss=(3.20,6.50) hp=70 dinos=0 arrows=0 shown=ui-cut-scene", At(skipped, "5.00"));
        Assert.Contains("status=stage1 timer=\"29.98\" p1=(-0.03,0.00)", At(skipped, "8.65"));
    }

    [Fact]
    public void Stage1_counts_down_spawns_dinos_and_arrows_kill_them_as_the_backdrop_scrolls()
    {
        var trace = Run("0.5 Fire1 1", "0.6 Fire1 0", "4 Fire1 1", "4.1 Fire1 0", "9 Fire1 1", "9 Vertical 1",
            "11 Vertical -1", "13 Vertical 0", "13 Horizontal -1", "17 end");
        Assert.Contains("timer=\"28.63\" p1=(-0.03,1.49) alive p2=(0.00,5.60) dead boss=(3.20,6.50) hp=70 dinos=2 arrows=3", At(trace, "10.00"));
        // Held to y -0.7…1.49 and the screen's side; arrows keep the dinos down to 5 while 9 have spawned.
        Assert.Contains("p1=(-0.03,-0.70) alive p2=(0.00,5.60) dead boss=(3.20,6.50) hp=70 dinos=5", At(trace, "13.00"));
        Assert.Contains("timer=\"21.63\" p1=(-5.92,-0.70) alive", At(trace, "17.00"));

        var land = UnityEngine.GameObject.Find("land").transform.position.x;
        Assert.InRange(land, 0.01f, 12.8f);
        foreach (UnityEngine.Transform row in UnityEngine.GameObject.Find("trees").transform)
        {
            // 26 units of scrolling since the intro: only recycling keeps the row on and left of the screen.
            Assert.All(row.Cast<UnityEngine.Transform>(), tree => Assert.InRange(tree.position.x, -12f, 7f));
        }
    }

    [Fact]
    public void Player2_joins_and_player1_hit_beside_it_teleports_out_and_back()
    {
        var trace = RunFile("two-players.txt");
        Assert.Contains("p2=(0.00,-0.00) alive", At(trace, "11.00"));
        Assert.Contains("p2=(-4.00,1.49) alive", At(trace, "13.00"));
        Assert.Contains("arrows=3", At(trace, "14.00"));
        Assert.Contains("status=stage1 timer=\"19.63\" p1=(-0.03,4.55) dead p2=(-4.00,1.49) alive", At(trace, "19.00"));
        Assert.Contains("p1=(-0.03,5.60) dead", At(trace, "22.00"));
        Assert.Contains("p1=(0.00,-0.00) alive", At(trace, "24.00"));
        Assert.DoesNotContain(trace, line => line.Contains("gameover"));
    }

    [Fact]
    public void Game_over_freezes_reports_and_retries_into_stage1()
    {
        var trace = RunFile("gameover.txt");
        var events = Analytics.sent.Select(e => string.Join(" ", e.properties.Select(p => p.Key + "=" + p.Value).Prepend(e.name)));
        Assert.Equal(new[] {
            "gameover stage=one timer=22 mode=1P player1_spawn_count=0 player2_spawn_count=0 boss_hp=70 game_version=" + UnityEngine.Application.version,
            "gameover_controller_type joystick=Pad One",
            "retry" }, events);
        Assert.Contains("status=gameover timer=\"21.15\"", At(trace, "17.50"));
        Assert.Contains("status=gameover timer=\"21.15\"", At(trace, "18.00"));
        Assert.EndsWith("shown=ui-main,ui-gameover", At(trace, "18.00"));
        Assert.EndsWith("shown=ui-main,ui-gameover,restart-label", At(trace, "19.00"));
        Assert.Contains("p1=(5.23,0.00) alive p2=(0.00,5.60) dead boss=(3.20,6.50) hp=70 dinos=0 arrows=0 shown=", At(trace, "20.00"));
        Assert.Contains("status=stage1 timer=\"29.98\"", At(trace, "22.65"));
    }

    [Fact]
    public void The_camera_is_fitted_to_16_by_9()
    {
        Assert.Equal("camera rect=(0.000,0.125,1.000,0.750)", Run("screen 1024 768", "0.1 end")[0]);
        Assert.Equal("camera rect=(0.119,0.000,0.762,1.000)", Run("screen 2520 1080", "0.1 end")[0]);
    }

    [Fact]
    public void The_menu_label_flashes_hidden_for_half_a_second_of_every_1_15()
    {
        var trace = Run("6 end");
        Assert.DoesNotContain("menu-label", trace[1]);
        foreach (var second in new[] { "1.00", "2.00", "3.00", "4.00" }) { Assert.Contains("ui-menu,menu-label,", At(trace, second)); }
        foreach (var second in new[] { "5.00", "6.00" }) { Assert.DoesNotContain("menu-label", At(trace, second)); }
    }
}
