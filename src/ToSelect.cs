/*
 * Leaves the current screen for nextScene by three routes. _ToStageSelect enables the animator and
 * loads after `delay`. PigHung moves the pig under this object, then GoUp raises it and loads 0.5
 * s later. _StageSelect loads at once, after scene-specific cleanup.
 */
using UnityEngine;

public class ToSelect : MonoBehaviourEx {
    [SerializeField] private string nextScene;
    [SerializeField] private float delay;
    [SerializeField] private GameObject arrow;

    public void _ToStageSelect()
    {
        // Enabling the animator starts this object's animation while the delayed load waits.
        GetComponent<Animator>().enabled = true;
        ExecuteDelay(delay, () =>
        {
            Application.LoadLevel(nextScene);
        });
    }

    public void PigHung()
    {
        _PlaySound();
        _DisableArrow();
        // Disabling this button stops repeated presses during the sequence.
        GetComponent<UIButton>().enabled = false;
        GameObject pig = GameObject.FindGameObjectWithTag("stage_pig");
        pig.GetComponent<Animator>().enabled = false;
        UISprite _sprite = pig.GetComponent<UISprite>();
        // Empty anchor points replace all four anchors, so they no longer hold the pig in place
        // during the move.
        _sprite.bottomAnchor = new UIRect.AnchorPoint();
        _sprite.rightAnchor = new UIRect.AnchorPoint();
        _sprite.leftAnchor = new UIRect.AnchorPoint();
        _sprite.topAnchor = new UIRect.AnchorPoint();
        Vector3 _pos = gameObject.transform.position;
        // The target keeps this object's x and z, with y set to 0.
        _pos.y = 0;
        iTween.MoveTo(pig, iTween.Hash("position", _pos, "time", .5f, "easetype", iTween.EaseType.easeOutQuad));
        pig.transform.parent = transform;
        // GoUp is invoked by name once the 0.5 s tween ends, so the load comes 1.0 s after the
        // press.
        Invoke("GoUp", .5f);

    }

    public void GoUp()
    {
        Animator _anim = GetComponent<Animator>();
        _anim.SetBool("IsDown", false);
        _anim.SetBool("IsUp", true);
        // The delay counts scaled time, so a time scale of 0 would hold the load.
        ExecuteDelay(0.5f, () =>
        {
            Application.LoadLevel(nextScene);
        });
    }

    private void _StageSelect()
    {
        // Any scene name other than these two just loads.
        switch (nextScene)
        {
            case "run_endless":
                _DisableClock();
                break;

            case "select":
                // A result screen is detected by an active object tagged "result".
                if (_IsResultScene())
                {
                    _CloseCurtain();
                }
                break;
            default:
                break;
        }
        Application.LoadLevel(nextScene);
    }

    private void _DisableClock()
    {
        // Needs an active object tagged "clock" that has a parent. Deactivating the parent hides
        // the whole group.
        GameObject clock = GameObject.FindGameObjectWithTag("clock").transform.parent.gameObject;
        clock.SetActive(false);
    }

    private bool _IsResultScene()
    {
        GameObject result = GameObject.FindGameObjectWithTag("result");
        return (result != null);
    }

    private void _CloseCurtain()
    {
        GameObject curtain = GameObject.FindGameObjectWithTag("curtain");
        // A missing curtain is tolerated here and the load still proceeds.
        if (curtain != null)
        {
            Curtain curtainScript = curtain.GetComponent<Curtain>();
            curtainScript.CloseCurtain();
        }
    }

    private void _PlaySound()
    {
        SEManager _se = GameObject.FindGameObjectWithTag("sound_manager").GetComponent<SEManager>();
        _se.PlaySoundEffect("cb_se_stageselect");
    }

    private void _DisableArrow()
    {
        arrow.SetActive(false);
    }
}
