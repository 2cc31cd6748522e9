/*
 * Damage trigger for a projectile: touching a living player deals 1 damage and removes the
 * projectile, unless that hit ended the game.
 */
using UnityEngine;

public class DinoFireball : MonoBehaviour
{
    private Vector3 delta;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Spawn(Transform target) {
    }

    void OnTriggerEnter2D(Collider2D other) {
        // Only the player object itself counts, and a player who is not alive, such as one
        // teleporting out, takes no damage.
        if (other.gameObject == Main.core.p1().gameObject && Main.core.p1().is_alive) {
            int value = 1;
            Main.core.p1().take_damage(value);
            if (!Main.core.is_gameover) {
                Destroy(gameObject);
            }
        }

        if (other.gameObject == Main.core.p2().gameObject && Main.core.p2().is_alive) {
            int value = 1;
            Main.core.p2().take_damage(value);
            if (!Main.core.is_gameover) {
                Destroy(gameObject);
            }
        }
    }
}
