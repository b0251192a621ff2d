/*
 * Handles the two trigger edges that stream stage sets. A RIGHT handler that meets an object named
 * terminal_right asks StageSetManager for the next set, then renames the object
 * terminal_right_destroy so it fires only once. A LEFT handler that later meets a renamed terminal
 * treats that terminal's grandparent as the set root. It returns the root's friend pigs, platform
 * and terminals to their pools and destroys the root 0.3 s later.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class StageSetEventHandler : MonoBehaviourEx
{
  public enum Direction
  {
    RIGHT,
    LEFT,
  }

  [SerializeField]
  Direction directionType;

  StageSetManager stageSetManager;

  public void Awake ()
  {
    stageSetManager = GameObject.FindGameObjectWithTag ("stage_set_manager").GetComponent<StageSetManager> ();
  }

  public void OnTriggerEnter2D (Collider2D collider)
  {
    switch (directionType) {
    case Direction.LEFT:
      _OnTriggerEnterTerminalLeft (collider.gameObject);
      break;
    case Direction.RIGHT:
      _OnTriggerEnterTerminalRight (collider.gameObject);
      break;
    default:
      break;
    }
  }

  public Direction GetDirection ()
  {
    return directionType;
  }

  void _OnTriggerEnterTerminalRight (GameObject go)
  {
    if (go.name == "terminal_right") {
      stageSetManager.CreateNext ();
      // The new name is what the LEFT handler looks for, so a set is cleaned up only after it has
      // already triggered the next one.
      go.name = "terminal_right_destroy";
    }
  }

  void _OnTriggerEnterTerminalLeft (GameObject go)
  {
    if (go.name == "terminal_right_destroy") {
      // Assumes the terminal sits exactly two levels below the set root.
      Transform root = go.transform.parent.parent;
      foreach (Transform tr in root) {
        if (tr.name == "friend_pigs") {
          _DespawnFriendPig (tr.gameObject);
        }
      }
      foreach (Transform tr in root) {
        if (tr.name == "platform") {
          _DespawnPlatform (tr.gameObject);
        }
      }
      foreach (Transform tr in root) {
        if (tr.name.Contains ("terminal")) {
          _DespawnTerminal (tr.gameObject);
        }
      }
      ExecuteDelay (.3f, () => {
        DestroyObject (root.gameObject);
      });
    }
  }

  void _DespawnFriendPig(GameObject go)
  {
    GameObject pigs = GameObject.FindGameObjectWithTag("pigs");
    // Copied to a list because reparenting removes children from the transform being walked; each
    // pig moves under pigs before despawning so it does not stay inside the set being destroyed.
    List<Transform> children = go.transform.Cast<Transform>().ToList();
    foreach(Transform tr in children) {
      if (tr.tag != "friend_pig") {
        continue;
      }
      tr.parent = pigs.transform;
      PathologicalGames.PoolManager.Pools["friend_pig_pool"].Despawn(tr);
    }
  }

  void _DespawnPlatform(GameObject go) 
  {
    PlatformCreator platform = go.GetComponent<PlatformCreator>();
    platform.BackToPool();
  }

  void _DespawnTerminal(GameObject go)
  {
    Debug.Log(go.name);
    TerminalBase terminal = go.GetComponent<TerminalBase>();
    terminal.BackToPool();
  }
}
