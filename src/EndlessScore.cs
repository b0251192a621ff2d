/*
 * Shows the endless-mode result by comparing the best beat count stored in PlayerPrefs under
 * "maxBeatNum" with the current count from the EndlessWolf on the object tagged "wolf". Start
 * first hides and disables the pause button. It then fills the labels and saves a new record when
 * there is one. Last, it deactivates the object tagged "wooden_panel".
 */
using UnityEngine;

public class EndlessScore : MonoBehaviour {
    [SerializeField] private GameObject score;
    [SerializeField] private GameObject bestScore;

	public void Start () {
        _OffPauseButton();
        int prevEndlessNum = PlayerPrefs.GetInt("maxBeatNum", 0);
        int currentNum = GameObject.FindGameObjectWithTag("wolf").GetComponent<EndlessWolf>().GetBeatNum();
        // Only a strictly higher count is a new record. For example, stored 10 and current 10
        // takes the else branch, which shows 10 as the score and 10 as the best.
        if (prevEndlessNum < currentNum) {
            // Because the current count is the new best, every UILabel under this object is given
            // the same number, including the best-score label.
            UILabel[] scoreLabelArray = GetComponentsInChildren<UILabel>();
            foreach (UILabel scoreLabel in scoreLabelArray) {
                scoreLabel.text = currentNum.ToString();
            }
            PlayerPrefs.SetInt("maxBeatNum", currentNum);
        } else {
            UILabel scoreLabel = score.GetComponent<UILabel>();
            scoreLabel.text = currentNum.ToString();
            UILabel bestScoreLabel = bestScore.GetComponent<UILabel>();
            bestScoreLabel.text = prevEndlessNum.ToString();
        }
        _InactivatePanel();
    }

    private void _InactivatePanel()
    {
        GameObject woodenPanel = GameObject.FindGameObjectWithTag("wooden_panel");
        woodenPanel.SetActive(false);
    }

    private void _OffPauseButton()
    {
        GameObject pauseButton = GameObject.FindGameObjectWithTag("pause_button");
        pauseButton.GetComponent<UISprite>().enabled = false;
        pauseButton.GetComponent<UIButton>().enabled = false;
    }
}
