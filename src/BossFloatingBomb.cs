/*
 * Drops bombs straight down from under the boss while firing. trigger starts the stream and
 * stop_trigger ends it, while the boss moves the object. is_active stays true until every bomb
 * parented to the container under "dynamic-object" is gone.
 */
using UnityEngine;

public class BossFloatingBomb : MonoBehaviour
{
    public GameObject bullet_type;
    public AudioClip fire_sound;

    GameObject bu_gameobj;
    AudioSource audio_source;

    GameObject weapon_gameobj;
    GameObject bullet_gameobj;

    float bullet_timer;
    public bool is_firing;
    bool is_bullet_active;

    bool start_has_called = false;

    void Start()
    {
        this.start_has_called = true;

        weapon_gameobj = new GameObject();
        weapon_gameobj.name = "floating-bomb";
        weapon_gameobj.transform.parent = this.transform;

        audio_source = weapon_gameobj.AddComponent<AudioSource>();
        this.audio_source.volume = 0.2f;

        init();
    }

    public void init()
    {
        // Skipped until Start has created the sound source; Start calls init itself.
        if (!this.start_has_called) { return; }

        // Re-initialising destroys the old container together with any bombs still falling.
        if (bullet_gameobj != null)
        {
            Destroy(bullet_gameobj);
        }

        bullet_gameobj = new GameObject();
        bullet_gameobj.name = "floating-bomb";
        bullet_gameobj.transform.parent = GameObject.Find("dynamic-object").transform;

        is_firing = false;
        is_bullet_active = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!is_active()) { return; }

        if (is_firing)
        {
            // The timer counts down at eight times real time from 1, so bombs come every 0.125 s;
            // trigger zeroes it, so the first drops on the next Update.
            bullet_timer -= Time.deltaTime * 8;
            if (bullet_timer <= 0)
            {
                bullet_timer = 1f;
                shoot_bullet();
            }
        }

        if (is_bullet_active && bullet_gameobj.transform.childCount == 0)
        {
            is_bullet_active = false;
        }
    }

    public bool is_active()
    {
        return is_firing || is_bullet_active;
    }

    public void trigger()
    {
        is_firing = true;
        bullet_timer = 0f;
    }

    public void stop_trigger()
    {
        is_firing = false;
    }

    void shoot_bullet()
    {
        // Marks bombs as live so is_active holds until the container is empty.
        is_bullet_active = true;

        Vector3 offset = this.transform.position;
        offset.y -= 0.6f;
        offset.z = 1f;

        // A small downward impulse of 0.4 makes the bombs sink slowly.
        float speed = 0.4f;
        GameObject bullet = Instantiate(bullet_type, offset, this.transform.rotation);
        bullet.transform.parent = bullet_gameobj.transform;
        bullet.GetComponent<Rigidbody2D>().AddForce(Vector3.down * speed, ForceMode2D.Impulse);

        audio_source.PlayOneShot(fire_sound);
    }
}
