/*
 * Drives the leader pig. Triggers and collisions become FSM events, and state methods handle
 * jumping, turning left to attack, running right, winning and being bitten. defaultState holds the
 * looping run animation, run_away or run_attackable, that jumps and run-right fall back on. While
 * running right, onUpdate carries _ForceLayerOnDown, which returns the pig to the LeaderPig layer
 * once it starts falling. The attack chosen after turning left depends on how many friend pigs
 * have joined, measured against the Setting thresholds.
 */
using UnityEngine;
using System;

public class LeaderPig : MonoBehaviourEx {

	[SerializeField]
	float soundDelay = 1.0f;
	[SerializeField]
	Vector2 jumpForce;
	[SerializeField]
	int maxJumpCount;
	[SerializeField]
	GameObject forceJumperPrefab;

	/// <summary>
	/// Counts jump attempts since the last reset in _StartRunRight. Refused attempts still
	/// increment it.
	/// </summary>
	int currentJumpCount = 0;
	PlayMakerFSM fsm;
	SkeletonAnimation spine;

	[SerializeField, LoadFromPath("Assets/Project/Prefab/Dataset/Setting.asset")]
	Setting setting;

	[SerializeField]
	GameObject specialAttack;
	[SerializeField]
	GameObject eatPrefab;

	int attackLevel = 0;

	/// <summary>
	/// Invoked each frame by Update. Only _ForceLayerOnDown is ever added, and only when the event
	/// is empty, so it is never registered twice.
	/// </summary>
	event Action onUpdate;
	string defaultState;

	public void Awake() {
		spine = transform.FindChild("sprite").GetComponent<SkeletonAnimation>();
		fsm = GetComponent<PlayMakerFSM>();
	}

	public override void Start() {
		base.Start();
		defaultState = "run_away";

		_ChangeAnimation("leader", defaultState, true);
	}

	public void Update() {
		if (onUpdate != null) {
			onUpdate();
		}

		// Gives the Animator the current vertical velocity every frame, so its parameter tracks
		// rising and falling.
		var animator = GetComponent<Animator>();
		animator.SetFloat("VelocityY", rigidbody2D.velocity.y);
	}

	public int GetAttackLevel() {
		return attackLevel;
	}

	public float GetSpeed() {
		var ground = GameObject.FindGameObjectWithTag("ground_front").GetComponent<UVSlider>();
		return ground.GetScrollSpeed().x;
	}

	public void OnTriggerEnter2D(Collider2D collider) {
		switch (LayerMask.LayerToName(collider.gameObject.layer)) {
		case "Wolf":
			fsm.SendEvent("TRIGGER_ENTER_WOLF");
			break;

		case "AttackWolf":
			fsm.SendEvent("TRIGGER_ENTER_ATTACKWOLF");
			break;

		default:
			break;
		}
	}

	public void OnCollisionEnter2D(Collision2D target) {
		switch (LayerMask.LayerToName(target.gameObject.layer)) {
		case "Ground":
			fsm.SendEvent("COLLISION_ENTER_GROUND");
			break;

		case "Platform":
			fsm.SendEvent("COLLISION_ENTER_PLATFORM");
			break;

		default:
			break;
		}
	}

	/// <summary>
	/// Changes the run animation only on a real switch, so repeated calls with the same flag do not
	/// restart it.
	/// </summary>
	public void MakeAnimationAttackable(bool isAttackable) {
		if (isAttackable && defaultState == "run_away") {
			defaultState = "run_attackable";
			_ChangeAnimation("leader", defaultState, true);
		} else if (!isAttackable && defaultState == "run_attackable") {
			defaultState = "run_away";
			_ChangeAnimation("leader", defaultState, true);
		}
	}

	[ContextMenu("jump")]
	void _StartJump() {
		// The post-increment compares the old count. With maxJumpCount 2, the first two calls jump
		// and the third returns.
		if (currentJumpCount++ >= maxJumpCount) {
			return;
		}

		// Zeroing velocity before AddForce makes every jump start from rest, whatever the current
		// fall speed.
		rigidbody2D.velocity = Vector2.zero;
		rigidbody2D.isKinematic = false;
		rigidbody2D.AddForce(jumpForce);

		_MakeFriendPigJump();

		// The jump layer holds until _ForceLayerOnDown sees the pig falling and puts it back on
		// LeaderPig.
		gameObject.layer = LayerMask.NameToLayer("LeaderPigOnJump");

		if (defaultState == "run_away") {
			_ChangeAnimation("leader", "stop", false);
		} else if (defaultState == "run_attackable") {
			_ChangeAnimation("leader", "jump_attackable", false);
		}

		var animator = GetComponent<Animator>();
		animator.SetBool("IsJump", true);

		_PlayJumpSound();
	}
	
	void _PlayJumpSound () {
		SEManager se = GameObject.FindGameObjectWithTag("sound_manager").GetComponent<SEManager>();
		se.PlaySoundEffect("cb_se_bjump");
	}

