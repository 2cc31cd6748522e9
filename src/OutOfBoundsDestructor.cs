/*
 * Destroys its object once no camera renders it any longer.
 */
using UnityEngine;

public class OutOfBoundsDestructor : MonoBehaviour
{
    void OnBecameInvisible()
    {
        Destroy(gameObject);
    }
}
