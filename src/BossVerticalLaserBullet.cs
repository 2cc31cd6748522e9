using UnityEngine;

/// <summary>
/// Falls straight down while swinging sideways on a sine wave; a mirrored bullet starts half a
/// cycle out of phase.
/// </summary>
public class BossVerticalLaserBullet : MonoBehaviour
{
    private float x_speed = 0.25f;
    private float y_speed = 7.5f;
    private float sin_speed = 25f;

    private float start_position;
    private float total_delta_time;
    
	void Start ()
    {
    }

    void Update()
    {
        // Skipped while paused so the sine phase does not advance without movement.
        if(Time.deltaTime == 0) { return; }

        total_delta_time += Time.deltaTime;

        // The sideways step is not scaled by delta time; only the phase comes from elapsed time.
        transform.position += Vector3.right * Mathf.Sin(start_position + total_delta_time * sin_speed) * x_speed;
        transform.position += Vector3.down * Time.deltaTime * y_speed;
    }

    public void Mirrored(bool value)
    {
        // A phase of PI makes the swing the exact opposite of its unmirrored partner.
        start_position = value ? Mathf.PI : 0f;
    }
}