	void _OffJumpAnimator() {
		var animator = GetComponent<Animator>();
		animator.SetBool("IsJump", false);

		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Removes the fall correction so the pig stays on the jump layer while the eaten animation
	/// plays. It also tells the game controller PIG_WAS_BITE, removes the time-up flash and slows
	/// time to 0.2 for 0.3.
	/// </summary>
	void _StartPigWasBite () {
		if (onUpdate != null) {
			onUpdate -= _ForceLayerOnDown;
		}
		gameObject.layer = LayerMask.NameToLayer("LeaderPigOnJump");
		_ChangeAnimation("leader", "eaten", false);

		var gc = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayMakerFSM>();
		gc.SendEvent("PIG_WAS_BITE");

		var flash = GameObject.FindGameObjectWithTag("game_timeup_flash");
		if (flash != null) {
			Destroy(flash);
		}

		var pause = GameObject.FindGameObjectWithTag("pause_manager").GetComponent<PauseManager>();
		pause.Slow(.2f, .3f);
	}

	void _MakeFriendPigJump() {
		Instantiate(forceJumperPrefab, transform.position, Quaternion.identity);
	}

	/// <summary>
	/// Faces the pig left and drops the fall correction. It moves to the jump layer at 0.5, starts
	/// run_chase at 2 and attacks at 3.
	/// </summary>
	void _StartRunLeft() {
		_ChangeAnimation("leader", "run_stop", false);

		transform.Rotate(Vector3.up * 180);
		onUpdate -= _ForceLayerOnDown;

		_OffJumpAnimator();

		ExecuteDelay(0.5f, () => {
			gameObject.layer = LayerMask.NameToLayer("LeaderPigOnJump");
		});

		ExecuteDelay(2f, () => {
			_ChangeAnimation("leader", "run_chase", true);
		});

		ExecuteDelay(3, () => {
			_Attack();
		});
	}

	void _Attack() {
		var gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();

		attackLevel = _GetAttackLevel(FriendPig.GetJoinPigCount(), gameController.GetStageIndex());

		// Levels 0 and 1 both start the friend-pig attack coroutine, and level 2 spawns the
		// special attack. Any other value, including -1, starts nothing.
		switch (attackLevel) {
		case 0:
			_AttackStartMode0();
			break;

		case 1:
			_AttackStartMode1();
			break;

		case 2:
			_AttackStartMode2();
			break;
		}
	}

	/// <summary>
	/// Returns one less than the index of the first threshold the count falls below. With
	/// thresholds [5, 10, 20], a count of 3 gives -1, 5 gives 0, 12 gives 1 and 25 falls through to
	/// 2.
	/// </summary>
	int _GetAttackLevel (int current, int stageIndex) {
		for (var i = 0; i < setting.countFriendPigThreashould.Count; i++) {
			if (current < setting.countFriendPigThreashould[i]) {
				return i - 1;
			}
		}
		return setting.countFriendPigThreashould.Count - 1;
	}

	void _AttackStartMode0() {
		StartCoroutine(FriendPig.Attack());
	}

	void _AttackStartMode1() {
		StartCoroutine(FriendPig.Attack());
	}

	void _AttackStartMode2() {
		var eat = (GameObject)Instantiate(specialAttack);
		var specialAttackComponent = eat.GetComponent<SpecialAttack>();
		specialAttackComponent.StartSpecialAttack();

	}

	/// <summary>
	/// Resets for a new run: upright rotation, jump count back to zero and fall correction
	/// registered. Coming back from run_left also returns the default animation to run_away.
	/// </summary>
	void _StartRunRight() {
		transform.rotation = Quaternion.identity;

		currentJumpCount = 0;

		if (onUpdate == null) {
			onUpdate += _ForceLayerOnDown;
		}

		_OffJumpAnimator();

		if (fsm.Fsm.PreviousActiveState != null && fsm.Fsm.PreviousActiveState.Name == "run_left") {
			defaultState = "run_away";
		}

		_ChangeAnimation("leader", defaultState, true);
	}

	/// <summary>
	/// Skin, animation and loop are all assigned before Reset, so the Spine component picks up the
	/// three together.
	/// </summary>
	void _ChangeAnimation(string skin, string animation, bool isLoop) {
		spine.initialSkinName = skin;
		spine.AnimationName = animation;
		spine.loop = isLoop;
		spine.Reset();
	}

	/// <summary>
	/// isRunLayer is true when the pig is not on the LeaderPig layer. The layer is restored only
	/// when that holds and the vertical velocity is negative, that is, on the way down.
	/// </summary>
	void _ForceLayerOnDown() {
		var isRunLayer = gameObject.layer != LayerMask.NameToLayer("LeaderPig");

		if (isRunLayer) {
			if (rigidbody2D.velocity.y < 0) {
				gameObject.layer = LayerMask.NameToLayer("LeaderPig");
			}
		}
	}

	void _StartWin() {
		_ChangeAnimation("leader", "victory", true);

		// The win sound waits soundDelay so it follows the start of the victory animation.
		ExecuteDelay(soundDelay, () => {
			SEManager se = GameObject.FindGameObjectWithTag("sound_manager").GetComponent<SEManager>();
			se.PlaySoundEffect("cb_se_bwin");
		});
	}

	void _StartLose() {
	}

	void _StartTimeup() {
	}

	/// <summary>
	/// Hides the pig's sprite and spawns the eaten effect at the world origin.
	/// </summary>
	void _StartBiteDrama() {
		transform.FindChild("sprite").renderer.enabled = false;
		Instantiate(eatPrefab, Vector3.zero, Quaternion.identity);
	}
}
