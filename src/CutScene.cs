/*
 * Runs the intro and ending cut scenes as a state machine that Update advances one stage at a
 * time, moving the player, dino, egg, stone and letterbox bars each frame until a position, scale
 * or timer condition switches the stage. Start records the scene-placed positions of the player,
 * dino and stone, and the stages measure against them. init resets everything to the stopped
 * state, start_intro begins the intro path, and play_ending begins the ending path. The intro ends
 * in skip_to_stage1, which hands control to Main.core.start_game once the bars have closed.
 */
using UnityEngine;

public class CutScene : MonoBehaviour {
	//fsm stuffs
	public enum Stage {
		stopped,
		player_enter,
		player_notice_treasure,
		player_walk_to_treasure,
		player_open_treasure,
		player_got_treasure,
		dino_enter,
		dino_notice_player,
		player_escape,
		player_to_stage1,

		ending_player_to_center,
		ending_stone_appear,
		ending_fall_over_stone,
		ending_drop_egg,
		ending_egg_to_dino,
		ending_dino_got_egg,
		ending_dino_escape,
		ending_dino_to_final_position,
		ending_player_chase_dino,
		ending_credit,
		ending_credit_completed,
	}
	/// <summary>
	/// Only Update reads this; stopped, and any stage without its own case, does nothing.
	/// </summary>
	private Stage stage;

	//cut scene
	public GameObject ui_cut_scene;
	public GameObject black_top;
	public GameObject black_bottom;
	public GameObject got_treasure_text;
	public GameObject ui_credits;
	public GameObject credits;
	//intro
	public GameObject player_obj;
	public GameObject player_xmark_obj;
	public GameObject treasure_obj;
	public GameObject egg_obj;
	public GameObject egg_roll_obj;
	public GameObject stone_obj;
	public GameObject dino_obj;
	public GameObject dino_xmark_obj;
	public GameObject dino_egg_obj;

	public GameObject trees_obj;
	public GameObject background_obj;

	private AudioSource audio_source;
	public AudioClip sfx_xmark;
	public AudioClip sfx_got_item;
	public AudioClip sfx_player_fall;

	//original positions
	private Vector3 position_player;
	private Vector3 position_dino;
	private Vector3 position_stone;

	//cut scene timer
	private float player_notice_treasure_timer;
	private float player_open_treasure_timer;
	private float player_got_treasure_timer;
	private float dino_notice_player_timer;
	//ending timer
	private float ending_stone_appear_timer;
	private float ending_dino_got_egg_timer;
	/// <summary>
	/// Lowered by a fixed 0.04 per frame rather than per second, so the slide after falling lasts
	/// about 50 frames (2.0 / 0.04) whatever the frame rate.
	/// </summary>
	private float player_fall_speed;

	/// <summary>
	/// Gates the Fire1 skip that Update allows during the intro stages.
	/// </summary>
	private bool can_skip_intro;

	// Start is called before the first frame update
	void Start() {
		can_skip_intro = false;

		can_skip_intro = true;

		audio_source = GetComponent<AudioSource>();

		// Read before init runs, because init moves the dino back to position_dino.
		position_player = player_obj.transform.position;
		position_dino = dino_obj.transform.position;
		position_stone = stone_obj.transform.position;
		init();
	}

	//to be called in Main.cs
	public void init() {
		stage = Stage.stopped;
		ui_credits.SetActive (false);
		black_top.transform.localScale = new Vector3(1f, 0f, 1f);
		black_bottom.transform.localScale = new Vector3(1f, 0f, 1f);
		got_treasure_text.SetActive(false);
		ui_cut_scene.SetActive(false);

		treasure_obj.SetActive(true);
		egg_obj.SetActive(false);

		dino_obj.transform.position = position_dino;
		dino_obj.SetActive(true);

		// Every child of trees_obj needs a TreeScroller, otherwise GetComponent returns null and
		// the call throws.
		foreach(Transform child in trees_obj.transform) {
			child.gameObject.GetComponent<TreeScroller>().stop_scrolling();
		}
		background_obj.GetComponent<BackgroundScroller>().stop_scrolling();
	}

