/*
 * Base component that adds pause and resume, delayed actions, PlayMaker event sending and
 * state-change hooks. Each instance joins a static list in Start and leaves it in OnDestroy. Pause
 * and Resume walk that list, disabling each component and later restoring its earlier enabled
 * flag. Subclasses that override Start or OnDestroy must call the base version to be registered
 * and cleaned up.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

// MonoBehaviourでは足りない機能を備えたMonoBehavourクラス
public class MonoBehaviourEx : MonoBehaviour
{
    /// <summary>
    /// Resume restores this value, so a component that was already disabled at pause time stays
    /// disabled. Calling Resume without a prior Pause sets enabled to false, the field's default.
    /// </summary>
    private bool isEnabledSaved;

    /// <summary>
    /// The list is static, shared by every instance across scenes. An entry is removed only in
    /// OnDestroy.
    /// </summary>
    private static List<MonoBehaviourEx> pauseTargets = new List<MonoBehaviourEx>();

    // すべてのMonoBehaviourExインスタンスのOnPauseメソッドを呼び出す
    public static void Pause()
    {
        foreach (MonoBehaviourEx mono in pauseTargets)
        {
            mono.OnPause();
        }
    }

    // すべてのMonoBehaviourExインスタンスのOnResumeメソッドを呼び出す
    public static void Resume()
    {
        foreach (MonoBehaviourEx mono in pauseTargets)
        {
            mono.OnResume();
        }
    }

    public virtual void Start()
    {
        // Registration happens only here, so a component whose Start never ran is not reached by
        // Pause.
        pauseTargets.Add(this);
    }

    public virtual void OnDestroy()
    {
        // Stopping coroutines cancels any ExecuteDelay action still waiting. iTween.Stop ends
        // tweens running on this GameObject.
        StopAllCoroutines();
        pauseTargets.Remove(this);
        iTween.Stop(gameObject);
    }

    public virtual void OnPause()
    {
        isEnabledSaved = enabled;
        enabled = false;
    }

    public virtual void OnResume()
    {
        enabled = isEnabledSaved;
    }

    public void ExecuteDelay(float delay, Action action)
    {
        // The coroutine belongs to this component, so StopAllCoroutines or destroying the
        // component cancels the action. WaitForSeconds counts scaled time, so a time scale of 0
        // holds the action back.
        StartCoroutine(_ExecuteDelay(delay, action));
       
    }

    public void SendEevnt(string eventName)
    {
        // Needs a PlayMakerFSM on the same GameObject.
        PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
        fsm.SendEvent(eventName);
    }

    public virtual void IntField(string propertyname, int from, int to)
    {
        // The default only logs. FixWidthResolution overrides FloatField to act on the new value.
        Debug.Log(propertyname + "is updated");
    }

    public virtual void FloatField(string propertyname, float from, float to)
    {
        Debug.Log(propertyname + "is updated");
    }

    public IList<Vector3> AddOffsetToPositionList(IList<Vector3> posList, Vector3 offset)
    {
        // Builds a new list and leaves the input unchanged; an empty input gives an empty list.
        List<Vector3> ret = new List<Vector3>();
        foreach (Vector3 v3 in posList)
        {
            ret.Add(v3 + offset);
        }
        return ret;
    }

    private IEnumerator _ExecuteDelay(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action.Invoke();
    }

    #region 勝手にステートを一周させるイベントハンドラ
    /// <summary>
    /// 状態遷移時のイベントハンドラ
    /// </summary>
    private void _OnChangeState()
    {
        // Builds handler names from the FSM's states: "_End" plus the converted previous state
        // name, then "_Start" plus the converted active state name. It sends them with SendMessage
        // to every script on this GameObject. DontRequireReceiver lets states without a handler
        // pass silently.
        PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
        // 現在の状態の終了
        if (fsm.Fsm.PreviousActiveState != null)
        {
            string methodName = "_End" + fsm.Fsm.PreviousActiveState.Name.SnakeToUpperCamel();
            SendMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
        }
        // 次の状態の開始
        string methodNameNext = "_Start" + fsm.Fsm.ActiveStateName.SnakeToUpperCamel();
        SendMessage(methodNameNext, this, SendMessageOptions.DontRequireReceiver);
    }
    #endregion
}
