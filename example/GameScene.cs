/*
 * Builds the whole scene that Host.Load runs as its builder: camera, the object holding Main, both
 * archers, the dino and boss prefabs with their bullets, the UI panels, the scrolling backdrop and
 * the cut scene. Plain objects come from Make, copied prefabs from Prefab and sounds from Clip.
 * Later objects take references to earlier ones, such as the arrow prefabs given to both archers
 * or the aim timer shared by the boss's weapons. Play reads timer_label and the names in shown
 * when it writes its trace.
 */
using StandIn;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code the scene that the host loads: every object that the scripts look up or
/// reference, with blank placeholders (a sprite is only a size, a sound a silent clip).
/// </summary>
public static class GameScene
{
    /// <summary>The UI panels and cut-scene objects that the trace names while they are shown.</summary>
    public static readonly string[] shown = {
        "overlay", "ui-menu", "menu-label", "ui-main", "ui-boss", "ui-gameover", "restart-label", "ui-cut-scene",
        "got-treasure-text", "ui-credits", "player-xmark", "treasure", "egg", "egg-roll", "stone",
        "cut-scene-dino", "dino-xmark", "dino-egg",
    };

    /// <summary>
    /// The Text of the stage1-timer object, kept so that Play can print it on every trace line
    /// without a lookup.
    /// </summary>
    public static Text timer_label;

