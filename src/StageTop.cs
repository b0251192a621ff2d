/*
 * On each scene load, turns on the clock child except in run, run_2, run_3 and run_endless, where
 * the clock is left as it was.
 */
using UnityEngine;

public class StageTop : MonoBehaviour {
    public void OnLevelWasLoaded(int level)
    {
        switch (Application.loadedLevelName)
        {
            case "run":
                // 必要ないです
                break;
            case "run_2":
                // 必要ないです
                break;
            case "run_3":
                // 必要ないです
                break;
            case "run_endless":
                break;
            default:
                _EnableClock();
                break;

        }
    }

    void _EnableClock()
    {
        transform.FindChild("clock").gameObject.SetActive(true);
    }
}
