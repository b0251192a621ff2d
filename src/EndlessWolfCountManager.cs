/*
 * On each scene load, shows the wolf counter panel one second after "run_endless" loads, with its
 * label reset to "0" and its animator's "IsUp" set false. Every other scene sets "IsUp" true and
 * stops this component's coroutines.
 */
using UnityEngine;

public class EndlessWolfCountManager : MonoBehaviourEx {

    [SerializeField] private GameObject wolfCount;
	public void OnLevelWasLoaded()
    {
		switch (Application.loadedLevelName) {
		case "run_endless":
			    ExecuteDelay(1.0f, () =>
                {
                _ActivatePanel();
				});
			    break;
		case "endless_result":
				_InActivatePanel ();
				break;
		case "select":
				_InActivatePanel ();
				break;
		default:
				_InActivatePanel ();
				break;
		}
    }

    private void _ActivatePanel()
    {
        wolfCount.SetActive(true);
        wolfCount.GetComponent<Animator>().SetBool("IsUp", false);
        UILabel label = wolfCount.GetComponentInChildren<UILabel>();
        label.text = "0";
    }

    private void _InActivatePanel()
    {
        wolfCount.GetComponent<Animator>().SetBool("IsUp", true);
        // ExecuteDelay runs as a coroutine on this component, so this also cancels a delayed show
        // still pending from a "run_endless" load less than a second earlier.
        StopAllCoroutines();
    }
}
