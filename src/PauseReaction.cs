/*
 * Handles the pause menu's choices. Menu resets the time scale, loads the select scene and closes
 * the curtain. Restart resets the time scale and disables the pause button. It then runs a
 * coroutine that closes the curtain, waits one second, loads the scene for the stage index held by
 * GameController, and opens the curtain. The curtain is looked up once, by tag, in Start.
 */
using UnityEngine;
using System.Collections;

public class PauseReaction : MonoBehaviour {

    [SerializeField] private string selectScene;
    [SerializeField] private string run;
    [SerializeField] private string run_2;
    [SerializeField] private string run_3;
    [SerializeField] private string run_endless;
    private Curtain curtain;

    public void Start()
    {
        Curtain curtainObj = GameObject.FindGameObjectWithTag("curtain").GetComponent<Curtain>();
        curtain = curtainObj.GetComponent<Curtain>();
    }

    public void Menu()
    {
        Time.timeScale = 1.0f;
        Application.LoadLevel(selectScene);
        curtain.CloseCurtain();
    }

    public void Restart()
    {
        // WaitForSeconds counts scaled time, so the time scale must be back at 1 before the
        // coroutine starts, or its one-second waits would not end.
        Time.timeScale = 1.0f;
        PauseButton pauseButton = GameObject.FindGameObjectWithTag("pause_button").GetComponent<PauseButton>();
        pauseButton.Disable();
        StartCoroutine(ActCurtainAndRestart());
    }

    private IEnumerator ActCurtainAndRestart()
    {
        // Needs an object tagged "GameController" with a GameController component.
        int stageIndex = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>().GetStageIndex();
        // Index 4 is the endless run. Its wooden score panel, if shown, is hidden before the curtain closes.
        if (stageIndex == 4) {
            GameObject scorePanel = GameObject.FindGameObjectWithTag("wooden_panel");
            if (scorePanel != null) { scorePanel.SetActive(false); }
        }
        curtain.CloseCurtain();
        yield return new WaitForSeconds(1.0f);
        // Indexes 1 to 3 pick the normal runs and 4 the endless run. Any other index loads
        // nothing, but the curtain still reopens.
        switch (stageIndex)
        {
            case 1:
                Application.LoadLevel(run);
                break;

            case 2:
                Application.LoadLevel(run_2);
                break;

            case 3:
                Application.LoadLevel(run_3);
                break;

            case 4:
                Application.LoadLevel(run_endless);
                break;
        }
        curtain.OpenCurtain();
        yield return new WaitForSeconds(1.0f);
    }

}
