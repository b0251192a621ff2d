/*
 * Builds a DaikonForge SplineObject on this object in Awake from the iTweenPath nodes on the child
 * named "wind". Each node is shifted by offset and by this object's position, so the path follows
 * wherever the object was placed.
 */
using UnityEngine;
using DaikonForge.Tween;

public class UIRunGameOver : MonoBehaviour{

    [SerializeField]
    private Vector3 offset;

    void Awake()
    {
        // Needs a child named exactly "wind" carrying an iTweenPath.
        GameObject wind = transform.FindChild("wind").gameObject;
        iTweenPath path = wind.GetComponent<iTweenPath>();
        SplineObject spline = gameObject.AddComponent<SplineObject>();
        foreach (Vector3 node in path.nodes)
        {
            spline.AddNode(node + offset + transform.position);
        }
        spline.CalculateSpline();
    }
	
}
