/*
 * Pauses or resumes this object's Animator by setting its speed to 0 or 1.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class TimeUpLWF : MonoBehaviour
{
	public void Pause()
	{
		GetComponent<Animator>().speed = 0;
	}

	public void Resume()
	{
		GetComponent<Animator>().speed = 1;
	}
}
