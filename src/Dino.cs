/*
 * Drives one dino enemy. Once enable_AI or start_attack is called, it paces randomly inside an x
 * range, fires fireballs at a living player on a cooldown, and loses hit points to arrows. Awake
 * sets all starting values, and Update runs movement and attack only while their flags are on.
 * After death the dino drifts with the scrolling background. Once it is dead or leaving and goes
 * off screen, it raises toBeDeleted.
 */
using UnityEngine;

public class Dino : MonoBehaviour {
    Animator animator;

    bool is_dead;
    /// <summary>
    /// Whole numbers only, so the hp == 0 check after each decrement is exact.
    /// </summary>
    float hp;

    //movement
    private enum direction { up, down, left, right };
    /// <summary>
    /// The band the dino paces in while movement is enabled. enable_random_movement_for_ending
    /// narrows it.
    /// </summary>
    private float min_position_x;
    private float max_position_x;
    bool movement_enabled;
    direction move_direction;
    float move_speed;
    /// <summary>
    /// The x the dino walks toward in the current direction. A new target is chosen on each turn.
    /// </summary>
    float move_to_position;

    //attack
    bool attack_enabled;
    /// <summary>
    /// The first attack comes 2 seconds after attacking is enabled, and every later one 10 seconds
    /// after the one before.
    /// </summary>
    float attack_cooldown;
    public GameObject fireball_type;
    GameObject fireball_parent;
    float fireball_speed;

    //sound
    public AudioClip sound_damage;
    public AudioClip sound_dead;
    AudioSource audio_source;

    //destroy object for ending
    public bool toBeDeleted;
    private bool leaving_scene;

	//headdband
	public GameObject headband_type;
	private GameObject bunny_headband;

    void Awake() {
        animator = GetComponent<Animator>();

        is_dead = false;
        // With int arguments Random.Range excludes its upper bound, so hp starts at 1 or 2.
        hp = Random.Range(1, 3);

        //movement
        min_position_x = 1.4f;
        max_position_x = 5.3f;
        movement_enabled = false;
        move_direction = direction.left;
        RandomizeMoveSpeed();
        move_to_position = Random.Range(min_position_x, max_position_x);

        //attack
        attack_enabled = false;
        attack_cooldown = 2.0f;
        // Found by name in the scene; each fireball is parented under it.
        fireball_parent = GameObject.Find("dino-fireballs");
        fireball_speed = 0.9f;

        //destroy object for ending
        toBeDeleted = false;
        leaving_scene = false;

        audio_source = gameObject.GetComponent<AudioSource>();
    }

    // Start is called before the first frame update
    void Start() {
		
    }

    // Update is called once per frame
    void Update() {
        // A dead dino takes no input or attacks and moves right with the background's scroll
        // speed.
        if (is_dead) {
            //scroll to the right when dead
            transform.position += Time.deltaTime * Vector3.right * Main.core.BackgroundScrollSpeed();
            return;
        }

        if (movement_enabled) {
            randomize_movement();
        }

        if (attack_enabled) {
            AttackTrigger();
        }
    }

    //has to have collider on movement_screen
    void OnBecameInvisible() {
        if (is_dead || leaving_scene) {
            toBeDeleted = true;
        }
    }

    void OnTriggerEnter2D(Collider2D other) {
        // Only objects tagged "arrow" count, and hits after death are ignored.
        if (is_dead || other.tag != "arrow") {
            return;
        }

        //destroy arrow
        Destroy(other.gameObject);

        //decrement hp
        hp--;

        if (hp == 0) {
            is_dead = true;
            animator.SetTrigger("die");

			//CUTE
			if (bunny_headband != null) { //in some cases you may not have headband
				bunny_headband.transform.localPosition += Vector3.down * 0.433f;
			}
			//END CUTE

			audio_source.PlayOneShot(sound_dead);
		} else {
            // A knockback of 0.2 units to the right. Volume stays at 0.5 for every later clip on
            // this source.
            transform.position += Vector3.right * 0.2f;
            audio_source.volume = 0.5f;
            audio_source.PlayOneShot(sound_damage);
        }
    }