	//call it inside Main.cs
	public void start_intro() {
		stage = Stage.player_enter;
		ui_cut_scene.SetActive(true);

		player_obj.transform.position = position_player;
		player_obj.GetComponent<Player>().anim_walk();
		player_obj.SetActive(true);
		player_xmark_obj.SetActive(false);
	}

	// Update is called once per frame
	void Update() {
		// Skipping works only in the intro stages, not in player_to_stage1 or the ending.
		// GetButtonUp is true only on the frame the button is released.
		if(can_skip_intro) {
			if (stage == Stage.player_enter ||
				stage == Stage.player_notice_treasure ||
				stage == Stage.player_walk_to_treasure ||
				stage == Stage.player_open_treasure ||
				stage == Stage.player_got_treasure ||
				stage == Stage.dino_enter ||
				stage == Stage.dino_notice_player ||
				stage == Stage.player_escape) {
				if(UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetButtonUp("Fire1")) {
					skip_to_stage1();
				}
			}
		}

		switch (stage) {
			default: {
				break;
			}
		//player enter
			case Stage.player_enter: {
			//black letter box gets bigger
			if (black_top.transform.localScale.y < 1f) {
				black_top.transform.localScale += Vector3.up * Time.deltaTime;
				black_bottom.transform.localScale += Vector3.up * Time.deltaTime;
			} else if (black_top.transform.localScale.y != 1f) {
				black_top.transform.localScale = Vector3.one;
				black_bottom.transform.localScale = Vector3.one;
			}

			//player walk forward until x=-4
			if (player_obj.transform.position.x < -3.9f) {
				player_obj.transform.position += Vector3.right * Time.deltaTime * 1.0f;
			} else {
				//player notice (correct) treasure
				//so we wait
				player_obj.GetComponent<Player>().anim_stand();
				player_xmark_obj.SetActive(true);
				audio_source.PlayOneShot(sfx_xmark);

				player_notice_treasure_timer = 1.0f;
				stage = Stage.player_notice_treasure;
			}
			break;
		}
		//notice treasure
			case Stage.player_notice_treasure: {
			player_notice_treasure_timer -= Time.deltaTime;
			if (player_notice_treasure_timer < 0) {
				//finish noticing
				player_obj.GetComponent<Player>().anim_walk();
				player_xmark_obj.SetActive(false);
				stage = Stage.player_walk_to_treasure;
			}
			break;
		}
		//walk to treasure
			case Stage.player_walk_to_treasure: {
			// Walks faster, at 1.5 units per second, up to x = -0.2.
			if (player_obj.transform.position.x < -0.2f) {
				//walk
				player_obj.transform.position += Vector3.right * Time.deltaTime * 1.5f;
			} else {
				//stop to look at player
				player_obj.GetComponent<Player>().anim_stand();

				player_open_treasure_timer = 0.5f;
				stage = Stage.player_open_treasure;
			}
			break;
		}
		//open treasure
			case Stage.player_open_treasure: {
			player_open_treasure_timer -= Time.deltaTime;
			if (player_open_treasure_timer < 0) {
				//open treasure
				player_obj.GetComponent<Player>().anim_pick();
				// The treasure's own Animator plays its opening through the "open" trigger.
				treasure_obj.GetComponent<Animator>().SetTrigger("open");

				//got item
				egg_obj.SetActive(true);
				got_treasure_text.SetActive(true);
				audio_source.PlayOneShot(sfx_got_item);

				player_got_treasure_timer = 2.0f;
				stage = Stage.player_got_treasure;
			}
			break;
		}
		//got treasure
			case Stage.player_got_treasure: {
			player_got_treasure_timer -= Time.deltaTime;
			if (player_got_treasure_timer < 0) {
				//hide the item
				player_obj.GetComponent<Player>().anim_stand();
				egg_obj.SetActive(false);
				got_treasure_text.SetActive(false);

				//start dino
				dino_obj.GetComponent<Animator>().SetTrigger("walk");
				dino_xmark_obj.SetActive(false);
				stage = Stage.dino_enter;
			}
			break;
		}
		//dino enter
			case Stage.dino_enter: {
			// The dino walks left at 1.5 units per second until x reaches 4.6.
			if (dino_obj.transform.position.x > 4.6) {
				//walk until x=4.6
				dino_obj.transform.position += Vector3.left * Time.deltaTime * 1.5f;
			} else {
				dino_obj.GetComponent<Animator>().SetTrigger("stand");
				dino_xmark_obj.SetActive(true);
				audio_source.PlayOneShot(sfx_xmark);

				dino_notice_player_timer = 1.0f;
				stage = Stage.dino_notice_player;
			}
			break;
		}
		//notice player
			case Stage.dino_notice_player: {
			dino_notice_player_timer -= Time.deltaTime;
			if (dino_notice_player_timer < 0) {
				//finish noticing
				dino_xmark_obj.SetActive(false);

				player_obj.GetComponent<Player>().anim_run();
				// When the escape ends, skip_to_stage1 calls start_stage1_bgm again.
				Main.core.start_stage1_bgm();

				stage = Stage.player_escape;
			}
			break;
		}
		//player escape
			case Stage.player_escape: {
			// Runs left at 4 units per second back to the recorded start x. skip_to_stage1 then
			// teleports the player to the mirrored x.
			if (player_obj.transform.position.x > position_player.x) {
				player_obj.transform.position += Vector3.left * Time.deltaTime * 4.0f;
			} else {
				//end of escape, skip to stage 1
				skip_to_stage1();
			}
			break;
		}
		//move everything back to stage 1 and start game
			case Stage.player_to_stage1: {
			// Walks left at 2 units per second to x = 0. Only after that do the bars shrink, and
			// start_game runs once their scale is no longer above 0.
			if (player_obj.transform.position.x > 0.0f) {
				player_obj.transform.position += Vector3.left * Time.deltaTime * 2.0f;
			} else {
				if (black_top.transform.localScale.y > 0f) {
					black_top.transform.localScale += Vector3.down * Time.deltaTime;
					black_bottom.transform.localScale += Vector3.down * Time.deltaTime;
				} else {
					//start game
					ui_cut_scene.SetActive(false);
					Main.core.start_game();
					stage = Stage.stopped;
				}
			}
			break;
		}

			//ending
		//player running to center
			case Stage.ending_player_to_center: {
			//turn on black letter box
			if (black_top.transform.localScale.y < 1f) {
				black_top.transform.localScale += Vector3.up * Time.deltaTime;
				black_bottom.transform.localScale += Vector3.up * Time.deltaTime;
			} else if (black_top.transform.localScale.y != 1f) {
				black_top.transform.localScale = Vector3.one;
				black_bottom.transform.localScale = Vector3.one;
			}

			//player go back to x=0 and y=player_original.y
			Vector3 target = Vector3.zero + Vector3.up * position_player.y;
			Vector3 diff = target - player_obj.transform.position;
			// Within 0.05 on both axes counts as arrived, and the exact target is set so later
			// stages start from a fixed spot.
			if(Mathf.Abs(diff.x) < 0.05f && Mathf.Abs(diff.y) < 0.05f) {
				player_obj.transform.position = target;
				ending_stone_appear_timer = 2.0f;
				stage = Stage.ending_stone_appear;
				break;
			}

			diff.Normalize();
			while (Mathf.Abs(diff.x) < 0.05f && Mathf.Abs(diff.y) < 0.05f) {
				diff.x *= 3.0f;
				diff.y *= 3.0f;
			}

			// Moves along the unit direction at 0.8 units per second.
			player_obj.transform.position += diff * Time.deltaTime * 0.8f;

			break;
		}
		//boulder appear
			case Stage.ending_stone_appear: {
			//delay
			ending_stone_appear_timer -= Time.deltaTime;
			if(ending_stone_appear_timer < 0) {
				//appear
				stone_obj.transform.position = position_stone;
				stone_obj.SetActive(true);
				stage = Stage.ending_fall_over_stone;
			}
			break;
		}
		//player run to boulder
			case Stage.ending_fall_over_stone: {
			//wait for stone to come
			if(stone_obj.transform.position.x < player_obj.transform.position.x) {
				//stone wait for player to come
				stone_obj.transform.position += Vector3.right * Time.deltaTime * background_obj.GetComponent<BackgroundScroller>().scrollSpeed;
				break;
			}

			//player fall over
			player_fall_speed = 2.0f;
			player_obj.GetComponent<Player>().anim_dead();
			audio_source.PlayOneShot(sfx_player_fall);
			//background stop scrolling
			foreach (Transform child in trees_obj.transform) {
				child.gameObject.GetComponent<TreeScroller>().stop_scrolling();
			}
			background_obj.GetComponent<BackgroundScroller>().stop_scrolling();

			stage = Stage.ending_drop_egg;
			break;
		}
		//player drop egg
			case Stage.ending_drop_egg: {
			//physics
			if (player_fall_speed > 0) {
				player_obj.transform.position += Vector3.left * Time.deltaTime * player_fall_speed;
				player_fall_speed -= 0.04f;
			} else {
				player_fall_speed = 0;
			}

			// The rolling egg appears a few frames into the slide, once speed falls below 1.8, and
			// starts from localPosition zero.
			if(player_fall_speed < 1.8f && !egg_roll_obj.activeSelf) {
				egg_roll_obj.transform.localPosition = Vector3.zero;
				egg_roll_obj.SetActive(true);
			}

			//egg roll
			if (egg_roll_obj.activeSelf) {
				// The egg rolls left at 5 units per second, spinning at 1200 degrees per second,
				// until it reaches the player's original x. Then the scene is rearranged: the
				// player goes to the mirrored x, the dino to (0, original dino y), and the egg is
				// reset to its local origin to roll toward the dino.
				if (egg_roll_obj.transform.position.x > position_player.x) {
					egg_roll_obj.transform.position += Vector3.left * Time.deltaTime * 5.0f;
					egg_roll_obj.transform.Rotate(Vector3.forward * Time.deltaTime * 1200.0f);
				} else {
					//setup dino run
					egg_roll_obj.transform.localPosition = Vector3.zero;

					//setup player
					Vector3 target_player = position_player;
					target_player.x *= -1;
					player_obj.transform.position = target_player;

					Vector3 target = Vector3.zero + Vector3.up * position_dino.y;
					dino_obj.transform.position = target;
					dino_obj.SetActive(true);
					dino_obj.GetComponent<Animator>().SetTrigger("stand-right");

					stone_obj.SetActive(false);

					stage = Stage.ending_egg_to_dino;
				}
			}
			break;
		}
		//egg go to dino
			case Stage.ending_egg_to_dino: {
			//check if egg rolls into dino hand
			if (egg_roll_obj.transform.position.x > dino_obj.transform.position.x + 0.354f) {
				//egg roll towards dino hand
				egg_roll_obj.transform.position += Vector3.left * Time.deltaTime * 4.0f;
				egg_roll_obj.transform.Rotate(Vector3.forward * Time.deltaTime * 1200.0f);
			} else {
				//hide roll egg
				egg_roll_obj.SetActive(false);
				//got item
				dino_egg_obj.SetActive(true);
				audio_source.PlayOneShot(sfx_got_item);

				ending_dino_got_egg_timer = 1.0f;
				stage = Stage.ending_dino_got_egg;
			}
			break;
		}
		//dino got egg
			case Stage.ending_dino_got_egg: {
			//wait a bit
			ending_dino_got_egg_timer -= Time.deltaTime;
			if(ending_dino_got_egg_timer < 0) {
				//run and turn aorund
				dino_obj.GetComponent<Animator>().SetTrigger("run");
				stage = Stage.ending_dino_escape;
			}
			break;
		}
		//dino escape
			case Stage.ending_dino_escape: {
			// The dino runs left to x = -6. It then jumps back to its recorded start, and
			// scrolling resumes.
			if (dino_obj.transform.position.x > -6.0f) {
				dino_obj.transform.position += Vector3.left * Time.deltaTime * 4.0f;
			} else {
				//dino move back fast and stop
				dino_obj.transform.position = position_dino;
				//background start scrolling
				foreach (Transform child in trees_obj.transform) {
					child.gameObject.GetComponent<TreeScroller>().start_scrolling();
				}
				background_obj.GetComponent<BackgroundScroller>().start_scrolling();

				stage = Stage.ending_dino_to_final_position;
			}
			break;
		}
		//move dino to final position
			case Stage.ending_dino_to_final_position: {
			//turn off black letter box
			if (black_top.transform.localScale.y > 0f) {
				black_top.transform.localScale += Vector3.down * Time.deltaTime;
				black_bottom.transform.localScale += Vector3.down * Time.deltaTime;
			}

			// The dino walks left to x = 0.9 before the player starts running after it.
			if (dino_obj.transform.position.x > 0.9f) {
				dino_obj.transform.position += Vector3.left * Time.deltaTime * 2.0f;
			} else {
				player_obj.GetComponent<Player>().anim_run();
				stage = Stage.ending_player_chase_dino;
			}

			break;
		}
		//player chase dino
			case Stage.ending_player_chase_dino: {
			// The dino and the player move on the same frames: the dino goes on to x = -2 while
			// the player, if still right of 2.5, closes in at the same speed.
			if (dino_obj.transform.position.x > -2.0f) {
				dino_obj.transform.position += Vector3.left * Time.deltaTime * 2.0f;
			} else {
				// From here the dino's own Update moves it in a narrow band, and the credits start
				// from the origin.
				dino_obj.GetComponent<Dino>().enable_random_movement_for_ending();

				ui_credits.SetActive(true);
				credits.transform.position = Vector3.zero;
				stage = Stage.ending_credit;
			}

			if (player_obj.transform.position.x > 2.5f) {
				player_obj.transform.position += Vector3.left * Time.deltaTime * 2.0f;
			}

			break;
		}
		//credit
			case Stage.ending_credit: {
			// Scrolling at 0.8 units per second up to y = 40 takes about 50 seconds.
			if (credits.transform.position.y < 40.0f) {
				credits.transform.position += Vector3.up * Time.deltaTime * 0.8f;
				break;
			}
			stage = Stage.ending_credit_completed;
			break;
		}
		//completed credit
			case Stage.ending_credit_completed: {
			// Reloading the active scene by build index restarts the whole game.
			if (UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetButtonUp("Fire1")) {
				UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
			}
			break;
		}
			case Stage.stopped: {
			break;
		}
		}
	}

