/*
 * Spawns each prefab in textPrefab whose name equals the given name as a child placed at this
 * object's position. It spawns nothing when no name matches.
 */
using UnityEngine;

public class TextDrama : MonoBehaviourEx {

    [SerializeField]
    private GameObject[] textPrefab;

    public void SetTextName(string name)
    {
        foreach (GameObject textObject in textPrefab)
        {
            if (name == textObject.name)
            {
                GameObject obj = Instantiate(textObject, transform.position, Quaternion.identity) as GameObject;
                // Parenting after Instantiate keeps the world position it was spawned at.
                obj.transform.parent = transform;
            }
        }
    }
	
}
