/*
 * Runs an endless series of wolves that cycles through three grades, as overrides of WolfBase
 * state hooks that PlayMaker FSM events drive. Running right picks an attack pattern for the
 * current grade and friend-pig gauge, then starts the attack coroutine. Each launch and each
 * finished attack is counted against the pattern's attackCount until FINISHED_ALL_ATTACK is sent.
 * On defeat the wolf slides away, updates the beat label and backgrounds, then returns as the next
 * grade with new sprites and higher HP.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PathologicalGames;
using DaikonForge.Tween;

/// <summary>
/// アワオオカミ
/// </summary>
public class EndlessWolf:WolfBase
{

    [SerializeField]
    List<EndlessWolfAttackPattern> pattern;

    private EndlessWolfAttackPattern currentPattern;

    [SerializeField]
    List<GameObject> biteDramaWolfList;

    /// <summary>
    /// Number of wolves beaten so far; Awake resets it to 0, and _StartAppearNextWolf raises it by
    /// one per defeat.
    /// </summary>
    [SerializeField]
    int beatNum;
	
    /// <summary>
    /// Always 1 to 3, derived as (beatNum % 3) + 1, so beatNum 0, 1, 2, 3 gives grades 1, 2, 3, 1.
    /// </summary>
    private int currentGrade;

	// Use this for initialization
	public override void Awake () {
        base.Awake();
        beatNum = 0;
        currentGrade = 1;
	}
	
    public int GetBeatNum()
    {
        return beatNum;
    }

    protected override void _StartBiteDrama()
    {
        // Index is currentGrade % 3, so grade 1 uses entry 1, grade 2 entry 2 and grade 3 entry 0;
        // the list needs at least three entries.
        Instantiate(biteDramaWolfList[currentGrade%3],Vector3.zero,Quaternion.identity);
    }

    protected override void _StartAttackFinishWait()
    {
        currentFinishAttackCount++;
        if (currentFinishAttackCount < currentPattern.attackCount) return;
        fsm.SendEvent("FINISHED_ALL_ATTACK");
    }

    protected override void _StartAttackNext()
    {
        if (this.currentAttackCount >= currentPattern.attackCount) return;
        _LaunchSubWolf();
    }

    protected override void _StartRunRight()
    {
       
        // The pattern must be chosen before its attackDelay is read on the next line.
        _UpdatePattern();
        StartCoroutine(this.attackCoroutine = _AttackLauncher(currentPattern.attackDelay));

		ChangeColor(Color.white);
		_ChangeAnimation(spriteNormal, "walk", true);

        
        _RunMove();
    }

    protected override void _StartDisappearThisWolf()
    {
		transform.TweenPosition()
			.SetStartValue(transform.position)
			.SetDelay(1.0f)
			.SetEndValue(Vector3.left * 50f)
			.SetEndRelative(true)
			.SetDuration(1.0f)
			.OnCompleted(delegate (TweenBase v)
			{
				this.GetComponent<PlayMakerFSM>().SendEvent("ON_COMPLETE");
			})
			.Play();
		
        // Both calls run before beatNum++ in _StartAppearNextWolf, so they add one to beatNum
        // themselves to show the upcoming state.
        _ShowCurrentBeatNum();
        _ChangeStageBackground();
    }

    protected override void _StartAppearNextWolf()
    {
        GameObject[] sprites = { spriteNormal, spriteDie, spriteCrying, spriteSmile };
		foreach (GameObject s in sprites)
		{
			s.SetActive(false);
		}
        // Grade 1 uses unsuffixed children such as "sprite_normal"; grades 2 and 3 append the
        // digit, as in "sprite_normal2".
        string variantTag = string.Empty;

        beatNum++;
        currentGrade = ((beatNum % 3) + 1);
        if (currentGrade != 1)
        {
            variantTag = currentGrade.ToString();
        }
        spriteNormal = this.transform.Find("sprite_normal" + variantTag).gameObject;
        spriteCrying = this.transform.Find("sprite_crying" + variantTag).gameObject;
        spriteDie = this.transform.Find("sprite_die" + variantTag).gameObject;
        spriteSmile = this.transform.Find("sprite_smile" + variantTag).gameObject;

        GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayMakerFSM>().SendEvent("ON_COMPLETE");
        this.GetComponent<PlayMakerFSM>().SendEvent("ON_COMPLETE");
        // Level rises every three beats. Example: beatNum 4 gives grade 2 and level 2, so maxHp =
        // 2*1100 + 1000 = 3200.
        int level = (this.beatNum / 3) + 1;


        switch (this.currentGrade)
        {
            case 1:
                this.maxHp = (level * 550) + 1000;
                break;
            case 2:
                this.maxHp = (level * 1100) + 1000;
                break;

            case 3:
                this.maxHp = (level * 1650) + 1000;
                break;

            default:
                break;
        }
        ChangeHp(maxHp);
    }

    protected override void _LaunchSubWolf()
    {
		int launchCount = 1;

		// Counted before the stop check, so a suppressed launch still uses up one of the pattern's
		// attacks.
		currentAttackCount++;

		if (_IsStopLaunch()) return;

        for (var i = 0; i < launchCount; i++)
        {
            GameObject launcher = (GameObject)Instantiate(currentPattern.wolfLauncher);
            WolfAttackLauncher wolfLauncher = launcher.GetComponent<WolfAttackLauncher>();
			wolfLauncher.SetPrefabIndex(-1);
			wolfLauncher.BeginSign();
        }
    }

    private void _UpdatePattern()
    {
        // Percentage of the friend-pig maximum that has joined, truncated to an int; 3 of 10 gives
        // 30.
        int gaugeRate = (int)((float)(FriendPig.GetJoinPigCount() * 100) / (float)setting.maxCountFriendPig);
        int minRate = 0;
        
        // Only patterns of the current grade whose gaugeRate is at most that percentage qualify,
        // and the highest gaugeRate wins (the last of equal ones). If none match, currentPattern
        // keeps its previous value.
        foreach (EndlessWolfAttackPattern pattern in this.pattern) {
            Debug.Log("current grade"+currentGrade);
            if (pattern.grade != currentGrade) continue;
            
            if (gaugeRate >= pattern.gaugeRate && minRate <=pattern.gaugeRate)
            {
                currentPattern = pattern;
                minRate = pattern.gaugeRate;
                Debug.Log("pattern attack count"+currentPattern.attackCount);
            }
        }
    }

    private void _ChangeStageBackground()
    {
        EndlessBackground front = GameObject.FindGameObjectWithTag("ground_front").GetComponent<EndlessBackground>();
        GameObject[] backgrounds = GameObject.FindGameObjectsWithTag("ground");
        // Same formula as currentGrade after beatNum is incremented, so the backgrounds already
        // show the coming wolf's grade.
        int nextGrade = ((beatNum + 1) % 3) + 1;
        front.ChangeTo(nextGrade);
        foreach (GameObject bg in backgrounds)
        {
            EndlessBackground back = bg.GetComponent<EndlessBackground>();
            back.ChangeTo(nextGrade);
        }
    }

    private void _ShowCurrentBeatNum()
    {
        int currentNum = this.beatNum + 1;
        UILabel label = GameObject.FindGameObjectWithTag("wooden_panel").GetComponentInChildren<UILabel>();
        label.text = currentNum.ToString();
    }

}

[Serializable]
public class EndlessWolfAttackPattern
{
    public int grade;
    public int gaugeRate;
    public GameObject wolfLauncher;
    public int attackDelay;
    public int attackCount;

}
