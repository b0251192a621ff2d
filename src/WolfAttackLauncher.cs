using UnityEngine;
using System.Collections.Generic;

public class WolfAttackLauncher : MonoBehaviour
{
	[SerializeField]
	List<WolfAttackDetail> details;

	[SerializeField]
	GameObject warningSignPrefab;

	WolfAttackDetail detail;

	/// <summary>
	/// Picks the detail at index; -1 picks one at random.
	/// </summary>
	public void SetPrefabIndex(int index)
	{
		if (index < 0)
		{
			index = UnityEngine.Random.Range(0, details.Count);
		}
		detail = details[index];
	}

	/// <summary>
	/// Creates the warning sign, which pops the attack wolf later, and removes this launcher.
	/// </summary>
	public void BeginSign()
	{
		GameObject sign = (GameObject)Instantiate(warningSignPrefab);
		sign.GetComponent<WarningSign>().SetWolfAttackDetail(detail);
		Destroy(gameObject);
	}
}
