/*
 * Runs a boss fight: it tracks health and the health bar, floats the boss on two easing
 * oscillations, and starts one of three weapon components on the same object after 1.5 s with all
 * of them idle. Reaching exactly half health makes the boss invincible and forces a floating-bomb
 * sweep. The sweep crosses the screen twice, then the boss returns to where it started and fires a
 * blast shot. At zero health it resets the weapons, drifts off the right edge with repeated
 * explosions, then calls Main.core.play_ending and deactivates itself. init restores every value,
 * so the fight can be restarted.
 */
using UnityEngine;
using UnityEngine.UI;

public class Boss : MonoBehaviour
{
    private enum speedMode { accelerate, decelerate }
    //--- PUBLIC
    public GameObject ui_boss;
    public GameObject ui_boss_health;
    public GameObject boss_aim_timer;
    //--- PUBLIC

    //--- AUDIO
    AudioSource audio_source;
    public AudioClip sound_damage;
  
    public AudioClip sound_dead;
    public AudioClip sound_explosion;
    
    float sound_explosion_timer;
    //--- AUDIO

    Animator animator;

    /// <summary>
    /// full_hp is the starting health; half of it (35 of 70) triggers the forced bomb sweep and
    /// unlocks the random third attack.
    /// </summary>
    int full_hp;
    int hp;
    bool is_dead;
    bool invincible;
    bool leaving_scene;
    //--- MOVEMENT
    float y_float_speed;
    float y_float_speed_delta;
    float y_float_speed_max;
    float y_float_direction;
    speedMode y_float_speed_mode;

    float x_float_speed;
    float x_float_speed_delta;
    float x_float_speed_max;
    float x_float_direction;
    speedMode x_float_speed_mode;
    bool movement_enabled;
    //--- MOVEMENT

    bool attack_enabled;
    float attack_cooldown;

    BossVerticalLaser vertical_laser;
    BossBlastShot blast_shot;

    //--- SPECIAL
    BossFloatingBomb floating_bomb;
    /// <summary>
    /// Where the bomb sweep began; the boss snaps back here when the sweep ends.
    /// </summary>
    Vector3 floating_bomb_init_position;
    /// <summary>
    /// Counts the off-screen wraps left in a bomb sweep; a sweep starts it at 2.
    /// </summary>
    float floating_bomb_loop;
    //--- SPECIAL
    //--- SPECIAL
    bool force_floating_bomb_attack;
    //--- SPECIAL

    Vector3 original_position;

    //--- PRIVATES
    private float halfWidth;
   
    void Start ()
    {
        audio_source = GetComponent<AudioSource>();
        animator = GetComponent<Animator>();
        vertical_laser = GetComponent<BossVerticalLaser>();
        blast_shot = GetComponent<BossBlastShot>();
        floating_bomb = GetComponent<BossFloatingBomb>();
        original_position = this.transform.position;
        // Half the sprite width, used to test whether the boss is fully past a screen edge.
        this.halfWidth = this.GetComponent<SpriteRenderer>().bounds.extents.x;

        init();
    }

    public void init ()
    {
        boss_aim_timer.GetComponent<Text>().text = "";
        transform.position = original_position;

        full_hp = 70;
        hp = full_hp;
        is_dead = false;
        invincible = false;
        leaving_scene = false;
        update_healthbar();

        x_float_speed = 0;
        x_float_speed_delta = 0.015f;
        x_float_speed_max = 2.4f;
        x_float_direction = -1f;
        x_float_speed_mode = speedMode.accelerate;

        y_float_speed = 0f;
        y_float_speed_delta = 0.005f;
        y_float_speed_max = 0.3f;
        y_float_direction = -1f;
        y_float_speed_mode = speedMode.accelerate;

        // Attacks and floating stay off until enable_AI is called.
        movement_enabled = false;

        attack_enabled = false;
        attack_cooldown = 1.5f;
        // Each weapon's init does nothing until that weapon's own Start has run, and those Starts
        // call init themselves, so calling init this early is harmless.
        vertical_laser.init();
        blast_shot.init();
        floating_bomb.init();

        force_floating_bomb_attack = false;

        // Rebind returns the animator to its default state, dropping any death or low-health state
        // from an earlier fight.
        animator.Rebind();
    }

    public void enable_AI()
    {
        attack_enabled = true;
        movement_enabled = true;
    }

    public int get_hp()
    {
        return hp;
    }

