using UnityEngine;
using PathologicalGames;
using System;

/// <summary>
/// ON CREATED DELEGATE EXAMPLE
/// 
/// This script demonstrates a delegate being called on a created pool. 
/// The Awake method registers the delegate for the "Audio" pool.
/// 
/// The delegate called logs the pool created.
/// 
/// </summary>
public class OnCreatedDelegateExample : MonoBehaviour
{
    void Awake()
    {
        // RunMe is called when a pool named "Audio" is created, so the name must match the
        // SpawnPool exactly.
        PoolManager.Pools.AddOnCreatedDelegate(
            "Audio", 
            new SpawnPoolsDict.OnCreatedDelegate(RunMe)
        );
    }

    /// <summary>
    /// Receives the newly created pool.
    /// </summary>
    public void RunMe(SpawnPool pool)
    {
        Debug.Log("Delegate ran for pool " + pool.poolName);
    }
}
