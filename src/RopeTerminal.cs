/*
 * After the leader pig touches it, the rope end follows the pig's x and swings on a cosine curve
 * around its parent, then releases the pig beyond 35 units.
 */
using UnityEngine;

public class RopeTerminal : MonoBehaviour
{
  bool turnOn;
  float heightOrigin;
  GameObject ropeBase;

  public void OnTriggerEnter2D (Collider2D target)
  {
    switch (target.tag) {
    case "leader_pig":
      turnOn = true;
      break;
    default:
      break;
    }
  }

  public void Start ()
  {
    ropeBase = transform.parent.gameObject;
    heightOrigin = transform.position.y;
  }

  public void Update ()
  {
    if (!turnOn) {
      return;
    }

    GameObject pig = GameObject.FindGameObjectWithTag ("leader_pig");
    float diffX = pig.transform.position.x - ropeBase.transform.position.x;
    // Height is lowest (origin - 3) directly under the parent and rises to origin + 3 at about 31
    // units away.
    float height = heightOrigin - 3f * Mathf.Cos (diffX * .1f);
    transform.position = new Vector3 (pig.transform.position.x, height, transform.position.z);

    if (Mathf.Abs (diffX) > 35) {
      turnOn = false;
      PlayMakerFSM fsm = GameObject.FindGameObjectWithTag ("leader_pig").GetComponent<PlayMakerFSM> ();
      fsm.SendEvent ("RELEASE_ROPE");
    }
  }
}
