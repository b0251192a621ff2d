/*
 * Adds num friend pigs: raises the pig gauge by num, then takes each pig from friend_pig_pool at
 * this position and sends its state machine TRIGGER_ENTER_LEADER_PIG.
 */
using UnityEngine;
using PathologicalGames;

public class Spawner : MonoBehaviour
{
  [SerializeField]
  GameObject pigPrefab;

  public void Spawn (int num = 1)
  {
    GameObject gauge = GameObject.FindGameObjectWithTag ("pig_gauge");
    // The gauge is optional; pigs still spawn without it.
    if (gauge) {
      gauge.GetComponent<PigGauge> ().Increment (num);
    }

    for (int i = 0; i < num; ++i) {
      GameObject pig = PoolManager.Pools ["friend_pig_pool"].Spawn (pigPrefab, transform.position, Quaternion.identity).gameObject;
      PlayMakerFSM fsmPig = pig.GetComponent<PlayMakerFSM> ();
      string[] events = new string[] {
        "TRIGGER_ENTER_LEADER_PIG"
      };
      foreach (string key in events) {
        fsmPig.SendEvent (key);
      }
    }
  }
}
