/*
 * Central game controller, reached from other scripts through the static core. Update first lets
 * either player teleport back in during stage1, boss_appear and boss, then runs one branch per
 * GameStatus. Status goes from menu through a fade and the intro cut scene, to stage1 in
 * start_game, boss_appear when the countdown ends, and boss once the boss has descended. It then
 * goes to boss_fade_out through fade_out_boss_bgm, and on to ending or gameover. Game over, retry
 * and the win send analytics events with spawn counts and the 1P or 2P mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.Analytics;

public class Main : MonoBehaviour
{
    /// <summary>
    /// Filled by the first Main to run Start; a later one leaves it unchanged.
    /// </summary>
    public static Main core;

    public enum GameStatus {
        menu,
        menuTransition,
        stage1,
        boss_appear,
        boss,
        boss_fade_out,
        ending,
        gameover
    }

    public GameStatus status;
    /// <summary>
    /// Backing field of is_gameover; reset_game writes it directly so the setter's panel, analytics
    /// and time freeze are skipped.
    /// </summary>
    bool _is_gameover;

    /// <summary>
    /// Respawns per player, cleared by reset_game and sent in the gameover and won events.
    /// </summary>
    int player1_spawn_count;
    int player2_spawn_count;

    /// <summary>
    /// Seconds left in stage1; stage1_timer_int is that value rounded up and floored at 0, used by
    /// the gameover event.
    /// </summary>
    float stage1_timer;
    int stage1_timer_int;
    GameObject[] stage1_timerLabels;

    public GameObject boss_gameobj;

    SceneTransition sceneTransition;
    public GameObject ui_menu;
    public GameObject ui_main;
    public GameObject ui_boss;
    public GameObject ui_gameover;

    BackgroundScroller backgroundScroller;
    Player player1;
    public GameObject player2_obj;
    Player2 player2;

    DinoFactory dinos;

    /// <summary>
    /// Turns true the first time player 2 joins and makes analytics report "2P" until reset_game.
    /// </summary>
    bool player2_mode;

    public AudioClip bgm_stage;
    public AudioClip bgm_boss;
    AudioSource audio_source;

    public GameObject cut_scene_obj;
    CutScene cut_scene;

    // Start is called before the first frame update
    void Start()
    {
        if (core == null) {
            core = gameObject.GetComponent<Main>();
        }

        ui_boss.SetActive(false);

        player2 = player2_obj.GetComponent<Player2>();

        status = GameStatus.menu;

        sceneTransition = GameObject.Find("ui-transition").GetComponent<SceneTransition>();

        stage1_timer = 5f;
        stage1_timer_int = (int)stage1_timer;
        stage1_timerLabels = GameObject.FindGameObjectsWithTag("stage1-timer");

        dinos = GameObject.Find("dino-factory").GetComponent<DinoFactory>();

        audio_source = GetComponent<AudioSource>();
        cut_scene = cut_scene_obj.GetComponent<CutScene>();

        ui_main.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        bool normal_controlling = (
            status == GameStatus.stage1 ||
            status == GameStatus.boss_appear || // ここでも2P分の操作を見据える必要あり
            status == GameStatus.boss
        );
        if (normal_controlling) {
            // A Fire1 release revives player 1 only when fully gone: not alive and in neither
            // teleport, so presses during a teleport are ignored.
            bool p1_respawn = (
                CrossPlatformInputManager.GetButtonUp("Fire1") &&
                !player1.is_alive &&
                !player1.is_teleporting_in &&
                !player1.is_teleporting_out
            );
            if (p1_respawn) {
                player1_spawn_count += 1;
                player1.teleport_in();
            }

            // 2P 何度でも
            bool p2_respawn = (
                (
                    CrossPlatformInputManager.GetButtonUp("Fire2")
                    || CrossPlatformInputManager.GetButtonUp("Jump")
                )
                && !player2.is_alive
                && !player2.is_teleporting_in
                && !player2.is_teleporting_out
            );
            if (p2_respawn) {
                player2_mode = true;
                player2_spawn_count += 1;
                player2.teleport_in();
            }
        }
        switch (status) {
        case GameStatus.menu:
            if (CrossPlatformInputManager.GetButtonUp("Fire1")) {
                Action middle = hide_main_menu;
                Action onCompleted = start_intro;
                // Switching to menuTransition at once means further Fire1 releases cannot start a
                // second fade; hide_main_menu and start_intro are handed to the transition to
                // call.
                sceneTransition.fade(middle, onCompleted);
                status = GameStatus.menuTransition;
            }
            break;
            
        case GameStatus.stage1:
            update_stage1_count_down();
            break;
            
        case GameStatus.boss_appear:
            // First, while the stage music plays, its volume drops by 0.008 per frame, about 125
            // frames from 1, and then it stops. Only on later frames does the boss descent below
            // run.
            if (audio_source.isPlaying && audio_source.clip == bgm_stage) {
                if (audio_source.volume > 0f) {
                    audio_source.volume -= 0.008f;
                }
                else {
                    audio_source.Stop();
                }
            }
            else {
                // The boss moves down at 0.6 units per second and is clamped at y 3.68 so it
                // cannot overshoot; on the next frame the fight begins.
                if (boss_gameobj.transform.position.y > 3.68f) {
                    var position = boss_gameobj.transform.position;
                    position.y -= 0.6f * Time.deltaTime;
                    if (position.y <= 3.68f) {
                        position.y = 3.68f;
                    }
                    boss_gameobj.transform.position = position;
                }
                else {
                    audio_source.clip = bgm_boss;
                    // The boss track starts 34.525 s into the clip, not at its beginning.
                    audio_source.time = 34.525f;
                    audio_source.volume = 1f;
                    audio_source.Play();
                    boss_gameobj.GetComponent<Boss>().enable_AI();
                    ui_boss.SetActive(true);
                    status = GameStatus.boss;
                }
            }
            break;

        case GameStatus.boss:
            // Set every frame of this status, so player 1 fires upward.
            p1().shoot_up = true;

            // Dinos spawn and attack during the boss only while player 2 is in play.
            if (p2().is_alive) {
                dinos.start_attack();
                dinos.start_spawn();
            }
            break;

        case GameStatus.boss_fade_out:
            // Repeated every frame here: stop_attack returns early once off and stop_spawn only
            // sets a flag. When the volume hits 0, the music stops and dinos leave; after that the
            // clip no longer plays, so leave_scene runs once.
            dinos.stop_attack();
            dinos.stop_spawn();
            if (audio_source.isPlaying && audio_source.clip == bgm_boss) {
                if (audio_source.volume > 0f) {
                    audio_source.volume -= 0.004f;
                }
                else {
                    audio_source.Stop();
                    dinos.leave_scene();
                }
            }
            break;

        case GameStatus.menuTransition:
            break;
        case GameStatus.ending:
            break;
        case GameStatus.gameover:
            break;
        }
    }

    public void hide_main_menu()
    {
        Destroy(ui_menu);
    }

    public void start_intro()
    {
        cut_scene_obj.SetActive(true);

        cut_scene.init();
        cut_scene.start_intro();
    }

    public void restart_game() {
        Analytics.CustomEvent("retry");
        reset_game();
        // Shared state is reset first, then the cut scene jumps ahead to stage1.
        cut_scene.skip_to_stage1();
    }

    void reset_game() {
        _is_gameover = false;
        ui_boss.SetActive(false);
        ui_gameover.SetActive(false);
        ui_main.SetActive(false);

        player2_mode = false;
        player1_spawn_count = 0;
        player2_spawn_count = 0;

        // Dinos, both players and the boss are reset before time is restarted, undoing the
        // timeScale of 0 set on game over.
        dinos.init();

        p1().init();
        p2().init();

        boss_gameobj.GetComponent<Boss>().init();

        Time.timeScale = 1f;
    }

    public void start_game()
    {
        stage1_timer = 30f;
        stage1_timer_int = (int)stage1_timer;
        // Run once right away so the labels show the new time before the first stage1 frame.
        update_stage1_count_down();

        ui_main.SetActive(true);
        dinos.start_spawn();

        // cut_sceneの最終コマで無効化しているのを戻す
        p1().can_move = true;

        status = GameStatus.stage1;
    }

    public float BackgroundScrollSpeed() {
        if (backgroundScroller == null) {
            // Looked up by the object name "land" on the first call and cached.
            backgroundScroller = GameObject.Find("land").GetComponent<BackgroundScroller>();
        }
        return backgroundScroller.scrollSpeed;
    }

    public Player p1() {
        if (player1 == null) {
            // Same lazy lookup, by the name "player".
            player1 = GameObject.Find("player").GetComponent<Player>();
        }
        return player1;
    }

    public Player2 p2() {
        return player2;
    }

    // プロパティ
    public bool is_gameover {
        // Every assignment, true or false, resets the GameOver panel and sets its visibility; only
        // true also sends the event, enters gameover, freezes time and stops the music.
        set {
            _is_gameover = value;

            ui_gameover.GetComponent<GameOver>().init();
            ui_gameover.SetActive(value);
            if (_is_gameover) {
                string stage = "one";
                // Read before status becomes gameover, so the event names the stage where the run
                // ended; during the boss the timer is sent as -1.
                int timer = stage1_timer_int;
                string mode = "1P";
                if (status == GameStatus.boss) {
                    stage = "boss";
                    timer = -1;
                }
                if (player2_mode) {
                    mode = "2P";
                }

                string event_name = "gameover";
                var event_properties = new Dictionary<string, object> {
                    { "stage", stage },
                    { "timer", timer },
                    { "mode", mode },
                    { "player1_spawn_count", player1_spawn_count },
                    { "player2_spawn_count", player2_spawn_count },
                    { "boss_hp", boss_gameobj.GetComponent<Boss>().get_hp() },
                    { "game_version", Application.version }
                };
                Analytics.CustomEvent(event_name, event_properties);
                record_connected_joysticks("gameover_controller_type");

                status = GameStatus.gameover;

                Time.timeScale = 0;

                audio_source.Stop();
            }
        }

        get {
            return _is_gameover;
        }
    }

    public void start_stage1_bgm()
    {
        // If the stage track is already playing, it is left alone and not restarted from 0.
        if (audio_source.isPlaying && audio_source.clip == bgm_stage) {
            return;
        }

        audio_source.Stop();
        audio_source.clip = bgm_stage;
        audio_source.time = 0f;
        audio_source.volume = 1f;
        audio_source.Play();
    }

    public void fade_out_boss_bgm()
    {
        status = GameStatus.boss_fade_out;
    }

    public void play_ending() {
        string mode = "1P";
        if (player2_mode) {
            mode = "2P";
        }

        string event_name = "won";
        var event_properties = new Dictionary<string, object> {
            { "mode", mode },
            { "player1_spawn_count", player1_spawn_count },
            { "player2_spawn_count", player2_spawn_count },
            { "game_version", Application.version }
        };
        Analytics.CustomEvent(event_name, event_properties);
        record_connected_joysticks("won_controller_type");

        ui_boss.SetActive(false);
        ui_gameover.SetActive(false);
        ui_main.SetActive(false);

        p1().can_move = false;
        p1().stop_auto_fire();

        p2().can_move = false;
        p2().stop_auto_fire();
        // Only player 2 leaves by teleport; player 1 stays in place, just unable to move or fire.
        if (p2().is_alive) {
            p2().teleport_out();
        }

        cut_scene.play_ending();

        status = GameStatus.ending;
    }

    void update_stage1_count_down() {
        // Example: a timer of 12.31 with a 0.02 s frame becomes 12.29, the int becomes 13 and
        // labels read "12.29". Under 2 s, spawning stops. Once the timer is at or below 0, this
        // and any later call clear the labels, make dinos stop attacking and leave, and move to
        // boss_appear.
        if (stage1_timer > 0f) {
            stage1_timer -= Time.deltaTime;
            stage1_timer_int = Math.Max(0, Mathf.CeilToInt(stage1_timer));
            if (stage1_timer > 0f) {
                foreach (GameObject label in stage1_timerLabels) {
                    label.GetComponent<Text>().text = stage1_timer.ToString("0.00");
                }

                if (stage1_timer < 2f) {
                    dinos.stop_spawn();
                }
                return;
            }
        }

        foreach (GameObject label in stage1_timerLabels) {
            label.GetComponent<Text>().text = "";
        }
        dinos.stop_attack();
        dinos.leave_scene();
        status = GameStatus.boss_appear;
    }

    void record_connected_joysticks(string event_name) {
        string[] names = Input.GetJoystickNames();
        foreach(string name in names){
            // Empty joystick entries are skipped; each named controller becomes its own event
            // under the given name.
            if (!string.IsNullOrEmpty(name)){
                var event_properties = new Dictionary<string, object> {
                    { "joystick", name }
                };
                Analytics.CustomEvent(event_name, event_properties);
            }
        }
    }
}
