// Stand-in for the UI package (UIRect, UIProgressBar, UILabel, UISprite, UIButton): values only, nothing is drawn.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	public class AnchorPoint { }

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();
}

public class UIProgressBar : UIRect
{
	[SerializeField] float progress;

	// Kept within 0..1.
	public float value { get { return progress; } set { progress = Mathf.Clamp01(value); } }
}

public class UILabel : UIRect
{
	public string text = "";
}

public class UISprite : UIRect
{
	public string spriteName = "";
	public Color color = Color.white;
}

public class UIButton : UIRect
{
	public string normalSprite = "";
}
