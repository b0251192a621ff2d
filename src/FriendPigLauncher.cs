/*
 * Creates a new friend pig every wait seconds at this object, pushes it by speed and places it
 * under "pigs", running only between forward and backward or idle.
 */
using UnityEngine;
using System.Collections;

public class FriendPigLauncher : MonoBehaviourEx
{
	GameObject pigRoot;

	[SerializeField]
	float wait;
	[SerializeField]
	GameObject friendPig;

	[SerializeField]
	Vector2 speed;

	IEnumerator pigLaunchRoutine;

	public void Awake()
	{
		pigRoot = GameObject.Find("pigs");
		// One enumerator is made here and reused, so starting it again resumes the same loop
		// instead of beginning a new one.
		pigLaunchRoutine = _CreatePig();
	}

	void _StartForward()
	{
		StartCoroutine(pigLaunchRoutine);
	}

	void _StartBackward()
	{
		StopCoroutine(pigLaunchRoutine);
	}

	void _StartIdle()
	{
		if(pigLaunchRoutine == null){ return; }
		StopCoroutine(pigLaunchRoutine);
	}

	IEnumerator _CreatePig()
	{
		while(true)
		{
			yield return new WaitForSeconds(wait);

			GameObject go = (GameObject)Instantiate(friendPig, transform.position, Quaternion.identity);
			go.rigidbody2D.AddForce(speed);
			go.name = "friend_pig";
			go.transform.parent = pigRoot.transform;
		}
	}
}
