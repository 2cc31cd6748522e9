/*
 * Spawns enemy dinos from a prefab just past the screen's right edge and tracks them in one list
 * that every other method walks. Update drives two timers. While spawning is on, a dino appears
 * every 0.5 s until 50 are present. Every 1 s, dinos whose Dino component reports toBeDeleted are
 * removed and destroyed. Main switches spawning and attacking through the public methods, and init
 * clears the field for a restart.
 */
using System.Collections.Generic;
using UnityEngine;

public class DinoFactory : MonoBehaviour
{
    public GameObject dino_type;

    // 生成した恐竜の数
    List<GameObject> dinos;
    // 生成する上限
    int max_dinos_count;

    float spawn_cooldown;
    float clean_up_cooldown;

    float spawn_position_x;
    bool spawn_enabled;
    bool attack_enabled;

    // Start is called before the first frame update
    void Start()
    {
        dinos = new List<GameObject>();

        // パフォーマンス上限
        max_dinos_count = 50;

        spawn_cooldown = 0.5f;
        clean_up_cooldown = 1f;

        var bounds = Camera.main.pixelRect.size;
        var w = Camera.main.ScreenToWorldPoint(bounds).x;
        var extent = dino_type.GetComponent<SpriteRenderer>().bounds.extents.x;
        // World x of the screen's top-right pixel corner plus half the sprite's width, so a new
        // dino starts fully past the right edge; e.g. an edge at 5 with extent 0.4 gives 5.4.
        spawn_position_x = w + extent;

        init();
    }

    public void init() {
        // Spawning stays off until start_spawn, while attacking is armed so later spawns get their
        // AI enabled.
        spawn_enabled = false;
        attack_enabled = true;

        // 画面上にいる恐竜を全て消す
        for (int i = dinos.Count - 1; i >= 0; i--) {
            GameObject dino = dinos[i];
            dinos.RemoveAt(i);
            Destroy(dino);
        }

        // 画面上にいる炎も消す
        GameObject dino_fireballs = GameObject.Find("dino-fireballs");
        if (dino_fireballs != null) {
            foreach(Transform child in dino_fireballs.transform) {
                Destroy(child.gameObject);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (spawn_enabled) {
            spawn_trigger();
        }

        // Scaled time, so both timers stand still while Time.timeScale is 0.
        clean_up_cooldown -= Time.deltaTime;
        if (clean_up_cooldown < 0f) {
            clean_up_cooldown = 1f;
            clean_up();
        }
    }

    void clean_up() {
        // 見えない恐竜を削除
        for (int i = dinos.Count - 1; i >= 0; i--) {
            GameObject dino = dinos[i];
            if (dino.GetComponent<Dino>().toBeDeleted) {
                // Walking backward lets RemoveAt drop entries without skipping the next one.
                dinos.RemoveAt(i);
                Destroy(dino);
            }
        }
    }

    void spawn_trigger() {
        // At the cap the cooldown pauses where it is, so once a slot frees the rest of the 0.5 s
        // still has to run out.
        if (dinos.Count >= max_dinos_count) {
            return;
        }

        spawn_cooldown -= Time.deltaTime;
        if (spawn_cooldown < 0f) {
            spawn_cooldown = 0.5f;
            spawn_dino();
        }
    }

    void spawn_dino() {
        if (!spawn_enabled) {
            return;
        }

        // y lies between -0.5 and 1.5; z starts at 0 and sort_dinos replaces it.
        var position = new Vector3(spawn_position_x, Random.Range(-0.5f, 1.5f));

        var parent = transform;
        var rotation = transform.rotation;

        var dino = Instantiate(dino_type, position, rotation, parent);
        if (attack_enabled) {
            // Dinos spawned while attacking is off miss this call and are switched later through
            // start_attack.
            dino.GetComponent<Dino>().enable_AI();
        }

        dinos.Add(dino);
        sort_dinos();
    }

    void sort_dinos() {
        // Ascending by y, and z is the index, so the lowest dino gets z 0; dinos at y 1.1, -0.4
        // and 0.2 end with z 2, 0 and 1.
        dinos.Sort(delegate (GameObject i1, GameObject i2) {
            return i1.transform.position.y.CompareTo(i2.transform.position.y);
        });

        for (int i = dinos.Count - 1; i >= 0; i--) {
            var dino = dinos[i];
            var position = dino.transform.position;
            position.z = i;
            dino.transform.position = position;
        }
    }

    public void leave_scene() {
        for (int i = dinos.Count - 1; i >= 0; i--) {
            dinos[i].GetComponent<Dino>().leave_scene();
        }
    }

    public void start_attack()
    {
        // Main calls this every frame of the boss status; the guard stops each dino from being
        // told again.
        if (attack_enabled) {
            return;
        }
        attack_enabled = true;
        for (int i = dinos.Count - 1; i >= 0; i--) {
            dinos[i].GetComponent<Dino>().start_attack();
        }
    }

    public void stop_attack()
    {
        if (!attack_enabled) {
            return;
        }
        attack_enabled = false;
        for (int i = dinos.Count - 1; i >= 0; i--) {
            dinos[i].GetComponent<Dino>().stop_attack();
        }
    }

    public void start_spawn()
    {
        spawn_enabled = true;
    }

    public void stop_spawn()
    {
        spawn_enabled = false;
    }
}
