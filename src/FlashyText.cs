/*
 * Blinks the object by swapping its local scale between the scale it had at Start and zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlashyText : MonoBehaviour
{
    private Vector3 originalScale;
    private Vector3 emptyScale = new Vector3(0, 0, 0);
    private bool visible = true;

    // Start is called before the first frame update
    void Start()
    {
        originalScale = transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        // Time.time modulo 1.15 repeats a cycle: hidden for its first 0.5 s, shown for the other
        // 0.65 s; scaled time, so the blink freezes while time is stopped.
        if (Time.time % 1.15 > 0.5) {
            showText();
        }
        else {
            hideText();
        }
    }

    void showText()
    {
        if (!visible) {
            transform.localScale = originalScale;
            visible = true;
        }
    }

    void hideText()
    {
        if (visible) {
            transform.localScale = emptyScale;
            visible = false;
        }
    }
}
