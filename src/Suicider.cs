/*
 * Destroys its own GameObject `delay` seconds after Start.
 */
using UnityEngine;

public class Suicider : MonoBehaviourEx {

    [SerializeField] private float delay;

    public override void Start()
    {
        // base.Start is not called, so Pause and Resume do not reach this component. The timer
        // counts scaled time.
        ExecuteDelay(delay, () =>
        {
            Destroy(gameObject);
        });
    }
}
