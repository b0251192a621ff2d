/*
 * Shows and enables the pause button only in the run, run_2, run_3 and run_endless scenes,
 * resetting its icon there, and hides it in every other scene. On Android, Menu, Escape or Home
 * pauses through the pause manager while the button is enabled. Otherwise the key navigates back:
 * select goes to start_scene, start_scene quits, and any other scene loads select.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour {
	bool isEnable;

	public void OnLevelWasLoaded() {
		switch(Application.loadedLevelName) {
		case "run":
			Enable();
            _ResetSprite();
			break;
		case "run_2":
			Enable();
			_ResetSprite();
			break;
		
		case "run_3":
			Enable();
			_ResetSprite();
			break;

		case "run_endless":
			Enable();
			_ResetSprite();
			break;

		default:
			Disable();
			break;
		}
	}

	public void Update() {
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}

		if (Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home)) {
			if (isEnable) {
				OnPressButton();
			} else {
				switch(Application.loadedLevelName) {
				case "select":
					Application.LoadLevel("start_scene");
					break;
				case "start_scene":
					Application.Quit();
					break;
				default:
					Application.LoadLevel("select");
					break;
				}
			}
		}
	}

	public void Disable() {
		isEnable = false;
		GetComponent<UISprite>().enabled = false;
		GetComponent<UIButton>().enabled = false;
	}

	public void Enable() {
		isEnable = true;
		var sprite = GetComponent<UISprite>();
		sprite.enabled = true;
		// Resetting the tint to white restores the normal look after a previous disable.
		sprite.color = Color.white;
		GetComponent<UIButton>().enabled = true;
	}

	public void OnPressButton() {
		var pause = GameObject.FindGameObjectWithTag("pause_manager");
		if (pause != null) {
			var pauseComponent = pause.GetComponent<PauseManager>();
			pauseComponent.StartPause();
		}
	}

	public bool IsEnable() {
		return isEnable;
	}

    void _ResetSprite() {
        // Both the sprite and the button's normal sprite go back to ui_pause, undoing the btn_play
        // icon that PauseManager.ChangeSprite sets.
        GetComponent<UISprite>().spriteName = "ui_pause";
        GetComponent<UIButton>().normalSprite = "ui_pause";
    }
}
