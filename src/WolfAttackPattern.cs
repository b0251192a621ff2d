/*
 * Inspector-editable settings for one wolf attack pattern, held in Wolf's pattern list.
 */
using UnityEngine;


[System.Serializable]
public class WolfAttackPattern  {

    /// <summary>
    /// Compared with the pig gauge as a whole percent; Wolf picks this pattern when gaugeRate is
    /// below it.
    /// </summary>
    public int gaugeRate;

    public GameObject wolfLauncher;

    public int attackDelay;

    /// <summary>
    /// How many launches are made and how many finishes are awaited before all attacks count as
    /// done.
    /// </summary>
    public int attackCount;

}
