/*
 * Scrolls the material's texture offset each frame by scrollSpeed times the frame time. The speed
 * can be read and replaced at runtime.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class UVSlider : MonoBehaviourEx {

    [SerializeField]
    private Vector2 scrollSpeed;

    public void Update()
    {
        // Reading renderer.material gives this renderer its own material instance, so other
        // objects sharing the material do not scroll.
        renderer.material.mainTextureOffset += (Time.deltaTime * scrollSpeed);
    }

    public void SetScrollSpeed(Vector2 speed)
    {
        scrollSpeed = speed;
    }

    public Vector2 GetScrollSpeed()
    {
        return scrollSpeed;
    }
}
