using UnityEngine;

/// <summary>
/// Drifts a cloud rightwards and, once it leaves view, respawns it beyond the left edge with a
/// fresh speed.
/// </summary>
public class CloudScroller : MonoBehaviour {
	private float scrollSpeed;
	private float halfWidth;

	// Start is called before the first frame update
	void Start() {
		halfWidth = GetComponent<SpriteRenderer>().bounds.extents.x;
		RandomizeSpeed();
	}

	// Update is called once per frame
	void Update() {
		//Actually you want to go right, because the camera moves left
		transform.position += Vector3.right * Time.deltaTime * scrollSpeed;
	}

	void OnBecameInvisible() {
		if (Camera.main == null) {
			return; //camera doesn't exist before game start.
		}
		Vector2 cameraPixelRightUpCorner = Camera.main.pixelRect.size;
		// Negating the world x of the screen's top-right corner gives the left edge only while the
		// camera is centred on x = 0.
		float camera_left_bound = Camera.main.ScreenToWorldPoint(cameraPixelRightUpCorner).x * -1;
		var pos = gameObject.transform.position;
		// Respawn fully past the left edge (half the sprite plus a random 0.5 to 2 gap) so the
		// cloud drifts back in from off screen.
		pos.x = camera_left_bound - halfWidth - Random.Range(0.5f, 2.0f);
		gameObject.transform.position = pos;
		RandomizeSpeed();
	}

	void RandomizeSpeed() {
		// Speed is re-rolled on every respawn so clouds don't move in lockstep.
		scrollSpeed = Random.Range(0.05f, 0.2f);
	}
}