    public void take_damage(int value)
    {
        // Hits are ignored once health is gone or while invincible, including during the whole
        // bomb sweep.
        if (hp <= 0 || invincible) { return; }
        hp -= value;
        update_healthbar();

        // Each arrow deals 1, so with 70 hp the seventieth counted hit lands on 0 and ends the
        // fight.
        if (hp == 0)
        {
            movement_enabled = false;
            attack_enabled = false;
            is_dead = true;
            leaving_scene = true;

            boss_aim_timer.GetComponent<Text>().text = "";
            // Re-initialising the weapons clears their aim lines and removes their bullets before
            // the exit drift.
            vertical_laser.init();
            blast_shot.init();
            floating_bomb.init();
            force_floating_bomb_attack = false;

            audio_source.volume = 0.5f;
            audio_source.PlayOneShot(sound_dead);
            sound_explosion_timer = 0f;

            animator.SetTrigger("die");

            Main.core.fade_out_boss_bgm();
        }
        else
        {
            // At exactly half health (35 of 70) the boss becomes invincible and its next attack is
            // forced to be the bomb sweep; invincibility is lifted only when that sweep ends.
            if (hp == full_hp / 2)
            {
                invincible = true;
                force_floating_bomb_attack = true;
                animator.SetTrigger("low_health");
            }

            animator.SetTrigger("take_damage");

            audio_source.volume = 0.5f;
            audio_source.PlayOneShot(sound_damage);
        }
    }

    /////////////////////////////////////////////////
    /// Collision Check
    /////////////////////////////////////////////////
    void OnTriggerEnter2D(Collider2D other)
    {
        // The arrow is destroyed on contact even when take_damage ignores the hit.
        if (other.gameObject.tag == "arrow")
        {
            int damage_value = 1;
            take_damage(damage_value);

            Destroy(other.gameObject);
        }
    }
    //--- Collision Check

    /////////////////////////////////////////////////
    /// Update
    /////////////////////////////////////////////////
    void Update ()
    {
        if (is_dead)
        {
            // While leaving_scene is true the boss drifts out; after that it waits for the final
            // explosion to finish before ending the game.
            if (leaving_scene)
            {
                // The camera's pixel size, mapped to world space, gives the world position of the
                // top-right screen corner, whose x is the right edge.
                Vector2 boundary = Camera.main.pixelRect.size;
                Vector2 point = Camera.main.ScreenToWorldPoint(boundary);
                float camera_right_bound = point.x;

                // The boss drifts right and slightly down until its x minus a full sprite width
                // passes the right edge.
                if (transform.position.x - halfWidth * 2 < camera_right_bound)
                {
                    transform.position += Vector3.right * Time.deltaTime * 1.2f;
                    transform.position += Vector3.down * Time.deltaTime * 0.1f;

                    // The explosion sound restarts every 0.5 s; the timer was set to 0 on death,
                    // so the first one plays at once.
                    sound_explosion_timer = sound_explosion_timer - Time.deltaTime;
                    if(sound_explosion_timer < 0f)
                    {
                        sound_explosion_timer = 0.5f;

                        audio_source.Stop();
                        audio_source.PlayOneShot(sound_explosion);
                    }
                }
                else
                {
                    // Once the boss is off screen, the last explosion is assigned as the source's
                    // own clip, so isPlaying can report when it has finished.
                    leaving_scene = false;

                    audio_source.Stop();
                    audio_source.clip = sound_explosion;
                    audio_source.loop = false;
                    audio_source.Play();
                }
            }
            else
            {
                if (!audio_source.isPlaying)
                {
                    Main.core.play_ending();

                    this.gameObject.SetActive(false);
                }
            }
        }

        // Weapon selection runs while attacks are enabled, but its cooldown advances only when no
        // weapon is busy.
        if (attack_enabled) { attack_trigger(); }

        // Floating pauses while the vertical laser or bomb sweep fires, and while timeScale is 0,
        // since the speed ramps advance per frame rather than per second and would otherwise keep
        // changing during a pause.
        if (movement_enabled && !vertical_laser.is_firing && !floating_bomb.is_firing && Time.timeScale != 0)
        {
            float_horizontally();
            float_vertically();

            // The boss faces the first player: left when it is to the player's right, otherwise
            // right.
            if (transform.position.x > Main.core.p1().transform.position.x)
            {
                animator.SetTrigger("left");
            }
            else
            {
                animator.SetTrigger("right");
            }
        }

        // During the sweep, invincibility is set again every frame.
        if (floating_bomb.is_firing)
        {
            invincible = true;
            floating_bomb_attack_pattern();
        }
	}

