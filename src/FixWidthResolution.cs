/*
 * Sets the orthographic size of the attached camera from a base size, corrected by how far the
 * screen's height-to-width ratio is from 0.5625. Start applies the serialized size. FloatField
 * reapplies the correction with a new value.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FixWidthResolution : MonoBehaviourEx
{
    private const float TARGET_RATIO = 0.5625f;

    [SerializeField, PropertyFieldObserver(typeof(float))]
    private float size;

    public override void Start()
    {
        // base.Start registers this component with MonoBehaviourEx's pause list.
        base.Start();
        ChangeSize(size);
    }

    public void ChangeSize(float size)
    {
        Resolution.SetScreenWidthAndHeightFromEditorGameViewViaReflection();
        float deviceCurrentRatio = (float)Resolution.ScreenHeight / Resolution.ScreenWidth;
        // Half of the relative deviation from the target is added to 1. For a ratio of 0.75: 0.75
        // / 0.5625 = 1.333, minus 1 gives 0.333, halved gives 0.167, plus 1 gives 1.167. A size of
        // 5 then becomes about 5.83.
        float adjustValue = ((deviceCurrentRatio / TARGET_RATIO) - 1) / 2f + 1;
        GetComponent<Camera>().orthographicSize = size * adjustValue;
    }

    public override void FloatField(string name, float from, float to)
    {
        Resolution.SetScreenWidthAndHeightFromEditorGameViewViaReflection();
        float deviceCurrentRatio = (float)Resolution.ScreenHeight / Resolution.ScreenWidth;
        float adjustValue = ((deviceCurrentRatio / TARGET_RATIO) - 1) / 2f + 1;
        // The formula is the same as in ChangeSize, applied to the new value `to` instead of the
        // field.
        GetComponent<Camera>().orthographicSize = to * adjustValue;      
    }
}
