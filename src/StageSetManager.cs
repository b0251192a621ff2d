/*
 * Instantiates the next stage set to the right of the right terminal, choosing prefabs by cycling
 * through setData.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageSetManager : MonoBehaviour
{
  [SerializeField]
  List<GameObject> setPrefabs;

  [SerializeField]
  List<int> setData;

  [SerializeField]
  float offsetX;

  int currentSetPosition;

  GameObject rightTerminal;

  public void Start ()
  {
    currentSetPosition = 0;
    foreach (Transform tr in transform) {
      StageSetEventHandler handler = tr.GetComponent<StageSetEventHandler> ();
      // Every child must have a StageSetEventHandler; the RIGHT one supplies the spawn x.
      if (handler.GetDirection () == StageSetEventHandler.Direction.RIGHT) {
        rightTerminal = handler.gameObject;
      }
    }
  }

  public void CreateNext ()
  {
    int setDataSize = setData.Count;
    // Example: setData [2, -1, 0] yields set 2, a random set, set 0, then 2 again; an empty
    // setData throws on the modulo.
    int setNumber = setData [(currentSetPosition++) % setDataSize];

    if (setNumber == -1) {
      // -1 picks a random index from 0 to setPrefabs.Count - 1.
      setNumber = Random.Range (0, setPrefabs.Count);
    }

    var targetPrefab = setPrefabs [setNumber];

    GameObject go = (GameObject)Instantiate (targetPrefab, (rightTerminal.transform.position.x + offsetX) * Vector3.right, Quaternion.identity);
    // Parented to the scroll object so the new set moves with the scrolling stage.
    go.transform.parent = GameObject.FindGameObjectWithTag ("scroll_object").transform;
  }
}
