/*
 * Moves the object every frame at a speed that a tween eases toward a forward velocity, a backward
 * velocity or zero. Each start method stops the running tween first, so only one tween writes
 * speed at a time. Each tween begins at the current speed, so a change of direction has no jump.
 */
using UnityEngine;
using DaikonForge.Tween;

public class ScrollObject : MonoBehaviour
{
  [SerializeField]
  Setting setting;

  [SerializeField]
  Vector2 speedForward;

  [SerializeField]
  Vector2 speedBackward;

  Vector2 speed;

  Tween<Vector2> executeTween;

  public void Update ()
  {
    // Speed is in units per second; multiplying by deltaTime makes movement independent of frame
    // rate, and z stays unchanged.
    Vector2 diffVec = Time.deltaTime * speed;
    transform.position += new Vector3 (diffVec.x, diffVec.y, 0);
  }

  void _StartForward ()
  {
    if (executeTween != null) {
      executeTween.Stop ();
    }

    executeTween = new Tween<Vector2> ()
      .SetStartValue (speed)
      .SetEndValue (speedForward)
      .SetDuration (setting.timeToForward)
      .OnExecute ((value) => {
      speed = value;
    });
    executeTween.Play ();
  }

  void _StartBackward ()
  {
    if (executeTween != null) {
      executeTween.Stop ();
    }

    executeTween = new Tween<Vector2> ()
      .SetStartValue (speed)
      .SetEndValue (speedBackward)
      .SetDuration (setting.timeToBackward)
      .OnExecute ((value) => {
      speed = value;
    });
    executeTween.Play ();
  }

  void _StartIdle ()
  {
    if (executeTween != null) {
      executeTween.Stop ();
    }

    executeTween = new Tween<Vector2> ()
        .SetStartValue (speed)
        .SetEndValue (Vector2.zero)
        .SetDuration (setting.timeToStop)
        .OnExecute ((value) => {
      speed = value;
    });
    executeTween.Play ();
  }
}
