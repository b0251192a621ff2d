/*
 * One sub-wolf attack. Awake caches the "wolf"-tagged main wolf and the normal and crying sprite
 * children. Handlers reached by name switch the visible sprite and its Spine animation, and send
 * "SIGNAL_NEXT_ATTACK" or "FINISHED_ATTACK" to the main wolf's FSM. The finish handler also
 * destroys this object.
 */
using UnityEngine;


public class WolfAttack : MonoBehaviour
{

    GameObject mainWolf;
    GameObject sprite_normal;
    GameObject sprite_crying;
    public void Awake()
    {
        mainWolf = GameObject.FindGameObjectWithTag("wolf");
        sprite_normal = transform.FindChild("sprite_normal").gameObject;
        sprite_crying = transform.FindChild("sprite_crying").gameObject;
    }

    public void Start()
    {
    }

    void _FinishAttack()
    {
        _SendFinishSignal();
        Destroy(this.gameObject);
    }

    void _ChangeAnimation(string animation)
    {
        // The argument must look like "sprite/animation", for example "crying/run", and start with
        // crying or normal; otherwise nextSprite stays null or the second part is missing, and the
        // code below throws.
        string[] splitedArray = animation.Split('/');

        GameObject[] wolfSprites = new GameObject[2] { sprite_normal, sprite_crying };
        GameObject nextSprite = null;
        switch (splitedArray[0])
        {
            case "crying":
                nextSprite = sprite_crying;
                break;
            case "normal":
                nextSprite = sprite_normal;
                break;
        }
        // Exactly one sprite stays active; the other is turned off.
        foreach (GameObject g_override in wolfSprites)
        {
            if (g_override == nextSprite)
            {
                g_override.SetActive(true);
            }
            else
            {
                g_override.SetActive(false);
            }
        }

        SkeletonAnimation anime =  nextSprite.GetComponent<SkeletonAnimation>();
        anime.AnimationName = splitedArray[1]; 
        anime.Reset();

    }

    void _SendNextSignal()
    {
        PlayMakerFSM fsm = mainWolf.GetComponent<PlayMakerFSM>();
        fsm.SendEvent("SIGNAL_NEXT_ATTACK");
    }

    void _SendFinishSignal()
    {
        PlayMakerFSM fsm = mainWolf.GetComponent<PlayMakerFSM>();
        fsm.SendEvent("FINISHED_ATTACK");

    }

    void _UpSpeed()
    {
        Animator animator = GetComponent<Animator>();
        // Plays the attack animation at 2.5 times normal speed; _StartBackward uses this.
        animator.speed = 2.5f;
    }

    void _StartBackward()
    {
        _UpSpeed();
    }

    void _StartForward()
    {

    }
}
