using UnityEngine;

/// <summary>
/// このコンポーネントはどのシーンでも消えません
/// </summary>
public class DoNotDestroy : MonoBehaviour {

    // Use this for initialization
    public void Awake()
    {
        // The object survives scene loads. Reloading the scene that contains it adds another copy.
        DontDestroyOnLoad(this.gameObject);
    }

} 
