using UnityEngine;
using System.Collections;

/// <summary>
/// On the object tagged "pigs": makes the joined pigs blink while the herd is full.
/// </summary>
public class ColorAnimator : MonoBehaviour
{
	[SerializeField]
	Color blinkColor = Color.red;

	[SerializeField]
	float interval = 0.2f;

	IEnumerator blinkCoroutine;

	public void Animate(bool isAnimate)
	{
		if (isAnimate)
		{
			// Already blinking: a second cycle would fight the first.
			if (blinkCoroutine != null)
			{
				return;
			}
			StartCoroutine(blinkCoroutine = _Blink());
			return;
		}

		if (blinkCoroutine != null)
		{
			StopCoroutine(blinkCoroutine);
			blinkCoroutine = null;
		}
		_ChangeJoinPigColor(Color.white);
	}

	IEnumerator _Blink()
	{
		bool isColored = false;
		while (true)
		{
			isColored = !isColored;
			_ChangeJoinPigColor(isColored ? blinkColor : Color.white);
			yield return new WaitForSeconds(interval);
		}
	}

	void _ChangeJoinPigColor(Color color)
	{
		foreach (GameObject pigObject in GameObject.FindGameObjectsWithTag("friend_pig"))
		{
			FriendPig pig = pigObject.GetComponent<FriendPig>();
			if (pig != null && pig.IsJoined() && !pig.IsBite() && !pig.IsThrown())
			{
				pig.ChangeColor(color);
			}
		}
	}
}
