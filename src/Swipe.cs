/*
 * Freezes play when it starts and waits for a leftward drag. While it waits, PauseManager holds
 * the game paused and the pause button is hidden. In the Windows or macOS editor the mouse drives
 * it, and on Android or iPhone the first touch does; other platforms get no input here. On a valid
 * swipe it unpauses, shows the pause button again, sends "SWIPE_BACK" to the GameController FSM
 * and destroys itself.
 */
using UnityEngine;

public class Swipe : MonoBehaviour {

    Vector3 startPosition;
    /// <summary>
    /// Cached by _Pause in Start so _Resume can show the same button again.
    /// </summary>
    GameObject pauseButton;
    [SerializeField]
    private float delayToSuicide;

    public void Start()
    {
        _Pause();
    }

    public void Update()
    {
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            if ((Input.GetMouseButtonDown(0)))
            {
                startPosition = Input.mousePosition;
            }
            if ((Input.GetMouseButton(0)))
            {
                Vector3 moveVector = Input.mousePosition - startPosition;
                // Any drag longer than 1 pixel with a negative x counts, even a mostly vertical
                // one: (-0.5, 2) has magnitude about 2.06 and qualifies.
                if (moveVector.magnitude > 1 && moveVector.x < 0)
                {
                    _Resume();
                    _SendMessageSwipe();
                    Destroy(this.gameObject);

                }
            }
        }

        // Only the first touch is read; other fingers are ignored.
        if (Input.touchCount > 0 && (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer))
        {
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                startPosition = Input.touches[0].position;

            }
            if ((Input.touches[0].phase == TouchPhase.Moved))
            {
                // The cast gives the touch position a z of 0 so it can be subtracted from the
                // stored Vector3.
                Vector3 moveVector = (Vector3)Input.touches[0].position - startPosition;
                if (moveVector.magnitude > 1 && moveVector.x < 0)
                {
                    _Resume();
                    _SendMessageSwipe();
                    Destroy(this.gameObject);
                }
            }

        }

    }

    void _SendMessageSwipe()
    {

        PlayMakerFSM fsm = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayMakerFSM>();
        fsm.SendEvent("SWIPE_BACK");

    }

    void _Resume()
    {
        PauseManager pauseManager = GameObject.FindGameObjectWithTag("pause_manager").GetComponent<PauseManager>();
        pauseManager.EndPauseForInduction();
        pauseButton.SetActive(true);
    }
    void _Pause()
    {
        PauseManager pauseManager = GameObject.FindGameObjectWithTag("pause_manager").GetComponent<PauseManager>();
        pauseManager.StartPauseForInduction();
        pauseButton = GameObject.FindGameObjectWithTag("pause_button");
        pauseButton.SetActive(false);
    }
    void _PlaySwipeSound()
    {
        SEManager seManager = GameObject.FindGameObjectWithTag("sound_manager").GetComponent<SEManager>();
        seManager.PlaySoundEffect("cb_se_swipe");
    }


  

   

}
