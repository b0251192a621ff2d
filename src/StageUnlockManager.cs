/*
 * Sets the select screen's stage icons to match saved progress, then plays an unlock reveal when
 * the latest clear count beats the saved best. When the select scene loads, every stage_ui button
 * is disabled and the saved "maxClearNum" picks one _Check method. That method finds the tagged
 * locked, unlocked and smoke objects for the center and right stages and the endless stage, caches
 * them in fields and sets them active or inactive. _UnlockStage then compares "currentClearNum"
 * with the best. If the current count is higher, it saves it and, after a delay, shows the newly
 * opened stage with smoke and sounds. The delayed callback reads the cached fields, so the _Check
 * step must run first in the same load.
 */
using UnityEngine;

public class StageUnlockManager : MonoBehaviourEx {
	
    [SerializeField]
    private float delay;


    /// <summary>
    /// These fields are filled by the _Check methods and read later by the delayed callback in
    /// _UnlockStage and by _Unlock.
    /// </summary>
    GameObject lockedCenter;
    GameObject unlockedCenter;
    GameObject smokeCenter;

    GameObject lockedRight;
    GameObject unlockedRight;
    GameObject smokeRight;

    GameObject endless;
    GameObject smokeEndless;
 


    /// <summary>
    /// Unity calls this after each scene load; it does anything only when the loaded level is
    /// "select".
    /// </summary>
    public void OnLevelWasLoaded(int sceneNext)
    {

        if (Application.loadedLevelName == "select")
        {
            int maxClearNum = PlayerPrefs.GetInt("maxClearNum", 0);
            
            // Buttons go off first; in the shown code only the delayed callback for a new best of
            // 3 or of a value other than 1 and 2 turns them back on.
            _OffTheButton();

            // 0 leaves both stages locked and endless hidden, 1 unlocks the center, 2 unlocks
            // center and right, and any other value (3 or more, or negative) also shows endless.
            if (maxClearNum == 0)
            {
                _CheckCenterStage();
            }
            else if (maxClearNum == 1)
            {
                _CheckRightStage();
            }
            else if (maxClearNum == 2)
            {
                _CheckAll();
            }
            else
            {
                _CheckEndless();
            }

            // Must follow the _Check call, because the reveal uses the objects that call cached.
            _UnlockStage();
           
        }
       
    }


    void _CheckCenterStage()
    {

        // FindWithTag only returns active objects, so each tagged object must be active as the
        // scene loads; a missing one makes the SetActive call below throw.
        lockedCenter = GameObject.FindWithTag("locked_center");
        unlockedCenter = GameObject.FindWithTag("unlocked_center");
        smokeCenter = GameObject.FindWithTag("smoke_center");

        lockedCenter.SetActive(true);
        unlockedCenter.SetActive(false);
        smokeCenter.SetActive(false);

        lockedRight = GameObject.FindWithTag("locked_right");
        unlockedRight = GameObject.FindWithTag("unlocked_right");
        smokeRight = GameObject.FindWithTag("smoke_right");

        lockedRight.SetActive(true);
        unlockedRight.SetActive(false);
        smokeRight.SetActive(false);

        endless = GameObject.FindGameObjectWithTag("endless_stage");
        endless.SetActive(false);
       
    }
     void _CheckRightStage()
    {

        lockedCenter = GameObject.FindWithTag("locked_center");
        unlockedCenter = GameObject.FindWithTag("unlocked_center");
        smokeCenter = GameObject.FindWithTag("smoke_center");


        lockedCenter.SetActive(false);
        unlockedCenter.SetActive(true);
        smokeCenter.SetActive(false);

        lockedRight = GameObject.FindWithTag("locked_right");
        unlockedRight = GameObject.FindWithTag("unlocked_right");
        smokeRight = GameObject.FindWithTag("smoke_right");

        lockedRight.SetActive(true);
        unlockedRight.SetActive(false);
        smokeRight.SetActive(false);

        endless = GameObject.FindGameObjectWithTag("endless_stage");
        endless.SetActive(false);

       
    }

