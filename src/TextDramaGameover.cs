/*
 * Same flow as the clear drama: once the serialized delay after Start has passed, "FINISHED_DRAMA"
 * goes to the GameController FSM.
 */
using UnityEngine;

public class TextDramaGameover : MonoBehaviourEx {


    [SerializeField]
    private float delay;
	

	 public override void Start()
    {
        base.Start();

      
        ExecuteDelay(delay, () =>
        {
            PlayMakerFSM fsm = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayMakerFSM>();
            fsm.SendEvent("FINISHED_DRAMA");
        });
	}
}
