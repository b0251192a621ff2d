/*
 * Once the serialized delay after Start has passed, sends "FINISHED_DRAMA" to the FSM on the
 * GameController-tagged object.
 */
using UnityEngine;

public class TextDramaClear : MonoBehaviourEx {

    [SerializeField]
    private float delay;
	
	 public override void Start()
    {
        // Runs MonoBehaviourEx's own Start before the delayed call is queued.
        base.Start();

        ExecuteDelay(delay, () =>
        {
            PlayMakerFSM fsm = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayMakerFSM>();
            fsm.SendEvent("FINISHED_DRAMA");
        });
    }

}
