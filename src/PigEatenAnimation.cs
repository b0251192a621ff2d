/*
 * On Start, after the configured delay, moves this object for 0.8 along the pig_eaten spline under
 * special_attack_spline, with quad ease-in-out and no looping. It destroys the object when the
 * tween completes.
 */
using UnityEngine;
using DaikonForge.Tween;

public class PigEatenAnimation : MonoBehaviourEx {
	[SerializeField]
	float delay;

	[ContextMenu("eaten")]
	public override void Start () {
		base.Start();
		_PigEaten();
	}

	void _PigEaten()
	{
		ExecuteDelay(delay, () => {
			var spline = GameObject.FindGameObjectWithTag("special_attack_spline").transform.FindChild("pig_eaten").GetComponent<SplineObject>();
			var tween = transform.TweenPath(spline.Spline, false).SetDuration(0.8f).SetEasing(TweenEasingFunctions.GetFunction(EasingType.QuadEaseInOut)).SetLoopType(TweenLoopType.None).OnCompleted(_ => {
				_Suicide();
			});

			tween.Play();
		});
	}

	void _Suicide () {
		Destroy(gameObject);
	}
}