	//this operation is irreversible
	public void skip_to_stage1() {
		Main.core.start_stage1_bgm();

		//change player animation to running
		player_obj.GetComponent<Player>().anim_run();

		//instanly move player back to lowest position, to cover the transition effect
		Vector3 target = position_player;
		target.x *= -1;
		player_obj.transform.position = target;

		//move dino off screen
		dino_obj.SetActive(false);
		player_xmark_obj.SetActive(false);
		treasure_obj.SetActive(false);
		egg_obj.SetActive(false);

		//start background scroller
		foreach (Transform child in trees_obj.transform) {
			child.gameObject.GetComponent<TreeScroller>().start_scrolling();
		}
		background_obj.GetComponent<BackgroundScroller>().start_scrolling();

		//start player to the left until its x==0
		stage = Stage.player_to_stage1;
	}

	/// <summary>
	/// The bars restart from scale 0. The player's position is not reset, so
	/// ending_player_to_center steers it from wherever it is.
	/// </summary>
	public void play_ending() {
		Main.core.start_stage1_bgm();
		black_top.transform.localScale = new Vector3(1f, 0f, 1f);
		black_bottom.transform.localScale = new Vector3(1f, 0f, 1f);
		got_treasure_text.SetActive(false);
		ui_cut_scene.SetActive(true);

		player_obj.GetComponent<Player>().anim_run();
		stage = Stage.ending_player_to_center;
	}
}
