/*
 * Raises the panel through the animator's IsUp flag and sends ON_COMPLETE to the GameController
 * state machine.
 */
using UnityEngine;

public class ResultPanel : MonoBehaviour {
    public void Disappear() {
        GetComponent<Animator>().SetBool("IsUp", true);
    }

    void _StageSelect() {
        PlayMakerFSM fsm = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayMakerFSM>();
        fsm.SendEvent("ON_COMPLETE");
    }
}
