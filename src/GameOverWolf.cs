/*
 * Plays the wolf's side of the game-over sequence. It shows the game-over text, sends
 * FINISHED_DRAMA to the GameController's FSM after 2.5, and plays eat, wind and burp sounds
 * through the SEManager that Start caches. The sound methods need Start to have run first.
 */
using UnityEngine;

public class GameOverWolf : MonoBehaviourEx {
	GameObject sound_m;
	SEManager s_manager;

	public override void Start() {
		base.Start();
		
		sound_m = GameObject.FindGameObjectWithTag("sound_manager");
		s_manager = sound_m.GetComponent<SEManager>();
	}
	
	void _InstantiateGameOverDrama() {
		
		var text = GameObject.FindGameObjectWithTag("text_drama").GetComponent<TextDrama>();
		text.SetTextName("ui_run_game_over");
		
		var gc = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayMakerFSM>();
		ExecuteDelay(2.5f, () => {
			gc.SendEvent("FINISHED_DRAMA");
		});
	}

	[ContextMenu("burp")]
	void _Burp () {
		s_manager.PlaySoundEffect("cb_se_wwin");
	}
	
	void _Eat () {
		s_manager.PlaySoundEffect("cb_se_gameovereat");
	}
	
	void _Wind () {
		s_manager.PlaySoundEffect("cb_se_gameoverwind");
	}
}
