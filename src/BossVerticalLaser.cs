/*
 * Aims a vertical laser under the boss, then rains paired bullets down from it. trigger begins a
 * one-second aim in which a flickering red line runs from the boss down to y = -2 and a countdown
 * is shown. When the aim ends, fire plays a sound and for one second emits two bullets every
 * fifteenth of a second. The boss stops floating while is_firing is true. is_firing clears once
 * that second has passed and the bullet container is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossVerticalLaser : MonoBehaviour
{
    public GameObject bullet_type;
    public AudioClip fire_sound;
    public GameObject aim_timer;
    private Text aim_timer_text;

    GameObject weapon_gameobj;
    LineRenderer laserBeam;
    AudioSource audio_source;

    GameObject bullet_gameobj;
    
    float aim_duration;
    float fire_duration;
    float bullet_timer;

    bool is_aiming;
    public bool is_firing;

    /// <summary>
    /// Guards init, which the boss can call before Start has built the line and the container.
    /// </summary>
    bool start_has_called = false;
    
    void Start ()
    {
        this.start_has_called = true;
        this.aim_timer_text = aim_timer.GetComponent<Text>();

        weapon_gameobj = new GameObject();
        weapon_gameobj.name = "vertical-laser";
        weapon_gameobj.transform.parent = this.transform;

        laserBeam = weapon_gameobj.AddComponent<LineRenderer>();
        laserBeam.positionCount = 0;
        laserBeam.material = new Material(Shader.Find("Sprites/Default"));
        laserBeam.startColor = Color.red;
        laserBeam.endColor = Color.red;
        laserBeam.startWidth = 0.02f;

        audio_source = weapon_gameobj.AddComponent<AudioSource>();

        // This container is created once here, and init only empties it.
        bullet_gameobj = new GameObject();
        bullet_gameobj.name = "vertical-laser";
        bullet_gameobj.transform.parent = GameObject.Find("dynamic-object").transform;

        init();
    }

    public void init()
    {
        if (!this.start_has_called) { return; }

        is_aiming = false;
        is_firing = false;

        laserBeam.positionCount = 0;

        foreach (Transform child in bullet_gameobj.transform)
        {
            Destroy(child.gameObject);
        }
    }

    void Update()
    {
        if (!is_aiming && !is_firing) { return; }

        if (is_aiming)
        {
            this.aim_timer_text.text = aim_duration.ToString("F2");
            Vector3 destination = this.transform.position;

            // The aim line always ends at y = -2, whatever the boss's height.
            destination.y = -2f;
            laserBeam.positionCount = 2;
            laserBeam.SetPosition(0, this.transform.position);
            laserBeam.SetPosition(1, destination);

            float r = 1f;
            float g = Random.Range(0f, 0.3f);
            float b = g;
            float a = Random.Range(0.1f, 1f);
            Color c = new Color(r, g, b, a);

            laserBeam.startColor = c;
            laserBeam.endColor = c;

            aim_duration = aim_duration - Time.deltaTime;

            if (aim_duration <= 0)
            {
                is_aiming = false;
                laserBeam.positionCount = 0;
                this.aim_timer_text.text = "";

                fire();
            }
        }

        if (is_firing)
        {
            this.fire_duration -= Time.deltaTime;

            if (this.fire_duration > 0)
            {
                // The timer runs at fifteen times real time from 1, so a pair spawns about every
                // 0.067 s, roughly 15 pairs in the one-second burst; fire zeroes it so the first
                // pair appears at once.
                bullet_timer -= Time.deltaTime * 15;

                if (bullet_timer <= 0)
                {
                    bullet_timer = 1f;

                    Vector3 new_pos = this.transform.position;
                    new_pos.z = 1;

                    // The first bullet sits 0.5 left of and 0.6 below the boss; the second is
                    // placed 1 unit to its right.
                    new_pos.x = new_pos.x - 0.5f;
                    new_pos.y -= 0.6f;

                    GameObject bullet = Instantiate(bullet_type, new_pos, this.transform.rotation);
                    bullet.transform.parent = bullet_gameobj.transform;

                    new_pos.x += 1f;
                    GameObject bullet2 = Instantiate(bullet_type, new_pos, this.transform.rotation);
                    bullet2.transform.parent = bullet_gameobj.transform;
                    // Mirroring the right bullet starts its sideways swing half a cycle out of
                    // step with the left one.
                    bullet2.GetComponent<BossVerticalLaserBullet>().Mirrored(true);
                }
            }
            else
            {
                // Firing ends once every bullet has left the bullet container, so the laser stays
                // active while its bullets still fall.
                if (this.bullet_gameobj.transform.childCount == 0)
                {
                    is_firing = false;
                }
            }
        }
    }

    public bool is_active()
    {
        return is_aiming || is_firing;
    }

    public void trigger()
    {
        aim_duration = 1f;
        is_aiming = true;
    }

    void fire()
    {
        fire_duration = 1;
        bullet_timer = 0;
        is_firing = true;

        audio_source.PlayOneShot(fire_sound);
    }
}
