/*
 * Aims, then fires a spread of 30 bullets at a player. trigger starts a one-second aim during
 * which a flickering red line follows the first player, or the second once the first is dead, and
 * a countdown is shown. When it runs out, the line disappears and the bullets launch toward the
 * last tracked position. is_active stays true until the bullet container under "dynamic-object"
 * has no children left.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossBlastShot : MonoBehaviour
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
    public bool is_aiming;
    bool is_bullet_active;

    /// <summary>
    /// Guards init, which the boss can call before this component's Start has created the line and
    /// the container.
    /// </summary>
    bool start_has_called = false;
    private Vector3 locked_target_position;

    // Use this for initialization
    void Start ()
    {
        this.start_has_called = true;
        this.aim_timer_text = aim_timer.GetComponent<Text>();

        // The aim line and the sound source live on a child object of the boss.
        weapon_gameobj = new GameObject();
        weapon_gameobj.name = "blast-shot";
        weapon_gameobj.transform.parent = this.transform;

        audio_source = weapon_gameobj.AddComponent<AudioSource>();

        laserBeam = weapon_gameobj.AddComponent<LineRenderer>();
        laserBeam.positionCount = 0;
        laserBeam.material = new Material(Shader.Find("Sprites/Default"));
        laserBeam.startColor = Color.red;
        laserBeam.endColor = Color.red;
        laserBeam.startWidth = 0.02f;

        init();
    }

    public void init()
    {
        if (!this.start_has_called) { return; }

        is_aiming = false;
        is_bullet_active = false;

        laserBeam.positionCount = 0;

        // init replaces the bullet container, removing any bullets still in flight.
        if (bullet_gameobj != null)
        {
            Destroy(bullet_gameobj);
        }
        
        bullet_gameobj = new GameObject();
        bullet_gameobj.name = "blast-shot";
        bullet_gameobj.transform.parent = GameObject.Find("dynamic-object").transform;
    }

    void Update()
    {
        if (!is_aiming && !is_bullet_active) { return; }

        if (is_aiming)
        {
            this.aim_timer_text.text = aim_duration.ToString("F2");

            GameObject target = Main.core.p1().gameObject;
            if (!Main.core.p1().is_alive)
            {
                target = Main.core.p2().gameObject;
            }

            // The target is tracked only while aim time remains, so the shots go toward where the
            // player was on the last tracked frame.
            if (aim_duration > 0)
            {
                this.locked_target_position = target.transform.position;

                float r = 1f;
                float g = Random.Range(0f, 0.3f);
                float b = g;
                float a = Random.Range(0.1f, 1f);
                Color c = new Color(r, g, b, a);

                laserBeam.startColor = c;
                laserBeam.endColor = c;
            }
            else
            {
                laserBeam.startColor = Color.red;
                laserBeam.endColor = Color.red;
            }

            laserBeam.positionCount = 2;
            laserBeam.SetPosition(0, this.transform.position);
            laserBeam.SetPosition(1, this.locked_target_position);

            aim_duration = aim_duration - Time.deltaTime;
            if (aim_duration <= 0)
            {
                is_aiming = false;
                laserBeam.positionCount = 0;
                this.aim_timer_text.text = "";

                fire();
            }
        }
        
        // Bullets are parented to the container, so once all of them have been destroyed the
        // weapon becomes idle.
        if(is_bullet_active && bullet_gameobj.transform.childCount == 0)
        {
            is_bullet_active = false;
        }
    }

    public bool is_active()
    {
        return is_aiming || is_bullet_active;
    }

    public void trigger()
    {
        aim_duration = 1f;
        is_aiming = true;
    }

    void fire()
    {
        is_bullet_active = true;

        for(int i = 0; i < 30; i++)
        {
            shoot_bullet();
        }

        audio_source.PlayOneShot(fire_sound);
    }

    void shoot_bullet()
    {
        // Bullets start 0.6 above the boss at depth 1.
        Vector3 offset = this.transform.position;
        offset.y += 0.6f;
        offset.z = 1f;
      
        // Each bullet aims at a point jittered up to 0.6 sideways and 0.3 vertically around the
        // locked target, which spreads the 30 shots.
        Vector3 target = this.locked_target_position;
        target.x += Random.Range(-0.6f, 0.6f);
        target.y += Random.Range(-0.3f, 0.3f);

        Vector3 direction = target - offset;
        direction.Normalize();
        // The vector is normalised before z is dropped, so a depth gap between start and target
        // shrinks x and y.
        direction.z = 0;

        // Tripling until either component reaches 0.5 scales them back up, e.g. (0.1, 0.2) becomes
        // (0.3, 0.6).
        while(Mathf.Abs(direction.x) < 0.5f && Mathf.Abs(direction.y) < 0.5f)
        {
            direction.x *= 3;
            direction.y *= 3;
        }
     
        // Impulse strength is random between 3 and 9, so the shots also differ in speed.
        float speed = Random.Range(3f, 9f);

        GameObject bullet = Instantiate(bullet_type, offset, this.transform.rotation);
        bullet.transform.parent = bullet_gameobj.transform;
        bullet.GetComponent<Rigidbody2D>().AddForce(direction * speed, ForceMode2D.Impulse);
    }
}
