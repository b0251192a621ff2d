using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Curtain : MonoBehaviour
{
	// Both bools are set opposite so the Animator never sees IsOpen and IsClose together.
	public void OpenCurtain()
	{
		Animator animator = GetComponent<Animator>();
		animator.SetBool("IsClose", false);
		animator.SetBool("IsOpen", true);
	}

	public void CloseCurtain()
	{
		Animator animator = GetComponent<Animator>();
		animator.SetBool("IsOpen", false);
		animator.SetBool("IsClose", true);
	}
}