    /// <summary>
    /// Host.Load runs this while Host.Wake is held off, so every field set below is in place before
    /// any of these scripts gets Awake.
    /// </summary>
    public static void Build()
    {
        // Centred at y 1.5 with orthographicSize 3.5, the view spans y from -2 to 5; on a full
        // 1280x720 viewport its half width is 3.5 * 1280 / 720, about 6.22.
        var camera = Make("Main Camera", 0f, 1.5f, z: -10f);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographicSize = 3.5f;
        camera.AddComponent<CameraAspect>();

        var main_obj = Make("main", 0f, 0f);
        var main = main_obj.AddComponent<Main>();
        main_obj.AddComponent<AudioSource>().loop = true;
        // Clip makes seconds times 1000 samples at 1000 Hz, so each of these is a silent clip 120
        // s long.
        main.bgm_stage = Clip("bgm-stage", 120f);
        main.bgm_boss = Clip("bgm-boss", 120f);

        // Players, their bows and arrows
        var arrow = Prefab("arrow", 0.5f, 0.1f);
        // Both arrow prefabs carry the arrow tag, which Play counts to report arrows in flight.
        arrow.tag = "arrow";
        arrow.AddComponent<Rigidbody2D>();
        arrow.AddComponent<OutOfBoundsDestructor>();
        var arrow_up = Prefab("arrow-up", 0.1f, 0.5f);
        arrow_up.tag = "arrow";
        arrow_up.AddComponent<Rigidbody2D>();
        arrow_up.AddComponent<OutOfBoundsDestructor>();

        // player2 starts at y 5.6, so its 0.8-high sprite spans 5.2 to 6.0, just above the
        // camera's view.
        var player = Archer<Player>("player", -7f, 0f, arrow, arrow_up);
        var player1 = player.GetComponent<Player>();
        player1.sound_dead = Clip("dead", 1f);
        player1.sound_teleport = Clip("teleport", 0.5f);
        // Make sets the parent before the position, so these are world coordinates: the x mark
        // sits 0.7 above the player at (-7, 0) and the egg roll on it; both start inactive and go
        // to the cut scene.
        var player_xmark = Make("player-xmark", -7f, 0.7f, player.transform, false);
        var egg_roll = Make("egg-roll", -7f, 0f, player.transform, false);
        main.player2_obj = Archer<Player2>("player2", 0f, 5.6f, arrow, arrow_up);
        var player2 = main.player2_obj.GetComponent<Player2>();
        player2.sound_dead = player1.sound_dead;
        player2.sound_teleport = player1.sound_teleport;

        // Dinos and their fireballs
        var fireball = Prefab("fireball", 0.3f, 0.3f);
        fireball.AddComponent<DinoFireball>();
        fireball.AddComponent<Rigidbody2D>();
        fireball.AddComponent<OutOfBoundsDestructor>();
        // The dino prefab goes to the DinoFactory; Play's trace counts the children of
        // dino-factory as dinos.
        var dino = Prefab("dino", 1f, 0.9f);
        var dino_script = dino.AddComponent<Dino>();
        dino_script.fireball_type = fireball;
        dino_script.sound_damage = Clip("dino-damage", 0.5f);
        dino_script.sound_dead = Clip("dino-dead", 1f);
        dino.AddComponent<Animator>();
        dino.AddComponent<AudioSource>();
        Make("dino-factory", 0f, 0f).AddComponent<DinoFactory>().dino_type = dino;
        Make("dino-fireballs", 0f, 0f);
        Make("dynamic-object", 0f, 0f);

        // The UI
        Make("ui-transition", 0f, 0f).AddComponent<SceneTransition>();
        main.ui_menu = Make("ui-menu", 0f, 0f);
        var menu_label = Make("menu-label", 0f, 1.5f, main.ui_menu.transform);
        menu_label.AddComponent<Text>().text = "Press Fire1";
        menu_label.AddComponent<FlashyText>();
        main.ui_main = Make("ui-main", 0f, 0f);
        var timer = Make("stage1-timer", 0f, 4.5f, main.ui_main.transform);
        timer.tag = "stage1-timer";
        timer_label = timer.AddComponent<Text>();
        main.ui_boss = Make("ui-boss", 0f, 0f);
        var boss_health = Make("boss-health", 0f, 4.8f, main.ui_boss.transform);
        var aim_timer = Make("boss-aim-timer", 0f, 4.5f, main.ui_boss.transform);
        aim_timer.AddComponent<Text>();
        // The game-over panel is made inactive, so its two restart labels, made as its children,
        // start hidden with it.
        main.ui_gameover = Make("ui-gameover", 0f, 0f, null, false);
        var gameover = main.ui_gameover.AddComponent<GameOver>();
        gameover.ui_restart_label = Make("restart-label", 0f, 1f, main.ui_gameover.transform);
        gameover.ui_restart_label2 = Make("restart-label2", 0f, 0.5f, main.ui_gameover.transform);

        // The boss and its weapons
        var boss_obj = main.boss_gameobj = Make("boss", 3.2f, 6.5f);
        Sprite(boss_obj, 2.4f, 2f);
        var boss = boss_obj.AddComponent<Boss>();
        boss.ui_boss = main.ui_boss;
        boss.ui_boss_health = boss_health;
        boss.boss_aim_timer = aim_timer;
        boss.sound_damage = Clip("boss-damage", 0.3f);
        boss.sound_dead = Clip("boss-dead", 1f);
        boss.sound_explosion = Clip("boss-explosion", 1.5f);
        // Unlike the other bullets, the laser bullet has no Rigidbody2D, so the host's physics
        // step never moves it.
        var laser_bullet = Prefab("laser-bullet", 0.2f, 0.3f);
        laser_bullet.AddComponent<BossVerticalLaserBullet>();
        laser_bullet.AddComponent<DinoFireball>();
        laser_bullet.AddComponent<OutOfBoundsDestructor>();
        var laser = boss_obj.AddComponent<BossVerticalLaser>();
        laser.bullet_type = laser_bullet;
        laser.fire_sound = Clip("laser", 1f);
        laser.aim_timer = aim_timer;
        var blast_bullet = Prefab("blast-bullet", 0.2f, 0.2f);
        blast_bullet.AddComponent<DinoFireball>();
        blast_bullet.AddComponent<Rigidbody2D>();
        blast_bullet.AddComponent<OutOfBoundsDestructor>();
        var blast = boss_obj.AddComponent<BossBlastShot>();
        blast.bullet_type = blast_bullet;
        blast.fire_sound = Clip("blast", 1f);
        blast.aim_timer = aim_timer;
        var bomb = Prefab("bomb", 0.5f, 0.5f);
        var bomb_script = bomb.AddComponent<BossFloatingBombBullet>();
        bomb_script.sound_damage = Clip("bomb-damage", 0.3f);
        bomb_script.sound_dead = Clip("bomb-dead", 0.5f);
        bomb.AddComponent<Animator>();
        bomb.AddComponent<AudioSource>();
        bomb.AddComponent<Rigidbody2D>();
        bomb.AddComponent<OutOfBoundsDestructor>();
        var bombs = boss_obj.AddComponent<BossFloatingBomb>();
        bombs.bullet_type = bomb;
        bombs.fire_sound = Clip("bomb", 0.5f);
        boss_obj.AddComponent<Animator>();
        boss_obj.AddComponent<AudioSource>();
        boss_obj.AddComponent<Collider2D>();

        // The backdrop
        var land = Make("land", 0f, -1.5f, null, true, 5f).AddComponent<BackgroundScroller>();
        land.scrollDirection = BackgroundScroller.direction.right;
        land.scrollSpeed = 2f;
        land.tileSize = 12.8f;
        var trees = Make("trees", 0f, 0f);
        var tree = Prefab("tree", 1.2f, 2f);
        tree.AddComponent<TreeNode>();
        // Two tree rows under trees, at y 2.2 and 2.6 with x offsets 0 and 0.3, each with its own
        // TreeScroller copying the same tree prefab.
        foreach (var (y, offset) in new[] { (2.2f, 0f), (2.6f, 0.3f) })
        {
            var row = Make("tree-row", 0f, y, trees.transform, true, 4f);
            Sprite(row, 1.2f, 2f);
            var scroller = row.AddComponent<TreeScroller>();
            scroller.tree_type = tree;
            scroller.scroll_speed = 2f;
            scroller.x_offset = offset;
        }
        foreach (var (x, y) in new[] { (-4f, 4.2f), (0.5f, 4.6f), (4f, 3.9f) })
        {
            var cloud = Make("cloud", x, y, null, true, 6f);
            Sprite(cloud, 1.6f, 0.6f);
            cloud.AddComponent<CloudScroller>();
        }

        // The cut scene
        var cut_scene_obj = main.cut_scene_obj = Make("cut-scene", 0f, 0f);
        var cut_scene = cut_scene_obj.AddComponent<CutScene>();
        cut_scene_obj.AddComponent<AudioSource>();
        cut_scene.ui_cut_scene = Make("ui-cut-scene", 0f, 0f);
        cut_scene.black_top = Make("black-top", 0f, 5f, cut_scene.ui_cut_scene.transform);
        cut_scene.black_bottom = Make("black-bottom", 0f, -2f, cut_scene.ui_cut_scene.transform);
        cut_scene.got_treasure_text = Make("got-treasure-text", 0f, 3f, cut_scene.ui_cut_scene.transform);
        cut_scene.ui_credits = Make("ui-credits", 0f, 0f);
        cut_scene.credits = Make("credits", 0f, 0f, cut_scene.ui_credits.transform);
        cut_scene.player_obj = player;
        cut_scene.player_xmark_obj = player_xmark;
        cut_scene.egg_roll_obj = egg_roll;
        cut_scene.treasure_obj = Make("treasure", 0.4f, 0f);
        cut_scene.treasure_obj.AddComponent<Animator>();
        cut_scene.egg_obj = Make("egg", -0.2f, 0.8f);
        cut_scene.stone_obj = Make("stone", -7.5f, -0.2f, null, false);
        var cut_scene_dino = cut_scene.dino_obj = Make("cut-scene-dino", 7.5f, 0f);
        cut_scene_dino.AddComponent<Dino>();
        cut_scene_dino.AddComponent<Animator>();
        cut_scene.dino_xmark_obj = Make("dino-xmark", 7.5f, 0.7f, cut_scene_dino.transform, false);
        cut_scene.dino_egg_obj = Make("dino-egg", 7.2f, 0.2f, cut_scene_dino.transform, false);
        cut_scene.trees_obj = trees;
        cut_scene.background_obj = land.gameObject;
        cut_scene.sfx_xmark = Clip("xmark", 0.5f);
        cut_scene.sfx_got_item = Clip("got-item", 1f);
        cut_scene.sfx_player_fall = Clip("player-fall", 0.5f);
    }