    void _CheckAll()
    {
        lockedCenter = GameObject.FindWithTag("locked_center");
        unlockedCenter = GameObject.FindWithTag("unlocked_center");
        smokeCenter = GameObject.FindWithTag("smoke_center");

        lockedCenter.SetActive(false);
        unlockedCenter.SetActive(true);
        smokeCenter.SetActive(false);

        lockedRight = GameObject.FindWithTag("locked_right");
        unlockedRight = GameObject.FindWithTag("unlocked_right");
        smokeRight = GameObject.FindWithTag("smoke_right");

        lockedRight.SetActive(false);
        unlockedRight.SetActive(true);
        smokeRight.SetActive(false);

        endless = GameObject.FindGameObjectWithTag("endless_stage");
        endless.SetActive(false);

      
    }
    void _CheckEndless()
    {

        lockedCenter = GameObject.FindWithTag("locked_center");
        unlockedCenter = GameObject.FindWithTag("unlocked_center");
        smokeCenter = GameObject.FindWithTag("smoke_center");

        lockedCenter.SetActive(false);
        unlockedCenter.SetActive(true);
        smokeCenter.SetActive(false);

        lockedRight = GameObject.FindWithTag("locked_right");
        unlockedRight = GameObject.FindWithTag("unlocked_right");
        smokeRight = GameObject.FindWithTag("smoke_right");

        lockedRight.SetActive(false);
        unlockedRight.SetActive(true);
        smokeRight.SetActive(false);


        endless = GameObject.FindGameObjectWithTag("endless_stage");
        // Only this branch caches smokeEndless; the other _Check methods leave it unset.
        endless.SetActive(true);
        smokeEndless = GameObject.FindGameObjectWithTag("smoke_endless");
        smokeEndless.SetActive(false);

    }


    /// <summary>
    /// Inspector context-menu helpers: this one logs the scene name and the next shows the center
    /// smoke.
    /// </summary>
    [ContextMenu("gsn")]
    void _GetSceneName()
    {
        Debug.Log(Application.loadedLevelName);

    }
    [ContextMenu("unlock")]
    void _Unlock()
    {

        // Works only after a _Check method has cached smokeCenter.
        smokeCenter.SetActive(true);

    }

	void _UnlockStage(){

        int currentClearNum = PlayerPrefs.GetInt("currentClearNum", 0);

        int maxClearNum = PlayerPrefs.GetInt("maxClearNum", 0);
        // OffButton.CheckNum on the "stages" object runs before the comparison, whether or not
        // anything gets unlocked.
        GameObject.Find("stages").GetComponent<OffButton>().CheckNum();
        // Example: best 1, current 2 saves 2 and, after the delay, unlocks the right stage with
        // smoke; if current is not above the best, nothing is saved or animated.
        if (maxClearNum < currentClearNum)
        {
            PlayerPrefs.SetInt("maxClearNum", currentClearNum);
            // Read back into a local so the lambda captures the new best.
            int maxNum = PlayerPrefs.GetInt("maxClearNum");

            ExecuteDelay(delay, () =>
            {
                if (maxNum == 1)
                {
                    lockedCenter.SetActive(false);
                    unlockedCenter.SetActive(true);
                    smokeCenter.SetActive(true);
                    _PlaySmokeSound();
                }
                else if (maxNum == 2)
                {
                    lockedRight.SetActive(false);
                    unlockedRight.SetActive(true);
                    smokeRight.SetActive(true);
                    _PlaySmokeSound();
                }
                else if (maxNum == 3)
                {
                    // The endless stage appears without its smoke object being turned on.
                    endless.SetActive(true);
                    _PlaySmokeSound();

                    UIButton[] buttonList = GameObject.FindGameObjectWithTag("stage_ui").GetComponentsInChildren<UIButton>();
                    foreach (UIButton button in buttonList)
                    {
                        button.enabled = true;
                    }

                }
                else
                {
                    UIButton[] buttonList = GameObject.FindGameObjectWithTag("stage_ui").GetComponentsInChildren<UIButton>();
                    foreach (UIButton button in buttonList)
                    {
                        button.enabled = true;
                    }

                }
            });
        }
        else
        {
            return;
        }
    }


    void _OffTheButton()
    {

        UIButton[] buttonList = GameObject.FindWithTag("stage_ui").GetComponentsInChildren<UIButton>();
        foreach (UIButton button in buttonList)
        {
            button.enabled = false;
        }
    }
    void _PlaySmokeSound()
    {

        SEManager seManager = GameObject.FindGameObjectWithTag("sound_manager").GetComponent<SEManager>();
        seManager.PlaySoundEffect("cb_se_stageunlock");
        // Invoke finds _PlayUnlockSound by name after 1 second, so renaming that method silently
        // stops the second sound.
        Invoke("_PlayUnlockSound", 1);
       
    }

    void _PlayUnlockSound()
    {
        // Needs an AudioSource on this same object.
        AudioSource audio = this.gameObject.GetComponent<AudioSource>();
        audio.Play();
    }

    void _UnlockEndless()
    {

    }

}
