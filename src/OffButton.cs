/*
 * Re-enables the UIButtons under stageRoot when animation-end events arrive. CheckNum caches the
 * current and maximum clear counts from PlayerPrefs. _OnStageAnimEnd uses those cached values, so
 * without CheckNum both stay 0 and the buttons are enabled.
 */
using UnityEngine;

public class OffButton : MonoBehaviour {
    [SerializeField] private GameObject stageRoot;
    private int clearStageNum;
    private int maxStageNum;

    public void CheckNum()
    {
        clearStageNum = PlayerPrefs.GetInt("currentClearNum", 0);
        maxStageNum = PlayerPrefs.GetInt("maxClearNum", 0);
    }

    private void _OnStageAnimEnd()
    {
        // The buttons are enabled only when the current clear count does not exceed the maximum.
        // For example, current 3 and max 2 returns with the buttons left as they are.
        if (maxStageNum < clearStageNum)
        {
            return;
        } else {
        UIButton[] buttonArray = stageRoot.GetComponentsInChildren<UIButton>();
        foreach (UIButton button in buttonArray)
        {
            button.enabled = true;
        }
        }
    }

    private void _OnSmokeAnimEnd()
    {
        UIButton[] buttonArray = stageRoot.GetComponentsInChildren<UIButton>();
        foreach(UIButton button in buttonArray) {
            button.enabled = true;
        }
        // Destroy(this) removes only this component, not its GameObject.
        Destroy(this);
    }
}
