// Stand-in for the skeletal animation package (SkeletonAnimation): keeps what is to be played; nothing is drawn.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
	public string initialSkinName = "";
	public string AnimationName = "";
	public bool loop;

	// The animation now showing, taken from the settings on Reset.
	public string Playing { get; private set; }

	public void Reset() { Playing = AnimationName; }
}
