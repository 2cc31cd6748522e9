/*
 * Scrolls a background along one axis by moving it away from its start position. The distance
 * grows with game time and wraps at tileSize, so the image jumps back one tile each cycle.
 * Scrolling starts off and is switched on and off by start_scrolling and stop_scrolling.
 */
using UnityEngine;

public class BackgroundScroller : MonoBehaviour
{
	public enum direction {up,down,left,right}
	public direction scrollDirection;
    public bool scrolling_enabled;
    public float scrollSpeed = 7f;
    [Tooltip("Image length divided by 'Pixels Per Unit' (Import Settings)")]
    public float tileSize;
    //--- PRIVATES
    Vector3 start_position;
    //--- PRIVATES

    void Start ()
	{
        start_position = transform.position;

        scrolling_enabled = false;

        // A zero tile size is reported here, and Update refuses to run with it because
        // Mathf.Repeat needs a non-zero length.
        if (tileSize == 0)
        {
            Debug.LogError("Tile Size should not be zero");
        }
    }

    public void start_scrolling()
    {
        scrolling_enabled = true;
    }

    public void stop_scrolling()
    {
        scrolling_enabled = false;
    }

    void Update ()
	{
        if (tileSize == 0 || !scrolling_enabled || Main.core.is_gameover) { return; }// No use in running Update inefficiently if the script is not running.   

        // The offset comes from total game time, not from time spent scrolling, so scrolling
        // resumes wherever the clock puts it; at 3 s and speed 7 the value is 21, which wraps to 1
        // for a tileSize of 10.
        float newPosition = Mathf.Repeat(Time.time * scrollSpeed, tileSize);

        Vector3 v3 = Vector3.up;
        switch (scrollDirection)
		{
            case direction.up:
                v3 = Vector3.up;
                break;
            case direction.down:
                v3 = Vector3.down;
                break;
            case direction.left:
                v3 = Vector3.left;
                break;
            case direction.right:
                v3 = Vector3.right;
                break;
        }
		transform.position = start_position + v3 * newPosition;
    }
}
