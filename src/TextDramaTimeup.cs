/*
 * Handlers reached by name for a timeup text animation. _StartForward lets the Animator play at
 * normal speed and _StartBackward freezes it at speed 0, but neither acts once the layer 0 state
 * has finished. _SendFinishDramaSignal reports "FINISHED_DRAMA" to the GameController FSM and
 * destroys the object.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class TextDramaTimeup : MonoBehaviourEx {
    

    void _SendFinishDramaSignal()
    {

        GameObject controller = GameObject.FindGameObjectWithTag("GameController");
        PlayMakerFSM fsm = controller.GetComponent<PlayMakerFSM>();
        fsm.SendEvent("FINISHED_DRAMA");

        Destroy(this.gameObject);
    }


    void _StartForward()
    {
        Animator animator = GetComponent<Animator>();
        // normalizedTime counts completed loops, so 0.5 is midway and 1 or more means the state
        // has played through at least once.
        bool isFinish = animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;

        if (!isFinish)
        {
            animator.speed = 1;
        }
    }

    void _StartBackward()
    {
        Animator animator = GetComponent<Animator>();
        bool isFinish = animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;

        if (!isFinish)
        {
            animator.speed = 0;
        }
            
        
    }
}
