/*
 * Switches the stage-select screen between the normal and endless panels through animator bools.
 * Each Show method plays the select sound and sends the outgoing panel up at once. After 0.8 s, it
 * brings the incoming panel down and shows the reversed arrow. ShowUpNormal disables the endless
 * panel's button, and ShowUpEndless enables it.
 */
using UnityEngine;

public class SwitchPanel : MonoBehaviourEx {
	[SerializeField] private GameObject normal;
	[SerializeField] private GameObject endless;

	[SerializeField] private GameObject arrow;
	[SerializeField] private GameObject reverseArrow;	

	//ステージセレクトで2つのパネルのうちの1つを表示させる
	//同時に矢印も反転させる

	private void _SwitchArrow(){
		// Both Show methods end in this same state, with the plain arrow hidden and the reversed
		// one shown.
		arrow.SetActive (false);
		reverseArrow.SetActive (true);
	}


	public void ShowUpNormal(){
		_PlaySound ();
		endless.GetComponent<UIButton> ().enabled = false;
		endless.GetComponent<Animator> ().SetBool ("IsUp", true);	
		endless.GetComponent<Animator> ().SetBool ("IsDown", false);	
		// The delayed step runs on this component's coroutine, so two quick calls each run their
		// delayed part, in call order.
		ExecuteDelay (0.8f, () => {
			normal.GetComponent<Animator> ().SetBool ("IsDown", true);	
			normal.GetComponent<Animator> ().SetBool ("IsUp", false);	
			_SwitchArrow();
		});

	}

	public void ShowUpEndless(){
		_PlaySound ();
		endless.GetComponent<UIButton> ().enabled = true;
		normal.GetComponent<Animator> ().SetBool ("IsUp", true);	
		normal.GetComponent<Animator> ().SetBool ("IsDown", false);	
		ExecuteDelay (0.8f, () => {
			endless.GetComponent<Animator> ().SetBool ("IsDown", true);	
			endless.GetComponent<Animator> ().SetBool ("IsUp", false);	
			_SwitchArrow();
		});
	}

	private void _PlaySound(){
		SEManager _se = GameObject.FindGameObjectWithTag ("sound_manager").GetComponent<SEManager> ();
		_se.PlaySoundEffect("cb_se_stageselect");
	}
}