    void floating_bomb_attack_pattern()
    {
        if (!floating_bomb.is_active()) { return; }

        // With wraps left, the boss slides left at x_float_speed_max (2.4 units/s). Once it is
        // fully past the left edge, it reappears a full width beyond the right edge and uses up
        // one wrap.
        if (floating_bomb_loop > 0)
        {
            Vector3 new_position = transform.position;
            new_position.x -= x_float_speed_max * Time.deltaTime;

            Vector2 boundary = Camera.main.pixelRect.size;
            Vector2 point = Camera.main.ScreenToWorldPoint(boundary);
            // The left edge is taken as the negative of the right edge.
            float camera_left_bound = point.x * (-1);

            if (new_position.x + halfWidth < camera_left_bound)
            {
                floating_bomb_loop = floating_bomb_loop - 1;
                new_position.x = point.x + halfWidth * 2;
            }

            transform.position = new_position;
        }
        else if (floating_bomb_loop == 0)
        {
            // With no wraps left, the boss slides on until it passes its starting x. It then snaps
            // back there, stops dropping bombs, drops its invincibility and starts a blast shot at
            // once.
            Vector3 new_position = transform.position;
            new_position.x -= x_float_speed_max * Time.deltaTime;

            if (new_position.x < floating_bomb_init_position.x)
            {
                new_position = floating_bomb_init_position;

                floating_bomb.stop_trigger();
                invincible = false;
                blast_shot.trigger();
            }

            transform.position = new_position;
        }

        if (transform.position.x > Main.core.p1().transform.position.x)
        {
            animator.SetTrigger("left");
        }
        else
        {
            animator.SetTrigger("right");
        }
    }

    void attack_trigger()
    {
        // The 1.5 s cooldown counts down only while all three weapons are idle, including while
        // earlier bullets are still alive.
        if (!vertical_laser.is_active() && !blast_shot.is_active() && !floating_bomb.is_active())
        {
            attack_cooldown -= Time.deltaTime;

            if (attack_cooldown <= 0)
            {
                attack_cooldown = 1.5f;

                // A pending forced sweep takes precedence over the random choice and is used once.
                if (this.force_floating_bomb_attack)
                {
                    this.force_floating_bomb_attack = false;
                    floating_bomb_attack();
                    return;
                }

                random_attack();
            }
        }
    }

    void floating_bomb_attack()
    {
        floating_bomb_init_position = transform.position;
        // Two wraps means the boss crosses the screen twice before heading back to its start.
        floating_bomb_loop = 2;

        floating_bomb.trigger();
    }

    void random_attack()
    {
        // The int form of Random.Range excludes its upper bound, so value is 0 (laser) or 1 (blast
        // shot). At or below half health, a second coin flip replaces it with 2 (bomb sweep) half
        // the time.
        int value = Random.Range(0, 2);
        if (hp <= full_hp / 2 && Random.Range(0, 2) == 0){ value = 2; }

        switch (value)
        {
            case 0:
                vertical_laser.trigger();
                break;

            case 1:
                blast_shot.trigger();
                break;

            case 2:
                floating_bomb_attack();
                break;
        }
    }

    /// <summary>
    /// Speed changes by a fixed step per frame. At 0.015 per frame it reaches 2.4 after 160 frames,
    /// then takes 160 more to fall back to 0, when the direction flips. Flipping the sign of the
    /// step switches between speeding up and slowing down.
    /// </summary>
    void float_horizontally()
    {
        x_float_speed += x_float_speed_delta;

        if (x_float_speed_mode == speedMode.decelerate && x_float_speed <= 0)
        {
            x_float_speed_delta *= -1;
            x_float_direction *= -1;
            x_float_speed_mode = speedMode.accelerate;
        }
        else if (x_float_speed_mode == speedMode.accelerate && x_float_speed >= x_float_speed_max)
        {
            x_float_speed_delta *= -1;
            x_float_speed_mode = speedMode.decelerate;
        }

        this.transform.position += Vector3.right * x_float_direction * x_float_speed * Time.deltaTime;
    }

    /// <summary>
    /// The same cycle runs on the vertical axis: 0.005 per frame up to 0.3 takes 60 frames each
    /// way.
    /// </summary>
    void float_vertically()
    {
        y_float_speed += y_float_speed_delta;

        if (y_float_speed_mode == speedMode.decelerate && y_float_speed <= 0)
        {
            y_float_speed_delta *= -1;
            y_float_direction *= -1;
            y_float_speed_mode = speedMode.accelerate;
        }
        else if (y_float_speed_mode == speedMode.accelerate && y_float_speed >= y_float_speed_max)
        {
            y_float_speed_delta *= -1;
            y_float_speed_mode = speedMode.decelerate;
        }

        this.transform.position += Vector3.up * y_float_direction * y_float_speed * Time.deltaTime;
    }
    //--- Update

    /////////////////////////////////////////////////
    /// Boss Information UI
    /////////////////////////////////////////////////
    void update_healthbar()
    {
        // The bar is scaled horizontally by the fraction of health left, e.g. 35 of 70 gives 0.5;
        // the float cast prevents integer division.
        ui_boss_health.transform.localScale = new Vector3((float)hp / full_hp, 1f, 1f);
    }
    //--- Boss Information UI
}
