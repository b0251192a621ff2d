using UnityEngine;

/// <summary>
/// Screen size used for scaling. Shadows the engine's Resolution struct for the game's scripts.
/// </summary>
public static class Resolution
{
	public static int ScreenWidth { get; private set; }
	public static int ScreenHeight { get; private set; }

	public static void SetScreenWidthAndHeightFromEditorGameViewViaReflection()
	{
		// In the editor this would read the game view's size by reflection; there is no editor
		// here, so the screen's own size is used.
		ScreenWidth = Screen.width;
		ScreenHeight = Screen.height;
	}
}
