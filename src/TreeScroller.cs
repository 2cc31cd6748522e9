using UnityEngine;

public class TreeScroller : MonoBehaviour {
  public float scroll_speed = 7.0f;
  public GameObject tree_type;
  public float x_offset;
  private float width;

  // Use this for initialization
  void Start () {
    width = tree_type.GetComponent<SpriteRenderer>().bounds.size.x;

    // Only the initial game object acts as a model for the others
    GetComponent<SpriteRenderer>().enabled = false;

    // Find the right edge of screen in world space
    Vector2 scr = Camera.main.pixelRect.size;
    Vector2 max_b = Camera.main.ScreenToWorldPoint(scr);

    float x_pos = max_b.x + x_offset;
    // Mirrors the right edge, assuming the camera is centred on x=0.
    float end = max_b.x * -1.0f;
    TreeNode prev = null;

    // Create a cluster of trees
    for (float i = x_pos; i >= end - width * 4.0f; i -= this.width) {
      Vector3 pos = transform.position;
      pos.x = i;
      GameObject g = Instantiate(tree_type, pos, transform.rotation);
      g.transform.parent = transform;

      TreeNode node = g.GetComponent<TreeNode>();
      node.scroll_speed = scroll_speed;
      if (prev != null) {
        // Each tree links to the one spawned to its left, which sits behind it in the scroll
        // direction.
        prev.set_next(node);
      }
      prev = node;
    }
  }

  public void start_scrolling() {
    foreach (Transform t in transform) {
      t.GetComponent<TreeNode>().start_scrolling();
    }
  }

  public void stop_scrolling() {
    foreach (Transform t in transform) {
      t.GetComponent<TreeNode>().stop_scrolling();
    }
  }
}
