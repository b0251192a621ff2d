/*
 * Toggles pause. The first StartPause loads the pause scene additively, sets timeScale to 0,
 * pauses MonoBehaviourEx and shows a play icon on the tagged pause button. The next call reverses
 * all of this and destroys every pause_root object. The induction pair freezes and resumes without
 * touching isPause or the button, and Slow lowers the time scale briefly.
 */
using UnityEngine;
using System.Collections;

public class PauseManager : MonoBehaviour {
	bool isPause = false;

	GameObject pauseButton;

	public void StartPause() {
		if (isPause) {
			Time.timeScale = 1f;
			MonoBehaviourEx.Resume();
			EndPause();

			var array = GameObject.FindGameObjectsWithTag("pause_root");
			foreach (var pauseRoot in array) {
				Destroy(pauseRoot);
			}
		} else {
			Application.LoadLevelAdditive("pause");

			Time.timeScale = 0f;
			MonoBehaviourEx.Pause();
			ChangeSprite();
		}

		isPause = !isPause;
	}

	public void StartPauseForInduction() {
		Time.timeScale = 0f;
		MonoBehaviourEx.Pause();
	}

	public void EndPauseForInduction() {
		Time.timeScale = 1f;
		MonoBehaviourEx.Resume();
	}

	public void Slow(float scale, float delay) {
		Time.timeScale = scale;
		StartCoroutine(_RecoverShredding(delay));
	}

	IEnumerator _RecoverShredding (float delay) {
		// WaitForSeconds counts scaled time, so the real wait is delay divided by the scale: 0.3
		// at 0.2 lasts about 1.5 real seconds.
		yield return new WaitForSeconds(delay);
		Time.timeScale = 1f;
	}

	[ContextMenu("again")]
	public void ChangeSprite() {
		pauseButton.GetComponent<UISprite>().spriteName = "btn_play";
		pauseButton.GetComponent<UIButton> ().normalSprite = "btn_play";
	}

	[ContextMenu("endpause")]
	public void EndPause() {
		pauseButton.GetComponent<UISprite>().spriteName = "ui_pause";
		pauseButton.GetComponent<UIButton> ().normalSprite = "ui_pause";
	}

	public void Start () {
		// ChangeSprite and EndPause use this reference, so they need Start to have run first.
		pauseButton = GameObject.FindGameObjectWithTag("pause_button");
	}
}
