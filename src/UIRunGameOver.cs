using UnityEngine;
using DaikonForge.Tween;

public class UIRunGameOver : MonoBehaviour{

    [SerializeField]
    private Vector3 offset;

    void Awake()
    {
        GameObject wind = transform.FindChild("wind").gameObject;
        iTweenPath path = wind.GetComponent<iTweenPath>();
        // The spline is calculated before any nodes are added.
        SplineObject spline = gameObject.AddComponent<SplineObject>();
        spline.CalculateSpline();
        foreach (Vector3 node in path.nodes)
        {
            // Nodes are moved from path-local positions into world space, plus the configured
            // offset.
            spline.AddNode(node + offset + transform.position);
        }
    }
	
}
