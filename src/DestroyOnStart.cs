using UnityEngine;
using System;

/// <summary>
/// レートに準じてどこかで消える
/// </summary>
public class DestroyOnStart : MonoBehaviourEx {

    [SerializeField]
    float rate;

    // Use this for initialization
    public override void Start()
    {
        // A rate of 0.3 destroys the object about 30% of the time. A rate above 1 always destroys
        // it.
        float random = UnityEngine.Random.Range(0.0f, 1.0f);
        if (random < rate) Destroy(gameObject);

    }
	

}
