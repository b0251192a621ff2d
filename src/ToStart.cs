/*
 * Loads nextScene as soon as Start runs.
 */
using UnityEngine;

public class ToStart : MonoBehaviour {

    [SerializeField] private string nextScene;  
    public void Start()
    {
        Application.LoadLevel(nextScene);
    }

}
