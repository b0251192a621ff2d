/*
 * _SendSignalDestroy destroys the GameObject this component is attached to.
 */
using UnityEngine;

public class PublishDestroy : MonoBehaviour {
    private void _SendSignalDestroy()
    {
        Destroy(gameObject);
    }
}
