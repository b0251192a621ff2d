/*
 * Widens the cage along x as pigs join: the scale is 0.7·√(count+50), never below 1, so 50 pigs
 * give 7.
 */
using UnityEngine;

public class PigCage : MonoBehaviour {
	public void CageSizeUpdate () {
		int count = FriendPig.GetJoinPigCount();
		float scale = Mathf.Max (1f, 0.7f * Mathf.Sqrt (count + 50));
		transform.localScale = new Vector3 (scale, 1f, 1f);
	}
}
