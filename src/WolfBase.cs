using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the stage wolf and the endless wolf: HP and gauge, hits from thrown pigs, the attack
/// round launcher and the wolf's sprites.
/// </summary>
[RequireComponent(typeof(PlayMakerFSM))]
public abstract class WolfBase : MonoBehaviourEx
{
	// Sent to the wolf's own FSM and to the GameController's FSM (-> wolf_dead_drama) when HP hits 0.
	private const string EVENT_DEAD = "WOLF_DEAD";

	protected PlayMakerFSM fsm;
	protected UIProgressBar hpGauge;

	[SerializeField]
	protected int maxHp;

	[SerializeField]
	protected Setting setting;

	protected int currentAttackCount;
	protected int currentFinishAttackCount;
	protected IEnumerator attackCoroutine;

	protected GameObject spriteNormal;
	protected GameObject spriteCrying;
	protected GameObject spriteDie;
	protected GameObject spriteSmile;

	// HP taken off by one thrown pig.
	[SerializeField]
	int damage;

	[SerializeField]
	float cryingTime;

	[SerializeField]
	Vector2 runPosition;

	[SerializeField]
	float runMoveTime;

	int hp;
	GameObject currentSprite;
	// Counts hits so only the latest hit's delay ends the crying.
	int cryingCount;

	public virtual void Awake()
	{
		fsm = GetComponent<PlayMakerFSM>();
		spriteNormal = transform.FindChild("sprite_normal").gameObject;
		spriteCrying = transform.FindChild("sprite_crying").gameObject;
		spriteDie = transform.FindChild("sprite_die").gameObject;
		spriteSmile = transform.FindChild("sprite_smile").gameObject;
		currentSprite = spriteNormal;
	}

	public override void Start()
	{
		base.Start();
		GameObject wolfGauge = GameObject.FindGameObjectWithTag("wolf_gauge");
		if (wolfGauge != null)
		{
			hpGauge = wolfGauge.GetComponent<UIProgressBar>();
		}
		ChangeHp(maxHp);
	}

	/// <summary>
	/// The wolf tagged "wolf" while it is live, else null.
	/// </summary>
	public static WolfBase GetLiveWolf()
	{
		GameObject wolfObject = GameObject.FindGameObjectWithTag("wolf");
		if (wolfObject == null)
		{
			return null;
		}
		WolfBase wolf = wolfObject.GetComponent<WolfBase>();
		if (wolf == null || !wolf.IsLive())
		{
			return null;
		}
		return wolf;
	}

	public bool IsLive()
	{
		return hp > 0;
	}

	public void AddHp(int diff)
	{
		ChangeHp(hp + diff);
	}

	/// <summary>
	/// Keeps HP within 0..maxHp and shows it on the gauge; the step from live to 0 reports the death.
	/// </summary>
	public void ChangeHp(int value)
	{
		bool wasLive = IsLive();
		hp = (value < 0) ? 0 : ((value > maxHp) ? maxHp : value);

		if (hpGauge != null)
		{
			hpGauge.value = (float)hp / (float)maxHp;
		}

		if (wasLive && !IsLive())
		{
			fsm.SendEvent(EVENT_DEAD);
			GameObject controller = GameObject.FindGameObjectWithTag("GameController");
			if (controller != null)
			{
				controller.GetComponent<PlayMakerFSM>().SendEvent(EVENT_DEAD);
			}
		}
	}

	public void OnTriggerEnter2D(Collider2D collider)
	{
		FriendPig pig = collider.gameObject.GetComponent<FriendPig>();
		if (pig == null || !pig.IsThrown() || !IsLive())
		{
			return;
		}

		AddHp(-damage);
		// A killing hit leaves the die sprite to the dead state.
		if (!IsLive())
		{
			return;
		}

		int count = ++cryingCount;
		_ChangeAnimation(spriteCrying, "walk", true);
		ExecuteDelay(cryingTime, () =>
		{
			if (count == cryingCount && IsLive() && currentSprite == spriteCrying)
			{
				_ChangeAnimation(spriteNormal, "walk", true);
			}
		});
	}

	public void ChangeColor(Color color)
	{
		currentSprite.renderer.material.color = color;
	}

	/// <summary>
	/// Waits delay seconds, then starts a new attack round on the FSM (attack_next / attack_finish_wait).
	/// </summary>
	protected IEnumerator _AttackLauncher(float delay)
	{
		yield return new WaitForSeconds(delay);
		currentAttackCount = 0;
		currentFinishAttackCount = 0;
		fsm.SendEvent("START_ATTACK");
	}

	/// <summary>
	/// True once the wolf is dead or the game is not in forward play.
	/// </summary>
	protected bool _IsStopLaunch()
	{
		if (!IsLive())
		{
			return true;
		}
		GameObject controller = GameObject.FindGameObjectWithTag("GameController");
		if (controller == null)
		{
			return true;
		}
		return controller.GetComponent<PlayMakerFSM>().ActiveStateName != "play_forward";
	}

	/// <summary>
	/// Shows that sprite alone among the four and plays the animation on it.
	/// </summary>
	protected void _ChangeAnimation(GameObject sprite, string animation, bool loop)
	{
		GameObject[] sprites = { spriteNormal, spriteCrying, spriteDie, spriteSmile };
		foreach (GameObject s in sprites)
		{
			s.SetActive(s == sprite);
		}
		currentSprite = sprite;

		SkeletonAnimation skeleton = sprite.GetComponent<SkeletonAnimation>();
		skeleton.AnimationName = animation;
		skeleton.loop = loop;
		skeleton.Reset();
	}

	/// <summary>
	/// Takes the wolf back to its running position, keeping its depth.
	/// </summary>
	protected void _RunMove()
	{
		Vector3 to = new Vector3(runPosition.x, runPosition.y, transform.position.z);
		iTween.MoveTo(gameObject, iTween.Hash("position", to, "time", runMoveTime));
	}

	protected abstract void _StartBiteDrama();
	protected abstract void _StartAttackFinishWait();
	protected abstract void _StartAttackNext();
	protected abstract void _LaunchSubWolf();
	protected abstract void _StartRunRight();

	// The stage wolf has a single life and never hands over to a next wolf; only EndlessWolf
	// fills these two states.
	protected virtual void _StartDisappearThisWolf() {}
	protected virtual void _StartAppearNextWolf() {}

	protected virtual void _StartBackward()
	{
		_StopAttackLauncher();
	}

	// WIN: the pigs won, so the wolf lies dead; the dead state may already show it.
	protected virtual void _StartWin()
	{
		_StopAttackLauncher();
		if (currentSprite != spriteDie)
		{
			_ChangeAnimation(spriteDie, "die", false);
		}
	}

	// LOSE: the wolf won over the pigs.
	protected virtual void _StartLose()
	{
		_StopAttackLauncher();
		_ChangeAnimation(spriteSmile, "smile", true);
	}

	protected virtual void _StartDead()
	{
		_StopAttackLauncher();
		_ChangeAnimation(spriteDie, "die", false);
	}

	void _StopAttackLauncher()
	{
		if (attackCoroutine != null)
		{
			StopCoroutine(attackCoroutine);
			attackCoroutine = null;
		}
	}
}
