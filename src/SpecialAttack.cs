/*
 * Runs the group special attack. The leader pig and every attackable friend pig become children of
 * this object and lose collision and physics, then the object follows three spline paths in turn.
 * After the rise its own collider turns on; after the fall the wolf takes damage, friend pigs may
 * be flung away and the gauge empties. After the return the pigs are restored and this object
 * destroys itself.
 */
using UnityEngine;
using DaikonForge.Tween;
using DaikonForge.Tween.Easing;
using System.Linq;
using System.Collections.Generic;
using PathologicalGames;

public class SpecialAttack : MonoBehaviourEx
{

  [ContextMenu ("start")]
  public void StartSpecialAttack ()
  {
    _MakeAllPigChild ();
    _TurnOffComponent ();
    _Move ();
  }

  void _MakeAllPigChild ()
  {
    // リーダーピ
    GameObject leaderPig = GameObject.FindGameObjectWithTag ("leader_pig");
    // Parenting makes the pigs move along with this object's path tweens.
    leaderPig.transform.parent = transform;

    // フレンド
    foreach (GameObject friend_pig in GameObject.FindGameObjectsWithTag("friend_pig")) {
      FriendPig fp = friend_pig.GetComponent<FriendPig> ();
      if (!fp.IsAttackable ()) {
        continue;
      }
      friend_pig.transform.parent = transform;
    }
  }

  void _TurnOffComponent ()
  {
    // こいつら
    foreach (Transform friend_pig in transform) {
      friend_pig.collider2D.enabled = false;
      friend_pig.rigidbody2D.isKinematic = true;
      friend_pig.GetComponent<PhysicsLock2D> ().enabled = false;
    }
  }

  void _Move ()
  {
    // あたり判定のアレ
    this.collider2D.enabled = false;

    var splineObject0 = GameObject.FindGameObjectWithTag ("special_attack_spline").transform.FindChild ("special_attack_up").GetComponent<SplineObject> ();
    var spline0 = splineObject0.Spline;
    var tween0 = this.transform
      .TweenPath (spline0)
      .SetDuration (.05f)
      .SetEasing (TweenEasingFunctions.GetFunction (EasingType.Linear))
      .SetLoopType (TweenLoopType.None)
      .OnCompleted (value => {
        // あたり判定ON
        this.collider2D.enabled = true;
      });
    // The sound plays while the sequence is being built, so it is heard at the start of the rise.
    _AllAttackSE ();

    var splineObject = GameObject.FindGameObjectWithTag ("special_attack_spline").transform.FindChild ("special_attack_fall").GetComponent<SplineObject> ();
    var spline = splineObject.Spline;
    var tween = this.transform
      .TweenPath (spline)
      .SetDuration (.05f)
      .SetEasing (TweenEasingFunctions.GetFunction (EasingType.Linear))
      .SetLoopType (TweenLoopType.None)
      .OnCompleted (value => {
      _Damage ();
      WolfBase wolf = GameObject.FindGameObjectWithTag("wolf").GetComponent<WolfBase>();
      // Friend pigs scatter while the wolf survives, and always in the endless stage; otherwise
      // they ride back and are restored.
      if (wolf.IsLive() || Application.loadedLevelName == "run_endless") {
        _Scatter ();
      }
      _GaugeReset ();
    });

    var splineObject2 = GameObject.FindGameObjectWithTag ("special_attack_spline").transform.FindChild ("special_attack_back").GetComponent<SplineObject> ();
    var spline2 = splineObject2.Spline;
    var tween2 = this.transform
      .TweenPath (spline2)
      .SetDuration (.5f)
      .SetEasing (TweenEasingFunctions.GetFunction (EasingType.Linear))
      .SetLoopType (TweenLoopType.None)
      .OnCompleted (value => {
      // Pigs are reparented before _Suicide because any still under this object would be destroyed
      // along with it.
      _RecoverLeaderPig ();
      _SendMessageBackwardEnd ();
      _RecoverFriendPig ();
      // 自殺
      _Suicide ();
    });

    // Timeline: up 0.05 s, wait 0.5 s, fall 0.05 s, wait 0.5 s, back 0.5 s, about 1.6 s in all.
    TweenGroup group = new TweenGroup ()
      .AppendTween (tween0)
      .AppendDelay (0.5f)
      .AppendTween (tween)
      .AppendDelay (0.5f)
      .AppendTween (tween2)
      .SetMode (TweenGroupMode.Sequential);

    group.Play ();
  }

