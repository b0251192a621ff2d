/*
 * The main wolf, built on WolfBase. When it starts running right, it picks an attack pattern from
 * the pig gauge. It then launches sub-wolf attacks through launcher prefabs, one per call, and
 * counts finished attacks. When the count reaches the pattern's attackCount, it sends
 * "FINISHED_ALL_ATTACK" to its FSM. The counters, fsm, hpGauge and attackCoroutine are inherited
 * fields shared by these steps.
 */
using UnityEngine;
using System.Collections.Generic;

public class Wolf : WolfBase {
    
    /// <summary>
    /// Wolf attack pattern.
    /// </summary>
    [SerializeField]
    private List<WolfAttackPattern> pattern;

    private WolfAttackPattern currentPattern;


    [SerializeField]
    GameObject biteDramaWolf;


    public override void Awake()
    {
        base.Awake();
        // The last pattern is the default until a gauge check picks another; an empty list throws
        // here.
        currentPattern = pattern[pattern.Count - 1];
    }

    public override void Start()
    {
        base.Start();
        fsm = GetComponent<PlayMakerFSM>();
        GameObject wolfGauge = GameObject.FindGameObjectWithTag("wolf_gauge");

        if (wolfGauge != null)
        {
            hpGauge = wolfGauge.GetComponent<UIProgressBar>();
            // maxHp divided by itself sets the bar to full, 1.
            hpGauge.value = (float)maxHp / (float)maxHp;
        }
        ChangeHp(maxHp);
    }



    protected override void _StartBiteDrama()
    {

        Instantiate(biteDramaWolf, Vector3.zero, Quaternion.identity);
    }
    protected override void _StartAttackFinishWait()
    {

        // With attackCount 3, the first two finishes return early and the third sends the event.
        currentFinishAttackCount++;

        if (currentFinishAttackCount < currentPattern.attackCount)
        {
            return;
        }
        fsm.SendEvent("FINISHED_ALL_ATTACK");
    }

    protected override void _StartAttackNext()
    {
        // Stops launching once the pattern's attackCount launches have been made.
        if (currentAttackCount >= currentPattern.attackCount)
        {
            return;
        }
        _LaunchSubWolf();
    }

    protected override void _LaunchSubWolf()
    {
        int launchNum = 1;

        {
            // Counted before _IsStopLaunch, so a blocked launch still uses up one of the pattern's
            // attacks.
            currentAttackCount++;

            if (_IsStopLaunch())
            {
                return;
            }
            for (int i = 0; i < launchNum; i++)
            {
                GameObject obj = Instantiate(currentPattern.wolfLauncher) as GameObject;
                WolfAttackLauncher launcher = obj.GetComponent<WolfAttackLauncher>();
                launcher.SetPrefabIndex(-1);
                launcher.BeginSign();
            }
        }
    }

    protected override void _StartRunRight()
    {



        GameObject pigGauge = GameObject.FindGameObjectWithTag("pig_gauge");

        if (pigGauge != null)
        {
            // The gauge fraction becomes a whole percent: 0.734 gives 73.
            int value = (int)(pigGauge.GetComponent<UIProgressBar>().value * 100f);

            // The first pattern in list order whose gaugeRate is below the percent wins: with
            // rates 80, 50, 0 and 73, the 50 entry is chosen. If none matches, the previous
            // pattern stays.
            foreach (WolfAttackPattern wap in pattern)
            {
                if (wap.gaugeRate < value)
                {
                    currentPattern = wap;
                    break;
                }

            }
        }
        
        // The coroutine is kept in attackCoroutine, and the chosen pattern's attackDelay is passed
        // to it.
        StartCoroutine(attackCoroutine = _AttackLauncher(currentPattern.attackDelay));

        ChangeColor(Color.white);
        _ChangeAnimation(spriteNormal, "walk", true);
        _RunMove();
    }

    void _StartIdle()
    {

    }

}
