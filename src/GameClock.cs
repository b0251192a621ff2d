/*
 * A game timer that counts whole seconds up to restTime and turns a clock hand to match.
 * _StartBegin must create the counting coroutine before _StartForward starts it. While it counts,
 * a time-up text is shown 5 s before the end, and TIME_UP goes to the controller once the time is
 * past. Loading a known scene stops the count, resets it and shows or hides the clock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameClock : MonoBehaviour
{
	[SerializeField]
	int restTime;
	int currentTime;
	float clockRotationAmount;

	IEnumerator counterCoroutine;

	PlayMakerFSM fsm;

	public void Start()
	{
		fsm = GetComponent<PlayMakerFSM>();
	}

	public void OnLevelWasLoaded(int level)
	{
		switch(Application.loadedLevelName)
		{
		case "start_scene":
			_SetActive(true);
			_Reset();
			break;
		case "base":
			_SetActive(true);
			_Reset();
			break;
		case "run":	// run_1
			_SetActive(true);
			_Reset();
			break;
		case "run_2":
			_SetActive(true);
			_Reset();
			break;
		case "run_3":
			_SetActive(true);
			_Reset();
			break;
		case "run_endless":
			_SetActive(false);
			_Reset();
			break;
		case "select":
			_SetActive(true);
			_Reset();
			break;
		default:
			break;
		}
	}

	void _StartForward()
	{
		StartCoroutine(counterCoroutine);
	}

	IEnumerator _CountStart()
	{
		while(true)
		{
			yield return new WaitForSeconds(1);
			currentTime++;

			_ChangeAngle();
			// With restTime 60 the text appears at 55.
			if(currentTime + 5 == restTime)
			{
				// ゲーム終了５秒前はタイムアップ表示
				TextDrama drama = GameObject.FindGameObjectWithTag("text_drama").GetComponent<TextDrama>();
				drama.SetTextName("ui_run_game_timeup");
			}

			// The first TIME_UP goes out at 61 for restTime 60 and is sent again each second until
			// the coroutine is stopped.
			if(currentTime > restTime)
			{
				PlayMakerFSM controller = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayMakerFSM>();
				controller.SendEvent("TIME_UP");
			}
		}
	}

	void _StartBackward()
	{
		StopCoroutine(counterCoroutine);
	}

	void _StartBegin()
	{
		currentTime = 0;
		counterCoroutine = _CountStart();
	}

	void _StartIdle()
	{
		if(counterCoroutine != null)
		{
			StopCoroutine(counterCoroutine);
			// Cleared so that _StartBegin must make a new coroutine before the next forward.
			counterCoroutine = null;
		}

		_ChangeAngle();
	}

	void _Reset()
	{
		if(counterCoroutine != null) { StopCoroutine(counterCoroutine); }

		currentTime = 0;
		fsm.SendEvent("RUN_END");

		_ChangeAngle();
	}

	void _SetActive(bool isActive)
	{
		// Shows or hides the parent object, so the whole clock display goes with it.
		transform.parent.gameObject.SetActive(isActive);
	}

	void _ChangeAngle()
	{
		// The hand's share of a full turn, divided as float: 360*7/50 gives 50.4.
		clockRotationAmount = (360f * currentTime) / restTime;
		// Capped so that the hand stops at a full turn after time passes restTime.
		clockRotationAmount = Mathf.Min(360f, clockRotationAmount);

		// A negative z angle turns the hand clockwise as seen by the camera.
		transform.rotation = Quaternion.Euler(0f, 0f, -clockRotationAmount);
	}
}
