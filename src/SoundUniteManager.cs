/*
 * On each scene load, deactivates sound_m in the four run scenes and activates it in "select" and
 * "epilogue". Any other scene leaves it as it was.
 */
using UnityEngine;

public class SoundUniteManager : MonoBehaviour {
    [SerializeField] private GameObject sound_m;
    public void OnLevelWasLoaded(int sceneNext)
    {
		switch (Application.loadedLevelName) {
		case "run":
				sound_m.SetActive(false);
				break;
		case "run_2":
				sound_m.SetActive(false);
				break;
		case "run_3":
				sound_m.SetActive(false);
				break;
		case "run_endless":
				sound_m.SetActive(false);
				break;
		case "select":
				sound_m.SetActive(true);
				break;
		case "epilogue":
				sound_m.SetActive(true);
				break;
		default:
				break;
		}
    }
}
