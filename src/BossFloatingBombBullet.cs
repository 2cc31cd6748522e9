/*
 * A bomb that takes one or two arrow hits, damages a living player it touches, and removes itself
 * once it is fully off either side of the screen.
 */
using UnityEngine;

public class BossFloatingBombBullet : MonoBehaviour
{
    Animator animator;
    public AudioClip sound_damage;
    public AudioClip sound_dead;
    AudioSource audio_source;

    float hp;
    float halfWidth;

    // Use this for initialization
    void Start ()
    {
        animator = GetComponent<Animator>();
        audio_source = GetComponent<AudioSource>();
        // The int form of Random.Range excludes 3, so hp is 1 or 2, held as a float.
        hp = Random.Range(1, 3);
        this.halfWidth = this.GetComponent<SpriteRenderer>().bounds.extents.x;
    }
	
	// Update is called once per frame
	void Update ()
    {
        Vector2 boundary = Camera.main.pixelRect.size;
        Vector2 point = Camera.main.ScreenToWorldPoint(boundary);
        // The left edge is taken as the negative of the right edge from the camera's top-right
        // corner.
        float camera_left_bound = point.x * (-1);

        // Half the width on each side means the bomb is removed only when its whole sprite has
        // passed an edge.
        if (transform.position.x + halfWidth < camera_left_bound || point.x < transform.position.x - halfWidth)
        {
            Destroy(this.gameObject);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "arrow")
        {
            Destroy(other.gameObject);
            hp = hp - 1;

            if (hp == 0)
            {
                // PlayClipAtPoint plays the sound from a separate temporary source, so destroying
                // the bomb does not cut it off.
                AudioSource.PlayClipAtPoint(sound_dead, transform.position);
                Destroy(this.gameObject);
            }
            else
            {
                animator.SetTrigger("take_damage");
                audio_source.volume = 0.3f;
                audio_source.PlayOneShot(sound_damage);
            }
        }
        else if (other.gameObject == Main.core.p1().gameObject && Main.core.p1().is_alive)
        {
            int damage_value = 1;
            Main.core.p1().take_damage(damage_value);
            // The bomb stays in place if the hit ended the game.
            if (!Main.core.is_gameover)
            {
                Destroy(this.gameObject);
            }
        }
        else if (other.gameObject == Main.core.p2().gameObject && Main.core.p2().is_alive)
        {
            int damage_value = 1;
            Main.core.p2().take_damage(damage_value);
            if (!Main.core.is_gameover)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