    /// <summary>
    /// Each archer's Bow gets a new root object named after the archer plus -arrows, such as
    /// player2-arrows, so the two archers' arrows have separate holders.
    /// </summary>
    static GameObject Archer<T>(string name, float x, float y, GameObject arrow, GameObject arrow_up) where T : MonoBehaviour, new()
    {
        var archer = Make(name, x, y);
        Sprite(archer, 0.6f, 0.8f);
        archer.AddComponent<T>();
        var bow = archer.AddComponent<Bow>();
        bow.parent = Make(name + "-arrows", 0f, 0f);
        bow.type_arrow = arrow;
        bow.type_arrow_up = arrow_up;
        archer.AddComponent<Animator>();
        archer.AddComponent<AudioSource>();
        archer.AddComponent<Collider2D>();
        return archer;
    }

    /// <summary>
    /// The object is deactivated last, after its parent and position are set.
    /// </summary>
    static GameObject Make(string name, float x, float y, Transform parent = null, bool active = true, float z = 0f)
    {
        var obj = new GameObject(name);
        obj.transform.parent = parent;
        obj.transform.position = new Vector3(x, y, z);
        obj.SetActive(active);
        return obj;
    }

    /// <summary>An object that the scripts copy; a blank sprite of the given size with a box collider.</summary>
    static GameObject Prefab(string name, float width, float height)
    {
        // Host.Asset makes the object outside the scene, so its scripts get no messages until a
        // copy is made.
        var prefab = Host.Asset(name);
        Sprite(prefab, width, height);
        prefab.AddComponent<Collider2D>();
        return prefab;
    }

    static void Sprite(GameObject obj, float width, float height) =>
        obj.AddComponent<SpriteRenderer>().size = new Vector2(width, height);

    /// <summary>A silent clip of the given length.</summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
}
