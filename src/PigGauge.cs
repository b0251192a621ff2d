/*
 * Tracks the friend-pig count as a 0..1 progress bar, where each pig is worth 1/maxCountFriendPig
 * of the bar. Increment and Decrement look up the GameController on every call and show or remove
 * an attack-ready animation under the gauge as its IsAttackable answer changes. A full sprite
 * shows once the joined pig count reaches the maximum. DoEmpty clears all of this and runs
 * whenever one of the listed scenes loads.
 */
using UnityEngine;

public class PigGauge : MonoBehaviour
{
  private UIProgressBar bar;

  [SerializeField]
  Setting setting;

  [SerializeField]
  GameObject attackableAnimationPrefab;
  GameObject attackableAnimation;

  GameObject fullSprite;

  public void Awake ()
  {
    bar = GetComponent<UIProgressBar> ();
    // The full sprite must be a child with exactly this name, or this line throws.
    fullSprite = transform.FindChild ("gauge_pig_inside_max").gameObject;
    _ChangeFullSprite (false);
  }

  public void OnLevelWasLoaded (int level)
  {
    // Each listed scene empties the gauge; any other scene keeps its value and animation.
    switch (Application.loadedLevelName) {
    case "start_scene":
      DoEmpty ();
      break;
    case "base":
      DoEmpty ();
      break;
    case "run":
      DoEmpty ();
      break;
    case "run_2":
      DoEmpty ();
      break;
    case "run_3":
      DoEmpty ();
      break;
    case "run_endless":
      DoEmpty ();
      break;
    case "select":
      DoEmpty ();
      break;
    default:
      break;
    }
  }

  public void Decrement (int num = 1)
  {
    // Example: with maxCountFriendPig 10 and value 0.5, Decrement(2) gives 0.3; the next line
    // keeps it from going below 0.
    bar.value -= (float)num / (float)setting.maxCountFriendPig;
    bar.value = Mathf.Max (0, bar.value);

    GameObject gameController = GameObject.FindGameObjectWithTag ("GameController");
    // The animation is removed only when the controller says attacking is no longer possible, so a
    // small loss can leave it showing.
    if (gameController != null && attackableAnimation) {
      GameController gameControllerC = gameController.GetComponent<GameController> ();
      if (!gameControllerC.IsAttackable ()) {
        Destroy (attackableAnimation);
        attackableAnimation = null;
      }
    }

    _ChangeFullSprite (false);
  }

  public void Increment (int num = 1)
  {
    bar.value += (float)num / (float)setting.maxCountFriendPig;
    // Clamped so pigs past the maximum cannot push the bar over full.
    bar.value = Mathf.Min (1, bar.value);

    GameObject gameController = GameObject.FindGameObjectWithTag ("GameController");
    if (gameController != null) {
      GameController gameControllerC = gameController.GetComponent<GameController> ();

      // The animation is created only when none exists; once it exists, later increments fall
      // through to the full-sprite check instead.
      if (gameControllerC.IsAttackable () && !attackableAnimation) {
        // 攻撃可能
        attackableAnimation = (GameObject)Instantiate (attackableAnimationPrefab, gameObject.transform.position, Quaternion.identity);
        Resolution.SetScreenWidthAndHeightFromEditorGameViewViaReflection ();
        // Scale is 1 on a 1920x1080 screen (height/width 0.5625 = 9/16) and 0.75 on 1024x768
        // (0.75), so the animation shrinks as the screen gets relatively taller.
        float scale = 9f / 16f / ((float)Resolution.ScreenHeight / (float)Resolution.ScreenWidth);
        attackableAnimation.transform.localScale = attackableAnimation.transform.localScale * scale;   // スケーリング
        attackableAnimation.transform.position = transform.FindChild ("gauge_pig_inside_max").position;        
        attackableAnimation.transform.parent = transform;       

        // Swipeが必要ならしとく
        gameControllerC.CreateSwipe ();
      } else if (FriendPig.GetJoinPigCount () >= gameControllerC.GetMaxPigCount ()) {
        // フルスプライト
        _ChangeFullSprite (true);
      }
    }
  }

  public void DoEmpty ()
  {
    if (attackableAnimation) {
      Destroy (attackableAnimation);
      attackableAnimation = null;
    }

    bar.value = 0;
    fullSprite.SetActive (false);
  }

  void _ChangeFullSprite (bool isEnable)
  {
    fullSprite.SetActive (isEnable);
  }
}
