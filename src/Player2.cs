/*
 * Player 2's avatar, matching Player in movement, firing, teleporting and damage but using its own
 * inputs: Fire2 and the Horizontal2 and Vertical2 axes. Unlike player 1, init leaves it not alive
 * and parks it 0.6 units above the top edge, the spot where teleport_out ends. It stays off screen
 * until Main sees Fire2 or Jump and calls teleport_in. A final death needs player 1 to be down as
 * well.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public class Player2 : MonoBehaviour
{
    /// <summary>
    /// A fresh life has 1, so one hit ends it.
    /// </summary>
    int health;
    [Range(0f, 10f)] public float velocityMoveSpeed = 3f;
    public float positionMoveSpeed = 0.04f;
    [HideInInspector] public bool can_move;
    public bool shoot_up;
    public bool is_teleporting_in;
    public bool is_teleporting_out;
    public bool is_alive;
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
        var _w = Camera.main.ScreenToWorldPoint(bounds);
        var w = _w.x * -1f;
        minX = w + extent;
        // Negated top-right world x plus the half width; a corner at x 5 with extent 0.5 gives
        // limits -4.5 and 4.5.
        maxX = minX * -1f;

        can_move = false;
        is_teleporting_in = false;
        is_teleporting_out = false;
        is_alive = false;

        // The same height teleport_out climbs to, so player 2 starts where a departed one would
        // rest.
        var position = new Vector3(0, _w.y + 0.6f, 0);
        transform.position = position;

        health = 1;

        shoot_up = false;

        is_dead = false;

        // Stops auto-fire left over from a previous run.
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
            // Falls at 3 units per second to y 0, then gets life, health 1 and control back.
            if (transform.position.y > 0f) {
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
            // Climbs until 0.6 above the top edge; is_alive has been false since teleport_out.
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
            bool should_start = CrossPlatformInputManager.GetButtonDown("Fire2");
            bool should_stop = CrossPlatformInputManager.GetButtonUp("Fire2");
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

        _vx = CrossPlatformInputManager.GetAxisRaw("Horizontal2");
        _vy = CrossPlatformInputManager.GetAxisRaw("Vertical2");

        // Up to positionMoveSpeed per axis each physics step, clamped to the box; z becomes 0 from
        // the Vector2.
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

            // 1Pが出ているなら条件分岐で助けてもらう
            if (Main.core.p1().is_alive) {
                teleport_out();
            }
            else {
                // Final only when player 1 is not alive either; is_gameover then stops time.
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
            // A plain shoot animation turns into shoot-up once shoot_up is on.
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
        // First arrow immediately, then one every bow.autoFireRate seconds.
        InvokeRepeating("ShootArrow", 0, bow.autoFireRate);
    }
    public void stop_auto_fire() {
        set_animation("run");
        CancelInvoke("ShootArrow");
    }
    void set_animation(string name) {
        // Resets the last trigger so a stale one cannot fire later.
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

        // Starts at x 0 on the top edge; Update lowers it.
        Vector3 position = new Vector3(0, w.y, 0);
        transform.position = position;

        anim_teleport();
    }

    public void teleport_out() {
        stop_auto_fire();

        audio_source.PlayOneShot(sound_teleport);
        can_move = false;
        // Main allows another join only after is_teleporting_out clears at the end of the climb.
        is_alive = false;
        is_teleporting_out = true;
        anim_teleport();
    }
}