  void _Damage ()
  {
    WolfBase wolf = GameObject.FindGameObjectWithTag ("wolf").GetComponent<WolfBase> ();
    // 最大値をいれる
    wolf.AddHp (-100);
  }

  [ContextMenu ("AllAttack")]
  void _AllAttackSE ()
  {
    SEManager se = GameObject.FindGameObjectWithTag ("sound_manager").GetComponent<SEManager> ();
    se.PlaySoundEffect ("cb_se_attack2");
  }

  void _Scatter ()
  {
    // フレンド
    List<Transform> children = transform.Cast<Transform> ().ToList ();
    int friendPigIndex = 0;
    foreach (Transform friend_pig in children) {
      if (friend_pig.tag == "friend_pig") {
        // Pre-increment gives the first pig index 1.
        _ScatterFriendPig (friend_pig.gameObject, ++friendPigIndex);
      }
    }
  }

  void _RecoverLeaderPig ()
  {
    Transform pigsTransform = GameObject.FindGameObjectWithTag ("pigs").transform;
    GameObject leaderPig = GameObject.FindGameObjectWithTag ("leader_pig");
    leaderPig.collider2D.enabled = true;
    leaderPig.rigidbody2D.isKinematic = false;
    leaderPig.GetComponent<PhysicsLock2D> ().enabled = true;
    leaderPig.transform.parent = pigsTransform;
  }

  void _RecoverFriendPig ()
  {
    Transform pigsTransform = GameObject.FindGameObjectWithTag ("pigs").transform;
    // フレンド
    List<Transform> children = transform.Cast<Transform> ().ToList ();
    foreach (Transform friend_pig in children) {
      // Only pigs still attached, meaning those not scattered, are returned to the pigs object.
      if (friend_pig.tag != "friend_pig") {
        continue;
      }
      friend_pig.parent = pigsTransform;
    }
  }

  void _ScatterFriendPig (GameObject friend_pig, int index)
  {
    GameObject pigs = GameObject.FindGameObjectWithTag ("pigs");
    GameObject wolf = GameObject.FindGameObjectWithTag ("wolf");
    friend_pig.transform.parent = pigs.transform;
    friend_pig.transform.position = wolf.transform.position;
    friend_pig.collider2D.enabled = false;
    friend_pig.rigidbody2D.isKinematic = false;
    friend_pig.rigidbody2D.gravityScale = 1;
    // Mathf.Cos and Mathf.Sin take radians, so indexes 1, 2 and 3 give 6, 12 and 18 rad and push
    // pigs in different directions; the +0.5 on y tilts each push upward.
    int angle = index * 6;
    friend_pig.rigidbody2D.AddForce (new Vector2 (Mathf.Cos (angle), Mathf.Sin (angle) + 0.5f) * 3000);  //0.5fは気持ち悪さの軽減

    friend_pig.GetComponent<PhysicsLock2D> ().enabled = false;

    // Scattered pigs return to the pool one second later; they are no longer children, so
    // _RecoverFriendPig skips them.
    ExecuteDelay (1f, () => {
      PoolManager.Pools ["friend_pig_pool"].Despawn (friend_pig.transform);
    });
  }

  void _SendMessageBackwardEnd ()
  {
    // GameControllerを取得してGameStateにこうげきかんりょうを送信
    PlayMakerFSM fsm = GameObject.FindGameObjectWithTag ("GameController").GetComponent<PlayMakerFSM> ();
    fsm.SendEvent ("BACKWARD_FINISHED");
  }

  void _Suicide ()
  {
    Destroy (gameObject);
  }

  void _GaugeReset ()
  {
    // ゲージを取得
    GameObject pigGaugeObject = GameObject.FindGameObjectWithTag ("pig_gauge");
    // The reset is skipped when the scene has no gauge.
    if (pigGaugeObject == null) {
      return;
    }
    PigGauge pigGauge = pigGaugeObject.GetComponent<PigGauge> ();
    // リセット
    pigGauge.DoEmpty ();
  }
}
