/*
 * Builds a horizontal platform from three prefab pieces: a left cap, a middle piece stretched by
 * size, and a right cap, then fits a BoxCollider2D across them. Start, and any change of size
 * reported through IntField, destroy and re-create the pieces; Reflesh lays them out. Because it
 * runs in edit mode, the layout also updates in the editor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class Platform : MonoBehaviourEx
{
  [SerializeField]
  [PropertyFieldObserver(typeof(int))]
  int size = default(int);

  [SerializeField]
  GameObject rightPrefab;

  [SerializeField]
  GameObject leftPrefab;

  [SerializeField]
  GameObject middlePrefab;

  public override void Start()
  {
    base.Start();
    DestroySprite();
    CreateSprite();
  }

    [ContextMenu("DestroySprite")]
    public void DestroySprite() {
        // Children are copied to a list first because destroying them while enumerating the
        // transform would change the sequence being walked; DestroyImmediate makes removal work in
        // edit mode too.
        List<Transform> children = transform.Cast<Transform>().ToList();
        foreach (Transform tr in children) {
            DestroyImmediate(tr.gameObject);
        }
    }
    public void OnSpawn() {
        // Re-lays out the existing pieces without creating new ones.
        Reflesh();
    }
    [ContextMenu("reflesh")]
    public void Reflesh() {
        Vector3 leftLocalPosition = leftPrefab.transform.position;
        Vector3 rightLocalPosition = rightPrefab.transform.position;
        float middleScaleX = middlePrefab.transform.localScale.x;

        GameObject left;
        GameObject right;
        GameObject middle;

        left = null;
        right = null;
        middle = null;
        // Pieces are found by name substring, so each child's name must contain left, right or
        // center; a missing piece leaves its variable null and the layout below throws.
        foreach (Transform tr in transform) {
            if (tr.name.Contains("left")) {
                left = tr.gameObject;
            }
            if (tr.name.Contains("right")) {
                right = tr.gameObject;
            }
            if (tr.name.Contains("center")) {
                middle = tr.gameObject;
            }
        }
        // Prefab positions describe a size-1 platform, and each cap moves out by
        // (size-1)*middleScaleX/2. Example: middleScaleX 2 and size 3 give a middle width of 6,
        // with left moving 2 left and right moving 2 right.
        left.transform.position = transform.position + Vector3.up * leftLocalPosition.y + Vector3.right * (leftLocalPosition.x + (float)(1 - size) * middleScaleX / 2f);
        middle.transform.position = transform.position + Vector3.up * middlePrefab.transform.position.y;
        middle.transform.localScale = new Vector3(middlePrefab.transform.localScale.x * (float)size, middlePrefab.transform.localScale.y, middlePrefab.transform.localScale.z);
        right.transform.position = transform.position + Vector3.right * ((float)(size - 1) * middleScaleX / 2f + rightLocalPosition.x) + Vector3.up * rightPrefab.transform.position.y;

        MeshRenderer r = middle.GetComponent<MeshRenderer>();
        // Repeats the middle texture once per unit of size instead of stretching it.
        r.material.mainTextureScale = new Vector2(size, 1);
        float totalWidth = left.transform.localScale.x + right.transform.localScale.x + middle.transform.localScale.x;
        BoxCollider2D collider = (BoxCollider2D)collider2D;
        collider.center = Vector2.zero + Vector2.up * .5f;
        collider.size = (Vector2.up * .15f + Vector2.right * totalWidth);
        // Forces the platform's z to 1 wherever it was placed.
        this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, 1);
    }

    [ContextMenu("CreateSprite")]
    public void CreateSprite() {
        // 生成
        GameObject left = (GameObject)Instantiate(leftPrefab);
        GameObject middle = (GameObject)Instantiate(middlePrefab);
        GameObject right = (GameObject)Instantiate(rightPrefab);
        left.transform.parent = transform;
        middle.transform.parent = transform;
        right.transform.parent = transform;

        Reflesh();
    }

    public void SetSize(int size) {
        // Only stores the value; Reflesh or CreateSprite must run afterwards for the pieces to
        // change.
        this.size = size;
    }

  public override void IntField (string name, int from, int to)
  {
    if (from == to)
      return;

    if (name == "size") {
      // プロパティ直接書き換え
      size = to;
      DestroySprite ();
      CreateSprite ();
    }
  }
}
