/*
 * Moves the camera to the forward or backward spot with iTween over the times given in Setting,
 * keeping its current z.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GameCamera : MonoBehaviour
{
	[SerializeField]
	Setting setting;

	[SerializeField]
	Vector2 forwardPosition;

	[SerializeField]
	Vector2 backwardPosition;

	public void _StartForward()
	{
		Vector3 to = new Vector3(forwardPosition.x, forwardPosition.y, transform.position.z);
		var args = iTween.Hash(
				"position", to,
				"time", setting.timeToForward
		);
		iTween.MoveTo(this.gameObject, args);
	}

	public void _StartBackward()
	{
		Vector3 to = new Vector3(backwardPosition.x, backwardPosition.y, transform.position.z);
		var args = iTween.Hash(
				"position", to,
				"time", setting.timeToBackward
		);
		iTween.MoveTo(this.gameObject, args);
	}
}
