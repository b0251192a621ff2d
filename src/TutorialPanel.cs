/*
 * Scales the panel by how the screen's height-to-width ratio compares with 0.5625. PanelUp clears
 * "IsDown" and loads nextScene 0.5 s later.
 */
using UnityEngine;

public class TutorialPanel : MonoBehaviour {
    [SerializeField] private string nextScene;

    public void Start()
    {
        Debug.Log(Screen.height);
        Debug.Log(Screen.width);
        // For a screen 1024 wide and 768 high: 768 / 1024 = 0.75, and 0.75 / 0.5625 = 1.333.
        float _ratio = ((float)Screen.height / (float)Screen.width) / 0.5625f;
        float x = transform.localScale.x;
        x = _ratio;

        float _ratio2 = ((float)Screen.height / (float)Screen.width) / 0.5625f;
        float y = transform.localScale.y;
        y = _ratio2;
        // The x and y scales are replaced with the ratio, not multiplied by it; z is kept.
        transform.localScale = new Vector3(x, y, transform.localScale.z);
    }

    public void PanelUp()
    {
        Animator _anim = GetComponent<Animator>();
        _anim.SetBool("IsDown", false);
        Invoke("_GameStart", 0.5f);
    }

    private void _GameStart()
    {
        Application.LoadLevel(nextScene);
    }
}
