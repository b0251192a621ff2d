/*
 * Sends "FINISHED_DRAMA" to the GameController FSM and then destroys this object. Its one method
 * is private and not called in this class, so it is reached by name.
 */
using UnityEngine;

public class TextDramaEventHandler : MonoBehaviour {


    void _SendFinishDramaSignal()
    {

        GameObject controller =  GameObject.FindGameObjectWithTag("GameController");
        PlayMakerFSM fsm = controller.GetComponent<PlayMakerFSM>();
        fsm.SendEvent("FINISHED_DRAMA");

        Destroy(this.gameObject);
    }
}