    void AttackTrigger() {
        attack_cooldown -= Time.deltaTime;
        if (attack_cooldown <= 0) {
            animator.SetTrigger("attack");
            shoot_fireball();

            attack_cooldown = 10.0f;
        }
    }

    /// <summary>
    /// Picks player 1 unless that player is dead. During the boss status, player 2 is chosen
    /// whenever alive.
    /// </summary>
    void shoot_fireball() {
        //find target
        //pos of dino's mouth
        Vector3 dinoMouthPos = transform.position + Vector3.left * 0.5f + Vector3.up * 0.05f;
        //player pos
        GameObject player_obj = Main.core.p1().gameObject;
        if (!Main.core.p1().is_alive) {
            player_obj = Main.core.p2().gameObject;
        }
        if (Main.core.status == Main.GameStatus.boss && Main.core.p2().is_alive) {
            player_obj = Main.core.p2().gameObject;
        }

        Vector3 player_dir = player_obj.transform.position - dinoMouthPos;
        player_dir.Normalize();
        player_dir.z = 0;
        // Normalizing included z, so zeroing it can leave a short planar vector. Tripling x and y
        // until one reaches 0.5 keeps the shot from being weak: (0.3, 0.2) becomes (0.9, 0.6).
        while(Mathf.Abs(player_dir.x) < 0.5f && Mathf.Abs(player_dir.y) < 0.5f) {
            player_dir.x *= 3.0f;
            player_dir.y *= 3.0f;
        }

        GameObject fb = Instantiate(fireball_type, dinoMouthPos, transform.rotation);
        fb.transform.parent = fireball_parent.transform;
        // One impulse sets the fireball's flight; nothing in this class steers it afterwards.
        fb.GetComponent<Rigidbody2D>().AddForce(player_dir * fireball_speed, ForceMode2D.Impulse);
    }

    //for ending
    public void leave_scene() {
        // Moving only happens while movement is enabled. Setting leaving_scene lets
        // OnBecameInvisible flag the dino once it has walked off screen.
        move_direction = direction.right;
        move_to_position = 15;
        move_speed = 1.2f;
        leaving_scene = true;
    }

    public void enable_AI() {
        attack_enabled = true;
        movement_enabled = true;
    }

    public void start_attack() {
        attack_enabled = true;
    }

    public void stop_attack() {
        attack_enabled = false;
    }

    /// <summary>
    /// Walks toward move_to_position. On arrival it reverses, picks a new speed and picks a new
    /// target at least 2.5 units away, clamped to the band.
    /// </summary>
    void randomize_movement() {
        if (move_direction == direction.left) {
            if (transform.position.x > move_to_position) {
                transform.position += Time.deltaTime * Vector3.left * move_speed;
            } else {
                move_direction = direction.right;
                RandomizeMoveSpeed();
                // For example, x = 1.4 with max 5.3 draws from 2.5 to 3.9, giving a target between
                // 3.9 and 5.3.
                move_to_position = Mathf.Min(transform.position.x + Random.Range(2.5f, max_position_x - transform.position.x), max_position_x);
            }
            return;
        }

        if (move_direction == direction.right) {
            if (transform.position.x < move_to_position) {
                transform.position += Time.deltaTime * Vector3.right * move_speed;
            } else {
                move_direction = direction.left;
                RandomizeMoveSpeed();
                // For example, x = 5.3 with min 1.4 draws from 2.5 to 3.9, giving a target between
                // 1.4 and 2.8.
                move_to_position = Mathf.Max(transform.position.x - Random.Range(2.5f, transform.position.x - min_position_x), min_position_x);
            }
        }
    }

    void RandomizeMoveSpeed() {
        // Speed is drawn from 0.09 to 0.7 units per second on each turn.
        move_speed = Random.Range(0.09f, 0.7f);
    }

    //buggy dino for ending credit
    public void enable_random_movement_for_ending() {
        // The band is only 0.8 units wide, so the dino paces back and forth in a small space near
        // where the ending left it.
        min_position_x = -2.8f;
        max_position_x = -2.0f;

        movement_enabled = true;
    }
}
