using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Game tuning data; the asset Assets/Project/Prefab/Dataset/Setting.asset is filled in the editor.
/// </summary>
public class Setting : ScriptableObject
{
	public int maxCountFriendPig;

	// Joined-pig counts for each attack level, lowest first; the first one makes the herd attackable.
	public List<int> countFriendPigThreashould;

	// Seconds the camera and the scrolling take to turn forward, backward, or to stop.
	public float timeToForward;
	public float timeToBackward;
	public float timeToStop;
}
