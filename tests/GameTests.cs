/*
 * Plays the game through Play.Run from scripted input lines. The tests then check the text trace
 * it writes, per-frame snapshots and the analytics events it sends. Run and Input feed the lines
 * to Play.Run, Lines turns the trace into non-empty lines, and At picks the line stamped with a
 * given time. Won plays win.txt once and caches its frames, trace and events in static fields, so
 * the three tests that read it share one run. Its snapshot callback advances its own clock by 1/60
 * s at each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each part of the game played through the scene that example/ builds, from an input script.</summary>
public class GameTests
{
    /// <summary>Plays the input lines and returns the trace.</summary>
    static List<string> Run(params string[] input)
    {
        var trace = new StringWriter();
        Play.Run(input, trace);
        return Lines(trace);
    }

    /// <summary>
    /// Splitting on '\n' leaves an empty string after the final newline. Dropping zero-length lines
    /// removes it, so trace[0] is the first line written and Last() is the last real line.
    /// </summary>
    static List<string> Lines(StringWriter trace) => trace.ToString().Split('\n').Where(line => line.Length > 0).ToList();

    /// <summary>One of example/'s input files.</summary>
    static string[] Input(string name) => File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "inputs", name));

    /// <summary>The analytics events sent, one line each.</summary>
    static List<string> Events() =>
        Analytics.sent.Select(e => string.Join(" ", e.properties.Select(p => p.Key + "=" + p.Value).Prepend(e.name))).ToList();

    /// <summary>
    /// The trailing space keeps "t=1.0" from matching a line stamped "t=1.00". First throws when no
    /// line has that stamp, which fails the test.
    /// </summary>
    static string At(List<string> trace, string time) => trace.First(line => line.StartsWith("t=" + time + " "));

    [Fact]
    public void Fire1_on_the_menu_fades_removes_the_menu_and_starts_the_intro()
    {
        // Fire1 is pressed at 0.5 s and released at 0.6 s. The latest stamp read here is 4.00, the
        // time on the end line.
        var trace = Run("0.5 Fire1 1", "0.6 Fire1 0", "4 end");
        // trace[0] is the camera line, as the 16:9 test shows, so trace[1] is the first state
        // line.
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

        // A second Fire1 press at 4 s cuts the intro short, so stage1's first line comes at 8.65
        // instead of 20.52.
        var skipped = Run("0.5 Fire1 1", "0.6 Fire1 0", "4 Fire1 1", "4.1 Fire1 0", "9 end");
        Assert.Contains("p1=(5.20,0.00) alive p2=(0.00,5.60) dead boss=(3.20,6.50) hp=70 dinos=0 arrows=0 shown=ui-cut-scene", At(skipped, "5.00"));
        Assert.Contains("status=stage1 timer=\"29.98\" p1=(-0.03,0.00)", At(skipped, "8.65"));
    }

    [Fact]
    public void Stage1_counts_down_spawns_dinos_and_arrows_kill_them_as_the_backdrop_scrolls()
    {
        // Fire1 is held from 9 s on. Vertical is up from 9 to 11 s and down from 11 to 13 s, then
        // Horizontal is left from 13 s to the end.
        var trace = Run("0.5 Fire1 1", "0.6 Fire1 0", "4 Fire1 1", "4.1 Fire1 0", "9 Fire1 1", "9 Vertical 1",
            "11 Vertical -1", "13 Vertical 0", "13 Horizontal -1", "17 end");
        Assert.Contains("timer=\"28.63\" p1=(-0.03,1.49) alive p2=(0.00,5.60) dead boss=(3.20,6.50) hp=70 dinos=2 arrows=3", At(trace, "10.00"));
        // Held to y -0.7…1.49 and the screen's side; arrows keep the dinos down to 5 while 9 have spawned.
        Assert.Contains("p1=(-0.03,-0.70) alive p2=(0.00,5.60) dead boss=(3.20,6.50) hp=70 dinos=5", At(trace, "13.00"));
        Assert.Contains("timer=\"21.63\" p1=(-5.92,-0.70) alive", At(trace, "17.00"));

        // The scene outlives Play.Run, so GameObject.Find reads the objects as the last frame left
        // them.
        var land = GameObject.Find("land").transform.position.x;
        Assert.InRange(land, 0.01f, 12.8f);
        // Enumerating a Transform yields its children: first each row under trees, then each tree
        // in that row.
        foreach (Transform row in GameObject.Find("trees").transform)
        {
            // 26 units of scrolling since the intro: only recycling keeps the row on and left of the screen.
            Assert.All(row.Cast<Transform>(), tree => Assert.InRange(tree.position.x, -12f, 7f));
        }
    }

    /// <summary>What one frame of example/win.txt showed.</summary>
    record Seen(float time, Main.GameStatus status, int hp, Vector3 boss, float health_bar, bool laser_active,
        int laser_bullets, bool blast_aiming, bool bomb_run, string music, float music_time, float music_volume, int dinos,
        int up_arrows, float credits, float clouds);

    /// <summary>
    /// These stay null until Won first runs, then hold that one run for every later caller.
    /// </summary>
    static List<Seen> won_frames;
    static List<string> won_trace;
    static List<string> won_events;

    /// <summary>Plays example/win.txt once for the tests that read it.</summary>
    static List<Seen> Won()
    {
        // won_trace and won_events are set only below, so a test that reads them must call Won
        // first, as both such tests do.
        if (won_frames != null) { return won_frames; }
        var frames = new List<Seen>();
        var trace = new StringWriter();
        float time = 0f;
        // The third argument is a callback that Play.Run invokes. Each call is taken as one 1/60 s
        // frame, so this clock is the test's own count and is not read from Time.time.
        Play.Run(Input("win.txt"), trace, () =>
        {
            // A missing boss-health or credits object is recorded as -1. The laser bullet count
            // sums the children of every vertical-laser container. Max over clouds throws if no
            // cloud exists, so every frame needs at least one.
            var main = Main.core;
            var boss = main.boss_gameobj;
            var music = main.GetComponent<AudioSource>();
            var containers = GameObject.Find("dynamic-object").transform.Cast<Transform>();
            frames.Add(new Seen(time += 1f / 60f, main.status, boss.GetComponent<Boss>().get_hp(), boss.transform.position,
                GameObject.Find("boss-health")?.transform.localScale.x ?? -1f, boss.GetComponent<BossVerticalLaser>().is_active(),
                containers.Where(c => c.name == "vertical-laser").Sum(c => c.childCount), boss.GetComponent<BossBlastShot>().is_aiming, boss.GetComponent<BossFloatingBomb>().is_firing,
                music.isPlaying ? music.clip.name : "", music.time, music.volume, GameObject.Find("dino-factory").transform.childCount,
                GameObject.FindGameObjectsWithTag("arrow").Count(a => a.name == "arrow-up(Clone)"),
                GameObject.Find("credits")?.transform.position.y ?? -1f,
                GameObject.FindGameObjectsWithTag("Untagged").Where(o => o.name == "cloud").Max(o => o.transform.position.x)));
        });
        won_trace = Lines(trace);
        // Events builds a new list, so these lines keep what win.txt sent even if later runs add
        // to Analytics.sent.
        won_events = Events();
        return won_frames = frames;
    }

    [Fact]
    public void Stage1_ends_at_0_with_dinos_leaving_and_the_boss_entrance()
    {
        var frames = Won();
        var stage = frames.Where(f => f.status == Main.GameStatus.stage1).ToList();
        // No dino spawns under 2 s left: from there the count only falls.
        var last_two = frames.SkipWhile(f => f.time < stage.Last().time - 2f).TakeWhile(f => f.status == Main.GameStatus.stage1).ToList();
        // Zip pairs each frame with the next, so the dino count never rises from one frame to the
        // next.
        Assert.True(last_two.Zip(last_two.Skip(1)).All(pair => pair.Second.dinos <= pair.First.dinos));
        Assert.Contains(won_trace, line => line.StartsWith("t=38.65 status=boss_appear timer=\"\""));

        // Clouds drift right and come back from the left edge once they leave the screen.
        Assert.All(frames, f => Assert.True(f.clouds < 6.22f + 0.8f + 0.01f));
        Assert.Contains(frames, f => f.clouds > 6f);

        var entrance = frames.Where(f => f.status == Main.GameStatus.boss_appear).ToList();
        // The stage music fades out first; only then does the boss descend.
        Assert.True(entrance.TakeWhile(f => f.music == "bgm-stage").Zip(entrance.Skip(1)).All(pair => pair.Second.music_volume < pair.First.music_volume || pair.Second.music != "bgm-stage"));
        Assert.All(entrance.TakeWhile(f => f.music == "bgm-stage"), f => Assert.Equal(6.5f, f.boss.y));
        Assert.True(entrance.Last().dinos < entrance.First().dinos);

        var fight = frames.First(f => f.status == Main.GameStatus.boss);
        // The third argument rounds both values to two decimals before comparing.
        Assert.Equal(3.68f, fight.boss.y, 2);
        Assert.Equal("bgm-boss", fight.music);
        Assert.InRange(fight.music_time, 34.525f, 34.6f);
        Assert.Contains("ui-main,ui-boss", won_trace.First(line => line.Contains("status=boss ")));
    }

    [Fact]
    public void The_boss_fights_with_its_weapons_and_makes_the_bomb_run_at_half_health()
    {
        var fight = Won().Where(f => f.status == Main.GameStatus.boss).ToList();
        // The bar's x scale tracks hp out of 70, for example hp 35 gives 0.5, to three decimals.
        Assert.All(fight, f => Assert.Equal(f.hp / 70f, f.health_bar, 3));
        Assert.Contains(fight, f => f.up_arrows > 0);
        Assert.Contains(fight, f => f.laser_bullets > 0);
        Assert.Contains(fight, f => f.blast_aiming);
        // The laser stays active while any of its bullets still falls.
        Assert.DoesNotContain(fight, f => f.laser_bullets > 0 && !f.laser_active);

        // At 35 hp the boss turns invincible and makes the bomb run: off the left edge and back in
        // from the right, twice, then back where it started, followed by a blast shot.
        var run = fight.SkipWhile(f => f.hp > 35).SkipWhile(f => !f.bomb_run).TakeWhile(f => f.bomb_run).ToList();
        Assert.All(run, f => Assert.Equal(35, f.hp));
        // A jump right of more than 6 units between two frames is a re-entry from the right edge,
        // and there must be exactly two.
        Assert.Equal(2, run.Zip(run.Skip(1)).Count(pair => pair.Second.boss.x - pair.First.boss.x > 6f));
        // This is the first fight frame after the run ends.
        var back = fight[fight.IndexOf(run.Last()) + 1];
        Assert.Equal(run[0].boss.x, back.boss.x, 1);
        Assert.True(back.blast_aiming);
    }

    [Fact]
    public void The_defeated_boss_drifts_off_and_the_ending_and_credits_lead_back_to_the_menu()
    {
        var frames = Won();
        // Exactly one event is sent, and its properties must appear in this order, because Events
        // joins them in enumeration order.
        Assert.Equal(new[] { "won mode=2P player1_spawn_count=0 player2_spawn_count=2 game_version=" + Application.version }, won_events);
        var fade = frames.Where(f => f.status == Main.GameStatus.boss_fade_out).ToList();
        Assert.All(fade, f => Assert.Equal(0, f.hp));
        Assert.True(fade.Last().boss.x > 6.2f + 2.4f);
        Assert.Equal("", fade.Last().music);
        // Distinct keeps first-seen order, so this fixes the sequence of statuses from the fight
        // on.
        Assert.Equal(new[] { Main.GameStatus.boss, Main.GameStatus.boss_fade_out, Main.GameStatus.ending, Main.GameStatus.menu },
            frames.Select(f => f.status).SkipWhile(s => s != Main.GameStatus.boss).Distinct());

        var ending = won_trace.Where(line => line.Contains("status=ending")).ToList();
        var order = new[] { "p1=(0.00,0.00)", "stone", "egg-roll", "dino-egg", "ui-credits" };
        // Each entry is the index of the first ending line containing that part, or -1 if none
        // does.
        var firsts = order.Select(part => ending.FindIndex(line => line.Contains(part))).ToList();
        Assert.DoesNotContain(-1, firsts);
        // The indexes must already be sorted, so the parts first appear in this order; equal
        // indexes are allowed.
        Assert.Equal(firsts.OrderBy(i => i), firsts);
        Assert.True(frames.Where(f => f.status == Main.GameStatus.ending).Max(f => f.credits) >= 40f);
        // Word 0 is the "t=" stamp, so word 1 is the status of the final line.
        Assert.StartsWith("status=menu", won_trace.Last().Split(' ')[1]);
    }

    [Fact]
    public void Player2_joins_and_player1_hit_beside_it_teleports_out_and_back()
    {
        var trace = Run(Input("two-players.txt"));
        // "-0.00" is how a negative zero coordinate is formatted.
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
        var trace = Run(Input("gameover.txt"));
        // The three events must be sent in this order and must be the only ones.
        Assert.Equal(new[] {
            "gameover stage=one timer=22 mode=1P player1_spawn_count=0 player2_spawn_count=0 boss_hp=70 game_version=" + Application.version,
            "gameover_controller_type joystick=Pad One",
            "retry" }, Events());
        // The timer reads the same at both stamps, so it is frozen.
        Assert.Contains("status=gameover timer=\"21.15\"", At(trace, "17.50"));
        Assert.Contains("status=gameover timer=\"21.15\"", At(trace, "18.00"));
        Assert.EndsWith("shown=ui-main,ui-gameover", At(trace, "18.00"));
        Assert.EndsWith("shown=ui-main,ui-gameover,restart-label", At(trace, "19.00"));
        Assert.Contains("p1=(5.23,0.00) alive p2=(0.00,5.60) dead boss=(3.20,6.50) hp=70 dinos=0 arrows=0 shown=", At(trace, "20.00"));
        Assert.Contains("status=stage1 timer=\"29.98\"", At(trace, "22.65"));

        // Fire1 still held when the fireball hits: the dead archer shoots no more, not even in that frame.
        var held = Run("0.5 Fire1 1", "0.6 Fire1 0", "4 Fire1 1", "4.1 Fire1 0", "10 Fire1 1", "18 end");
        Assert.Contains("dinos=13 arrows=3 shown=ui-main", At(held, "17.00"));
        Assert.Contains("status=gameover timer=\"21.02\" p1=(-0.03,0.00) dead p2=(0.00,5.60) dead boss=(3.20,6.50) hp=70 dinos=13 arrows=3", At(held, "17.63"));
    }

    [Fact]
    public void Game_over_in_the_boss_fight_reports_the_boss_stage_and_no_timer()
    {
        // example/win.txt up to the fight, then player 1 stands still.
        var input = Input("win.txt").Where(line => line.StartsWith("#") || float.Parse(line.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture) < 50f);
        Run(input.Concat(new[] { "50 Horizontal 0", "50 Vertical 0", "62 end" }).ToArray());
        // Single fails the test unless this run leaves exactly one event in Analytics.sent.
        var (name, properties) = Analytics.sent.Single();
        Assert.Equal("gameover", name);
        Assert.Equal("boss", properties["stage"]);
        Assert.Equal(-1, properties["timer"]);
        Assert.Equal("2P", properties["mode"]);
    }

    [Fact]
    public void The_camera_is_fitted_to_16_by_9()
    {
        // The "screen" line sets the screen size. 1024x768 is 4:3: a 16:9 view 1024 wide is 576
        // high, and 576/768 = 0.75, which leaves 0.125 above and below.
        Assert.Equal("camera rect=(0.000,0.125,1.000,0.750)", Run("screen 1024 768", "0.1 end")[0]);
        // At 1080 high, 16:9 needs 1920 wide, and 1920/2520 ≈ 0.762, which leaves 0.119 on each
        // side.
        Assert.Equal("camera rect=(0.119,0.000,0.762,1.000)", Run("screen 2520 1080", "0.1 end")[0]);
    }

    [Fact]
    public void The_menu_label_flashes_hidden_for_half_a_second_of_every_1_15()
    {
        var trace = Run("6 end");
        // With no input the menu stays up, and the first state line does not show the label.
        Assert.DoesNotContain("menu-label", trace[1]);
        foreach (var second in new[] { "1.00", "2.00", "3.00", "4.00" }) { Assert.Contains("ui-menu,menu-label,", At(trace, second)); }
        foreach (var second in new[] { "5.00", "6.00" }) { Assert.DoesNotContain("menu-label", At(trace, second)); }
    }
}
