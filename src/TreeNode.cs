using UnityEngine;

/// <summary>
/// One tree in a chain where each node points to the tree scrolling behind it.
/// </summary>
public class TreeNode : MonoBehaviour {
  bool on_app_quit;
  public float scroll_speed = 7.0f;
  public TreeNode next_node;
  private bool scrolling_enabled;
  private float width;

  // Use this for initialization
  void Start () {
    width = GetComponent<SpriteRenderer>().bounds.size.x;
    scrolling_enabled = false;
  }
	
  // Update is called once per frame
  void Update () {
    if (!scrolling_enabled) {
      return;
    }
    transform.position += Vector3.right * Time.deltaTime * scroll_speed;
  }

  public void set_next(TreeNode node) {
    next_node = node;
  }

  public void start_scrolling() {
    scrolling_enabled = true;
  }

  public void stop_scrolling() {
    scrolling_enabled = false;
  }

  void OnApplicationQuit() {
    on_app_quit = true;
  }

  void OnBecameInvisible() {
    // Skips repositioning during quit, when renderers also become invisible.
    if (on_app_quit || next_node == null) {
      return;
    }

    TreeNode n = next_node;
    next_node = null;

    // In the rare case that the next tree is also off-screen
    while(n.next_node != null) {
      n = n.next_node;
    }

    // Put this node at the back of the group to restart its scroll
    n.set_next(this);
    Vector3 new_pos = n.gameObject.transform.position;
    // Placed one tree width behind the last tree, e.g. last at x=3 with width 2 puts this tree at
    // x=1.
    new_pos.x -= width;
    transform.position = new_pos;
  }
}
