/*
 * Moves the object each frame by speed times the frame time. Speed stays zero until _StartForward
 * sets it to speedForward. The other two state handlers leave it unchanged.
 */
using UnityEngine;

public class ForceJumper : MonoBehaviour
{
    [SerializeField] private Vector2 speedForward;
    private Vector2 speed;

    #region その他メソッド
    public void Update()
    {
        // Speed is in units per second; scaling by deltaTime keeps the motion independent of frame
        // rate.
        Vector2 movement = Time.deltaTime * speed;
        transform.position += new Vector3(movement.x, movement.y, 0.0f);
    }
    #endregion

    #region ステート切替イベント
    private void _StartForward()
    {
        speed = speedForward;
    }

    private void _StartBackward()
    {
    }

    private void _StartIdle()
    {
    }
    #endregion
}
