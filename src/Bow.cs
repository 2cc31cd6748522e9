/*
 * Spawns arrows at the bow's position under a shared parent object. shoot_arrow fires along the
 * bow's right axis with no limit, while shoot_arrow_up fires along its up axis at most once per
 * 0.2 s. init destroys every arrow under the parent and resets that cooldown.
 */
using UnityEngine;

public class Bow : MonoBehaviour
{
    public GameObject parent;
	public GameObject type_arrow;
    public GameObject type_arrow_up;
    public float arrowSpeed = 5f;
    public float autoFireRate = 0.4f;

    float arrow_up_cooldown;

    public void init()
    {
        arrow_up_cooldown = 0f;

        foreach (Transform child in parent.transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void shoot_arrow()
    {
        Vector3 offset = transform.position;
        // Forward arrows start 0.1 below the bow.
        offset.y = offset.y - 0.1f;

        GameObject arrow_GO = Instantiate(type_arrow, offset, transform.rotation);
        arrow_GO.transform.parent = parent.transform;
        arrow_GO.GetComponent<Rigidbody2D>().AddForce(transform.right * arrowSpeed, ForceMode2D.Impulse);
    }

    public void shoot_arrow_up()
    {
        // An up-arrow fires only when the cooldown is exactly 0, which Update ensures by clamping.
        if (arrow_up_cooldown == 0f)
        {
            GameObject arrow_GO = Instantiate(type_arrow_up, transform.position, transform.rotation);
            arrow_GO.transform.parent = parent.transform;
            arrow_GO.GetComponent<Rigidbody2D>().AddForce(transform.up * arrowSpeed, ForceMode2D.Impulse);
            arrow_up_cooldown = 0.2f;
        }
    }

    void Update()
    {
        // The countdown can overshoot below zero, e.g. to -0.01; the next frame clamps it to 0, so
        // firing is possible one frame after that.
        if (arrow_up_cooldown > 0)
        {
            arrow_up_cooldown -= Time.deltaTime;
        }
        else
        {
            arrow_up_cooldown = 0f;
        }
    }
}
