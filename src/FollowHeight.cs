/*
 * Each frame, sets this object's y to the target's y plus offset, keeping its own x and z.
 */
using UnityEngine;

public class FollowHeight : MonoBehaviour {

    [SerializeField] private GameObject target;
    [SerializeField] private float offset;

	private void Update () {
        Vector3 oPos = transform.position;
        transform.position = new Vector3(oPos.x, target.transform.position.y + offset, oPos.z);
	}
}
