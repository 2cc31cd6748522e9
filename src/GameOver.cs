/*
 * Game-over panel: after init it waits 0.8 s of real time, then shows both restart labels, and
 * after that a Fire1 release asks Main to restart.
 */
using UnityEngine.Analytics;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class GameOver : MonoBehaviour
{
    public GameObject ui_restart_label;
    public GameObject ui_restart_label2;
    float gameover_cooldown;

    // Start is called before the first frame update
    void Start()
    {
    }

    public void init() {
        ui_restart_label.SetActive(false);
        ui_restart_label2.SetActive(false);
        gameover_cooldown = 0.8f;
    }

    // Update is called once per frame
    void Update()
    {
        if (!ui_restart_label.activeSelf) {
            // Unscaled time, because Main sets Time.timeScale to 0 on game over, which would halt
            // scaled time.
            gameover_cooldown -= Time.unscaledDeltaTime;
            if (gameover_cooldown < 0f) {
                ui_restart_label.SetActive(true);
                ui_restart_label2.SetActive(true);
            }
        }
        else if (CrossPlatformInputManager.GetButtonUp("Fire1")) {
            Main.core.restart_game();
        }
    }
}
