// Stand-ins for the analytics service (FlurryManager) and the ad service (AdManager): they write to the log only.
using System.Collections;
using System.Linq;
using UnityEngine;

public static class FlurryManager
{
	public static void logEvent(string eventName, Hashtable parameters)
	{
		Debug.Log("Flurry " + eventName + " " + string.Join(",", parameters.Keys.Cast<object>().Select(k => k + "=" + parameters[k])));
	}
}

public class AdManager : MonoBehaviour
{
	public void ShowInterstitial()
	{
		Debug.Log("AdManager interstitial asked for");
	}
}
