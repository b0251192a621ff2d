/*
 * Carries a WolfAttackDetail handed in by SetWolfAttackDetail. When _SendWolfPopSignal runs, it
 * spawns the detail's attack wolf at its start position and removes the sign. The backward, win
 * and lose handlers only remove it.
 */
using UnityEngine;

[RequireComponent(typeof(PlayMakerFSM))]
public class WarningSign : MonoBehaviour {

    WolfAttackDetail detail;

    public void SetWolfAttackDetail(WolfAttackDetail detail)
    {
        this.detail = detail;
    }

    private void _SendWolfPopSignal()
    {
        // detail must have been set beforehand, or this dereferences null.
        Instantiate(detail.attackWolfPrefab, detail.wolfStartPosition, Quaternion.identity);
        Destroy(this.gameObject);
    }

    void _StartBackward()
    {
        Destroy(this.gameObject);
    }

    void _StartWin()
    {
        Destroy(this.gameObject);

    }

    void _StartLose()
    {
        Destroy(this.gameObject);
    }
}
