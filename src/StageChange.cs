/*
 * Drives the stage-select animation. Loading "select" disables every UIButton under the object
 * tagged "stage_ui". StageSelect moves the pig sign under this object, then locks the stage
 * buttons, plays the select sound and hides the arrow. After 0.5 s, _StageUp raises the stage UI,
 * and 0.8 s later _ShowUpLWF spawns the prefab.
 */
using UnityEngine;

public class StageChange : MonoBehaviour {
    [SerializeField] private GameObject stagePig;
    [SerializeField] private GameObject LWFPrefab;
    [SerializeField] private string nextScene;


    public void OnLevelWasLoaded(int sceneName)
    {
        if (Application.loadedLevelName == "select")
        {
            // Runs on every load of "select", so the stage buttons start disabled each time.
            UIButton[] buttonArray = GameObject.FindGameObjectWithTag("stage_ui").GetComponentsInChildren<UIButton>();
            foreach (UIButton button in buttonArray)
            {
                button.enabled = false;
            }
        }
    }

    public void StageSelect()
    {
		Animator _animator = stagePig.GetComponent<Animator> ();
		// The animator is stopped so it does not drive the sign's position while it is tweened.
		_animator.enabled = false;
		UISprite _sign = stagePig.GetComponent<UISprite> ();
		// Empty anchor points replace all four anchors, so they no longer hold the sprite in place
		// during the move.
		_sign.bottomAnchor = new UIRect.AnchorPoint ();
		_sign.rightAnchor = new UIRect.AnchorPoint ();
		_sign.leftAnchor = new UIRect.AnchorPoint ();
		_sign.topAnchor = new UIRect.AnchorPoint ();
		Vector3 _moveSign = gameObject.transform.position;
		// The target keeps this object's x and z, with y forced to 0.
		_moveSign.y = 0;
		iTween.MoveTo (stagePig, iTween.Hash ("position", _moveSign, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
		stagePig.transform.parent = transform;

		UIButton[] buttonArray = GameObject.FindGameObjectWithTag("stage_ui").GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttonArray)
		{
			button.enabled = false;
		}

		_PressButtonSound ();

		_ArrowCanseler ();	


		// Invoke calls the method by name, so renaming _StageUp or _ShowUpLWF breaks the chain.
		// The stage UI starts rising 0.5 s after selection, and the prefab appears at 1.3 s.
		Invoke ("_StageUp", .5f);	


    }

	private void _StageUp(){
		GameObject stage_ui = GameObject.FindGameObjectWithTag ("stage_ui");
		// MoveBy is relative, so each call lifts the stage UI a further 1.5 units.
		iTween.MoveBy (stage_ui, new Vector3 (0, 1.5f, 0), .5f);
		Invoke ("_ShowUpLWF", .8f);
	}

	private void _ShowUpLWF()
	{
		// The prefab's own stored position is used, and the copy has no parent.
		Instantiate(LWFPrefab, LWFPrefab.transform.position, Quaternion.identity);
	}

    private void _ToStage1()
    {
        Application.LoadLevel(nextScene);
    }

	private void _PressButtonSound(){
		SEManager _se = GameObject.FindGameObjectWithTag ("sound_manager").GetComponent<SEManager> ();
		_se.PlaySoundEffect("cb_se_stageselect");
	}

	private void _ArrowCanseler(){
		GameObject _redArrow = GameObject.FindGameObjectWithTag ("arrow");
		// FindGameObjectWithTag returns only active objects, so if the arrow is already hidden,
		// the result is null and nothing is done.
		if (_redArrow) {
			_redArrow.SetActive (false);
		} else {
			return;
		}
	}
}
