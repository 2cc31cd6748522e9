/*
 * Player 1's avatar: holding Fire1 auto-fires through the Bow component, and the Horizontal and
 * Vertical axes move it inside a box fitted to the screen width. Its flags form a life cycle that
 * Main reads. teleport_in drops it from the top edge to y 0 and makes it alive. One hit either
 * sends it up out of sight when player 2 is alive, or stops it until init and sets Main's game
 * over.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public class Player : MonoBehaviour
{
    /// <summary>
    /// A fresh life has 1, so a single 1-damage hit ends it.
    /// </summary>
    int health;
    [Range(0f, 10f)] public float velocityMoveSpeed = 3f;
    public float positionMoveSpeed = 0.04f;
    [HideInInspector] public bool can_move;
    public bool shoot_up;
    public bool is_teleporting_in;
    public bool is_teleporting_out;
    public bool is_alive;
    /// <summary>
    /// Starting X limits only; init replaces them from the screen size, while the Y limits stay
    /// fixed.
    /// </summary>
    float minX = -4.5f;
    float maxX = 4.5f;
    float minY = -0.7f;
    float maxY = 1.49f;
    Animator animator;
    string animation_name;
    public AudioClip sound_dead;
    public AudioClip sound_teleport;
    AudioSource audio_source;
    Bow bow;

    // フームの pos に vel をそのまま交わしたいのでfloat
    float _vx;
    float _vy;

    /// <summary>
    /// Set only by a final death; Update then does nothing until init.
    /// </summary>
    bool is_dead;

    // Start is called before the first frame update
    void Awake()
    {
        animator = GetComponent<Animator>();
        audio_source = GetComponent<AudioSource>();
        bow = GetComponent<Bow>();

        init();

        set_animation("run");
    }

    public void init() {
        var extent = GetComponent<SpriteRenderer>().bounds.extents.x;

        var bounds = Camera.main.pixelRect.size;
        // Negated world x of the screen's top-right pixel corner; with that corner at x 5 and
        // extent 0.5, minX is -4.5 and maxX 4.5, keeping the sprite fully on screen.
        var w = Camera.main.ScreenToWorldPoint(bounds).x * -1f;
        minX = w + extent;
        maxX = minX * -1f;

        // Alive but unable to move; start_game or a finished teleport-in turns movement on.
        can_move = false;
        is_teleporting_in = false;
        is_teleporting_out = false;
        is_alive = true;
        health = 1;
        shoot_up = false;

        is_dead = false;

        // Stops auto-fire still repeating from before the restart.
        CancelInvoke("ShootArrow");

        bow.init();
    }

    // Update is called once per frame
    void Update()
    {
        if (is_dead) {
            return;
        }

        if (is_teleporting_in) {
            if (transform.position.y > 0f) {
                // Falls 3 units per second until y is 0 or below, then gets life, health 1 and
                // control back.
                transform.position += Vector3.down * Time.deltaTime * 3f;
            }
            else {
                is_teleporting_in = false;
                anim_run();
                is_alive = true;
                health = 1;
                can_move = true;
            }
        }

        if (is_teleporting_out) {
            var bounds = Camera.main.pixelRect.size;
            var w = Camera.main.ScreenToWorldPoint(bounds);
            // Rises until 0.6 units above the top edge; is_alive was already cleared by
            // teleport_out.
            if (transform.position.y < w.y + 0.6f) {
                transform.position += Vector3.up * Time.deltaTime * 3f;
            }
            else {
                is_teleporting_out = false;
                is_alive = false;
            }
        }

        // オートファイア
        if (can_move) {
            bool should_start = CrossPlatformInputManager.GetButtonDown("Fire1");
            bool should_stop = CrossPlatformInputManager.GetButtonUp("Fire1");
            if (should_start) {
                start_auto_fire();
            }
            if (should_stop) {
                stop_auto_fire();
            }
        }
    }

    void FixedUpdate() {
        if (Main.core.is_gameover || !can_move || Time.timeScale == 0f) {
            return;
        }

        _vx = CrossPlatformInputManager.GetAxisRaw("Horizontal");
        _vy = CrossPlatformInputManager.GetAxisRaw("Vertical");

        // Each physics step moves up to positionMoveSpeed per axis; at 0.04 with a 0.02 s fixed
        // step that is 2 units per second. Assigning a Vector2 sets z to 0.
        var newX = Mathf.Clamp(transform.position.x + _vx * positionMoveSpeed, minX, maxX);
        var newY = Mathf.Clamp(transform.position.y + _vy * positionMoveSpeed, minY, maxY);
        transform.position = new Vector2(newX, newY);
    }

    private void LateUpdate()
    {
    }

    ////// 特殊アクション
    public void take_damage(int value) {
        health -= value;
        if (health <= 0) {
            audio_source.PlayOneShot(sound_dead);
            is_alive = false;

            // 2Pが出ているなら条件分岐で助けてもらう
            if (Main.core.p2().is_alive) {
                teleport_out();
            }
            else {
                // With no partner alive the death is final: firing stops, the die animation plays
                // and is_gameover freezes the game.
                is_dead = true;
                CancelInvoke("ShootArrow");
                set_animation("die");
                Main.core.is_gameover = true;
            }
        }
    }
    public void anim_dead() {
        set_animation("die");
    }
    public void anim_pick() {
        set_animation("pick");
    }
    public void anim_run() {
        set_animation("run");
    }
    public void anim_stand() {
        set_animation("stand");
    }
    public void anim_teleport() {
        set_animation("teleport");
    }
    public void anim_walk() {
        set_animation("walk");
    }
    void ShootArrow() {
        if (shoot_up) {
            // If firing began before shoot_up was set, the animation turns to shoot-up at the next
            // arrow.
            if (animation_name == "shoot") {
                set_animation("shoot-up");
            }
            bow.shoot_arrow_up();
            return;
        }
        bow.shoot_arrow();
    }
    void start_auto_fire() {
        if (shoot_up) {
            set_animation("shoot-up");
        }
        else {
            set_animation("shoot");
        }
        // Zero delay fires the first arrow at once, then one every bow.autoFireRate seconds until
        // CancelInvoke.
        InvokeRepeating("ShootArrow", 0, bow.autoFireRate);
    }
    public void stop_auto_fire() {
        set_animation("run");
        CancelInvoke("ShootArrow");
    }
    void set_animation(string name) {
        // Clears the previous trigger so one not yet used by the Animator cannot fire later.
        if (!string.IsNullOrEmpty(animation_name)) {
            animator.ResetTrigger(animation_name);
        }
        animation_name = name;
        animator.SetTrigger(animation_name);
    }

    public void teleport_in() {
        audio_source.PlayOneShot(sound_teleport);
        can_move = false;
        is_teleporting_in = true;

        var bounds = Camera.main.pixelRect.size;
        var w = Camera.main.ScreenToWorldPoint(bounds);

        // Placed at x 0 on the top edge; Update then lowers it.
        Vector3 position = new Vector3(0, w.y, 0);
        transform.position = position;

        anim_teleport();
    }

    public void teleport_out() {
        stop_auto_fire();

        audio_source.PlayOneShot(sound_teleport);
        can_move = false;
        // is_alive clears at once, but Main's respawn check also waits for is_teleporting_out to
        // clear when the rise ends.
        is_alive = false;
        is_teleporting_out = true;
        anim_teleport();
    }
}
