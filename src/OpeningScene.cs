/*
 * Swaps the before object for the after object. _Suicide destroys this whole GameObject.
 */
using UnityEngine;

public class OpeningScene : MonoBehaviour {
    [SerializeField] private GameObject before;
    [SerializeField] private GameObject after;
	private void _ChangeSprite()
    {
        before.SetActive(false);
        after.SetActive(true);
    }

    private void _Suicide()
    {
        Destroy(this.gameObject);
    }
}
