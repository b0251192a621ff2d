/*
 * A pooled pig whose behaviour is run by a PlayMaker state machine. Trigger and collision contacts
 * are turned into FSM events according to the other object's layer name, and methods named
 * _Start... set physics, layer, sprite and animation for each phase. The flags isJoined, isBite
 * and isThrown decide whether a pig counts as part of the group: it must be joined and neither
 * bitten nor thrown. The static helpers and the broadcast methods scan every "friend_pig" tagged
 * object with that same test to count pigs, pick a throw target, and spread attack mode or the
 * max-count effect. OnSpawned resets all state because pool instances are reused, and bitten or
 * thrown pigs go back to the pool after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using HutongGames.PlayMaker;
using DaikonForge.Tween;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(PlayMakerFSM))]
public class FriendPig : MonoBehaviourEx
{
	[SerializeField]
	Vector2 jumpForce;

	PlayMakerFSM fsm;

	bool isJoined;
	bool isThrown;
	bool isBite;

	/// <summary>
	/// The last ForceJumper that fired JUMP, kept so the same jumper cannot fire twice in a row;
	/// cleared on spawn.
	/// </summary>
	GameObject prevJumper;

	[SerializeField]
	float delayColliderAfterJump;

	GameObject pigGauge;

	[SerializeField]
	Setting setting;

	/// <summary>
	/// Looping animation the pig goes back to, either "run_away" or "run_attackable", as set by
	/// _MakeFriendPigAttackable.
	/// </summary>
	string defaultState;
	/// <summary>
	/// Whichever of the "sprite" or "sprite_join" children is visible; _ChangeAnimation and
	/// ChangeColor act on it, so _ChangeTargetSprite must have run first.
	/// </summary>
	GameObject targetSprite;

	public void Awake()
	{
		fsm = GetComponent<PlayMakerFSM>();
		isJoined = false;
		// Stays null when no object has the tag; the gauge updates below check for that.
		pigGauge = GameObject.FindGameObjectWithTag("pig_gauge");
	}

	public void OnSpawned()
	{
		// Must come before _ChangeAnimation, which reads targetSprite.
		_ChangeTargetSprite(false);
		_ChangeAnimation("normal", "stop", false);
		_ChangePigMaxEffect(false);

		transform.localScale = Vector3.one;
		isBite = false;
		isJoined = false;
		isThrown = false;
		prevJumper = null;
		// With no gravity, zero velocity and a trigger collider, a waiting pig hangs in place and
		// overlaps others without contact until _StartJoin turns on gravity and makes the collider
		// solid.
		rigidbody2D.gravityScale = 0f;
		rigidbody2D.velocity = Vector2.zero;
		gameObject.layer = LayerMask.NameToLayer("FriendPigStay");
		collider2D.enabled = true;
		collider2D.isTrigger = true;
		GetComponent<PhysicsLock2D>().enabled = true;
		defaultState = "run_away";

		// Turns back on the children that _StartOutOfScreen switched off.
		foreach(Transform child in transform)
		{
			child.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Per-frame hook; only _ForceLayerOnDown is ever added to or removed from it.
	/// </summary>
	event System.Action onUpdate;
	public void Update()
	{
		if(onUpdate != null) { onUpdate(); }
	}

	public void OnTriggerEnter2D(Collider2D collider)
	{
		// The switch is on the layer name, not the tag, and both leader layers send the same
		// event.
		string tag = LayerMask.LayerToName(collider.gameObject.layer);
		switch(tag)
		{
		case "LeaderPig":
			fsm.SendEvent("TRIGGER_ENTER_LEADER_PIG");
			break;

		case "LeaderPigOnJump":
			fsm.SendEvent("TRIGGER_ENTER_LEADER_PIG");
			break;

		case "Wolf":
			fsm.SendEvent("TRIGGER_ENTER_WOLF");
			break;

		case "AttackWolf":
			fsm.SendEvent("TRIGGER_ENTER_ATTACKWOLF");
			break;

		case "PigDrain":
			fsm.SendEvent("TRIGGER_ENTER_PIG_DRAIN");
			break;

		case "ForceJumper":
			// Staying on or re-entering the same jumper does not jump again; only a different
			// jumper does.
			if(collider.gameObject != this.prevJumper)
			{
				this.prevJumper = collider.gameObject;
				fsm.SendEvent("JUMP");
			}
			break;

		default:
			break;
		}

	}

	public void OnCollisionEnter2D(Collision2D target)
	{
		string tag = LayerMask.LayerToName(target.gameObject.layer);
		switch(tag)
		{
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
	/// Thrown and bitten pigs stay in the scene until they despawn, so they are left out of the
	/// count.
	/// </summary>
	public static int GetJoinPigCount()
	{
		var pigs = GameObject.FindGameObjectsWithTag("friend_pig");

		int count = 0;
		foreach(GameObject pigObject in pigs)
		{
			FriendPig pig = pigObject.GetComponent<FriendPig>();
			if(pig.IsJoined() && !pig.IsBite() && !pig.IsThrown())
			{
				count++;
			}
		}

		return count;
	}

	public static bool AllowJoin()
	{
		GameController gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		var controllerFSM = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayMakerFSM>();

		// Joining is refused unless the controller's state name contains "play_"; after that, with
		// max 10, a count of 9 allows it and 10 refuses it.
		if(!controllerFSM.ActiveStateName.Contains("play_") ) { return false; }

		int maxCount = gameController.GetMaxPigCount();
		int count = GetJoinPigCount();
		return (count < maxCount);
	}

	/// <summary>
	/// Every 0.1 s it sends START_THROW to the attackable pig nearest the leader, and it ends on
	/// the first tick with no live wolf or no such pig.
	/// </summary>
	public static IEnumerator Attack()
	{
		while(true)
		{
			yield return new WaitForSeconds(0.1f);

			var wolf = WolfBase.GetLiveWolf();
			if(wolf == null) { Debug.Log("all wolf dead"); break; }

			var pig = GetAttackablePig();
			if(pig == null) { break; }

			pig.fsm.SendEvent("START_THROW");
		}
	}

	public static FriendPig GetAttackablePig()
	{
		var pigs = GameObject.FindGameObjectsWithTag("friend_pig");
		var leaderPig = GameObject.FindGameObjectWithTag("leader_pig");

		FriendPig targetPig = null;
		float minDistance = float.MaxValue;
		foreach(GameObject pigObject in pigs)
		{
			FriendPig pig = pigObject.GetComponent<FriendPig>();
			if(pig.IsAttackable())
			{
				// Distance to the leader pig decides the pick; null is returned when no pig is
				// attackable.
				float distance = (pig.transform.position - leaderPig.transform.position).magnitude;
				if(distance < minDistance)
				{
					minDistance = distance;
					targetPig = pig;
				}
			}
		}

		return targetPig;
	}

	public bool IsJoined()
	{
		return isJoined;
	}

	public bool IsThrown()
	{
		return isThrown;
	}

	public bool IsBite()
	{
		return isBite;
	}

	public bool IsAttackable()
	{
		if(this.fsm == null)
		{
			Debug.Log("error there is no fsm pig");
			return false;
		}

		// Besides the group test, the pig's FSM must be in "run_left".
		return ((fsm.ActiveStateName == "run_left") && isJoined && !isBite && !isThrown);
	}

	public void ChangeColor(Color col)
	{
		this.targetSprite.renderer.material.color = col;
	}

	void _StartJoin()
	{
		if(!AllowJoin())
		{
			// On refusal only the event is sent; no state on the pig changes.
			fsm.SendEvent("DENY_JOIN");
			return;
		}

		_ChangeTargetSprite(true);

		rigidbody2D.velocity = Vector2.zero;
		rigidbody2D.gravityScale = 1f;
		collider2D.isTrigger = false;
		// pigの再配置
		var spawnPosition = GameObject.FindGameObjectWithTag("spawn_in_cage");
		transform.position = spawnPosition.transform.position;

		PigCage cage = GameObject.FindGameObjectWithTag("pig_cage").GetComponent<PigCage>();
		cage.CageSizeUpdate();

		// Set before the broadcasts below, so this pig is now included in them and in
		// GetJoinPigCount.
		isJoined = true;

		var pigsObject = GameObject.FindGameObjectWithTag("pigs");
		transform.parent = pigsObject.transform;

		var gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		if(pigGauge)
		{
			PigGauge gauge = this.pigGauge.GetComponent<PigGauge>();
			gauge.Increment(1);
		}

		var controllerFSM = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayMakerFSM>();
		if(controllerFSM.ActiveStateName == "play_backward")
		{
			fsm.SendEvent("JOIN_WITH_BACKWARD");
		}

		var leaderPigObject = GameObject.FindGameObjectWithTag("leader_pig");
		LeaderPig leaderPig = leaderPigObject.GetComponent<LeaderPig>();
		// Attack mode goes to every joined pig and to the leader's animation; otherwise all joined
		// pigs fall back to "run_away".
		if(gameController.IsAttackable())
		{
			_MakeAllJoinPigAttackable(true);
			leaderPig.MakeAnimationAttackable(true);
			_MakeFriendPigAttackable(true);
		}
		else
		{
			_MakeAllJoinPigAttackable(false);
			leaderPig.MakeAnimationAttackable(false);

			_ChangeAnimation("normal", this.defaultState, true);
		}

		// The max effect comes on when the count reaches the cap exactly, e.g. the fifth pig
		// joining with a max of 5.
		bool isMax = gameController.GetMaxPigCount() == GetJoinPigCount();
		_ChangeAllJoinPigMaxEffect(isMax);
	}

	void _ChangeTargetSprite(bool is_join)
	{
		// Expects children named "sprite" and "sprite_join"; only the renderers are toggled.
		GameObject sprite = transform.FindChild("sprite").gameObject;
		GameObject spriteJoin = transform.FindChild("sprite_join").gameObject;

		if(is_join)
		{
			sprite.renderer.enabled = false;
			spriteJoin.renderer.enabled = true;

			targetSprite = spriteJoin;
		}
		else
		{
			sprite.renderer.enabled = true;
			spriteJoin.renderer.enabled = false;

			targetSprite = sprite;
		}
	}

	void _MakeAllJoinPigAttackable(bool isAttackable)
	{
		var pigs = GameObject.FindGameObjectsWithTag("friend_pig");
		foreach(GameObject pigObject in pigs)
		{
			FriendPig pig = pigObject.GetComponent<FriendPig>();
			if(pig.IsJoined() && !pig.IsBite() && !pig.IsThrown())
			{
				pig._MakeFriendPigAttackable(isAttackable);
			}
		}
	}

	void _MakeFriendPigAttackable(bool isAttackable)
	{
		// defaultState is stored so a later _ChangeAnimation call can replay it, as _StartJoin's
		// non-attack branch does.
		if(isAttackable)
		{
			defaultState = "run_attackable";
			_ChangeAnimation("normal", defaultState, true);
		}
		else if(!isAttackable)
		{
			defaultState = "run_away";
			_ChangeAnimation("normal", defaultState, true);
		}
	}

	void _ChangeAllJoinPigMaxEffect(bool isMax)
	{
		var pigs = GameObject.FindGameObjectsWithTag("friend_pig");
		foreach(GameObject pigObject in pigs)
		{
			FriendPig pig = pigObject.GetComponent<FriendPig>();
			if(pig.IsJoined() && !pig.IsBite() && !pig.IsThrown())
			{
				pig._ChangePigMaxEffect(isMax);
			}
		}

		GameObject pigsObject = GameObject.FindGameObjectWithTag("pigs");
		ColorAnimator animator = pigsObject.GetComponent<ColorAnimator>();
		animator.Animate(isMax);
	}

	void _ChangePigMaxEffect(bool isMax)
	{
		// Expects a child named "max_effect".
		Transform maxEffect = this.transform.FindChild("max_effect");
		maxEffect.renderer.enabled = isMax;
	}

	void _StartRunLeftWithoutJoin()
	{
		transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		rigidbody2D.AddForce(Vector2.right * 1000f);
	}

	void _StartPigWasBite()
	{
		_ChangeTargetSprite(false);
		// isBite is set before the broadcasts below, so this pig is skipped by them and no longer
		// counted.
		isBite = true;

		// The gauge only goes down for a pig that had joined, matching the increment in
		// _StartJoin.
		if(isJoined && pigGauge)
		{
			PigGauge gauge = this.pigGauge.GetComponent<PigGauge>();
			gauge.Decrement(1);
		}

		transform.parent = GameObject.FindGameObjectWithTag("pigs").transform;
		rigidbody2D.velocity = Vector2.zero;
		// A small negative gravity makes the dead pig drift upward while the trigger collider lets
		// it pass through others, until the pool despawns it 1.5 s later.
		rigidbody2D.gravityScale = -0.1f;
		collider2D.isTrigger = true;

		_ChangeAnimation("normal", "dead", false);

		ExecuteDelay(1.5f, () =>
		{
			PathologicalGames.PoolManager.Pools["friend_pig_pool"].Despawn(this.transform);
		});

		// 噛みつかれたら自動逃走
		var gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		if(!gameController.IsAttackable())
		{
			_MakeAllJoinPigAttackable(false);

			var leaderPigObject = GameObject.FindGameObjectWithTag("leader_pig");
			LeaderPig leaderPig = leaderPigObject.GetComponent<LeaderPig>();
			leaderPig.MakeAnimationAttackable(false);
		}

		//　数が減ったため、最大値のエフェクトを終了 && 最大値からエフェクトが変わるので点滅を止める
		if(isJoined)
		{
			// This pig is already left out of the broadcast, so its own effect is turned off
			// separately.
			_ChangeAllJoinPigMaxEffect(false);
			_ChangePigMaxEffect(false);
		}
	}

	void _StartJoinOnBackward()
	{
		this._StartJoin();
	}

	void _UpdateHeightForEscape(float height)
	{
		transform.position = new Vector3(transform.position.x, height, transform.position.z);
	}

	void _StartOutOfScreen()
	{
		_ChangeAnimation("normal", "escape", false);

		// The height falls to 0 while the scale shrinks to 0.3; both run together over 0.9 s.
		Tween<float> heightTweenier = new Tween<float>()
			.SetStartValue(this.transform.position.y)
			.SetEndValue(0f)
			.SetDuration(0.9f)
			.OnExecute(value =>
			{
				_UpdateHeightForEscape(value);
			});

		var scaleTweenier = TweenTransformExtensions.TweenScale(this.transform)
			.SetStartValue(transform.localScale)
			.SetEndValue(Vector3.one * 0.3f)
			.SetDuration(0.9f);

		var group = new TweenGroup()
				.SetMode(TweenGroupMode.Concurrent)
				.AppendTween(heightTweenier)
				.AppendTween(scaleTweenier);
		group.Play();

		// Children are hidden after 1.5 s, and OnSpawned shows them again.
		ExecuteDelay(1.5f, () =>
		{
			foreach(Transform child in transform)
			{
				child.gameObject.SetActive(false);
			}
		});
	}

	void _StartJump()
	{
		rigidbody2D.velocity	= Vector2.zero;
		rigidbody2D.isKinematic	= false;

		rigidbody2D.AddForce(jumpForce);
		// The jump layer stays until _ForceLayerOnDown puts the pig back on "FriendPig" as it
		// starts to fall.
		gameObject.layer		= LayerMask.NameToLayer("FriendPigOnJump");
	}

	void _StartRunRight()
	{
		// It is added only when onUpdate is empty, so repeated calls never subscribe it twice.
		if(onUpdate == null) { onUpdate += _ForceLayerOnDown; }

		transform.rotation = Quaternion.Euler(0f, 0f, 0f);
	}

	void _EndRunLeft()
	{
		// Does nothing unless the FSM has already moved to "run_right".
		if(fsm.Fsm.ActiveStateName != "run_right") { return; }
		var gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		if(gameController.IsAttackable()) { _MakeAllJoinPigAttackable(true); }
		else { _MakeAllJoinPigAttackable(false); }
	}
	
	void _StartRunLeft()
	{
		// Removing a handler that was never added has no effect in C#, so this needs no guard.
		onUpdate -= _ForceLayerOnDown;

		transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		ExecuteDelay(1.5f, () =>
		{
			gameObject.layer = LayerMask.NameToLayer("FriendPigOnJump");
			_ChangeAnimation("normal", "run_chase", true);
		});
	}

	void _StartThrow()
	{
		var wolf = WolfBase.GetLiveWolf();
		if(wolf == null) { return; }

		// The aim is the offset to the wolf plus 2 up, times 200; a wolf 3 units right gives a
		// force of (600, 400).
		Vector3 target = wolf.transform.position - transform.position;
		rigidbody2D.velocity = Vector2.zero;
		collider2D.isTrigger = true;
		rigidbody2D.AddForce((target + Vector3.up * 2f) * 200f);
		isThrown = true;
		if(pigGauge)
		{
			PigGauge gauge = this.pigGauge.GetComponent<PigGauge>();
			gauge.Decrement(1);
		}
		// A thrown pig goes back to the pool after 5 s whether or not it hits anything.
		ExecuteDelay(5f, () =>
		{
			PathologicalGames.PoolManager.Pools["friend_pig_pool"].Despawn(this.transform);
		});
	}

	void _StartLose()
	{
		gameObject.layer		= LayerMask.NameToLayer("FriendPigOnJump");
		if(onUpdate != null) { onUpdate -= _ForceLayerOnDown; }
	}

	void _StartWin()
	{
		_ChangePigMaxEffect(false);
		_ChangeTargetSprite(false);

		_ChangeAnimation("normal", "victory", true);
	}

	void _StartAttack()
	{
		rigidbody2D.velocity = Vector2.zero;

		GameObject wolfObject = GameObject.FindGameObjectWithTag("wolf");
		// The pig is pushed away from the wolf; with the wolf directly to the left, the force is
		// (1, 2) × 3000 = (3000, 6000).
		rigidbody2D.AddForce(((this.transform.position - wolfObject.transform.position).normalized + Vector3.up * 2f) * 3000f);
	}

	void _StartAfterAttack()
	{
		// Once the 3 s delay is over, BACKWARD_FINISHED is sent only if no pig still counts as
		// joined.
		ExecuteDelay(3f, () =>
		{
			int count = GetJoinPigCount();
			if(count <= 0)
			{
				var controllerFSM = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayMakerFSM>();
				controllerFSM.SendEvent("BACKWARD_FINISHED");
			}
		});
	}

	void _ForceLayerOnDown()
	{
		// While on any other layer, the pig switches to "FriendPig" on the first frame its
		// vertical velocity is negative.
		bool isOnDown = LayerMask.NameToLayer("FriendPig") != this.gameObject.layer;
		if(isOnDown)
		{
			if(rigidbody2D.velocity.y < 0f)
			{
				gameObject.layer = LayerMask.NameToLayer("FriendPig");
			}
		}
	}

	void _ChangeAnimation(string skin, string animation, bool isLoop)
	{
		SkeletonAnimation skeleton = this.targetSprite.GetComponent<SkeletonAnimation>();
		skeleton.initialSkinName = skin;
		skeleton.AnimationName = animation;
		skeleton.loop = isLoop;
		// Reset applies the new skin, animation and loop flag that were set on the fields above.
		skeleton.Reset();
	}
}
