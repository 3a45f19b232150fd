/*
 * Drives a light from a normalized time value. setMainLight picks the color from one gradient, and
 * setLightIntensity maps the alpha of the strong gradient into the min–max intensity range.
 * setMainLightShadow maps the same alpha into 0 to maxShadowStrength. The component also runs in
 * edit mode, and each setter does nothing when no light is assigned.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LightColorControl : MonoBehaviour
{
    public Light mainLight;

    public Gradient mainLightChange;

    public Gradient strong;

    public float min_intensity;

    public float max_intenxity;

    private float intenxityDis;

    [SerializeField, Range(0, 1)]
    private float time;

    public float maxShadowStrength =0.5f;

    public void setMainLight(float progress)
    {
        if (!mainLight)
        {
            return;
        }
        time = progress;
        mainLight.color = mainLightChange.Evaluate(progress);

        setLightIntensity(progress);
    }

    public void setMainLightShadow(float value)
    {
        if(!mainLight)
        {
            return;
        }
        Color color = strong.Evaluate(value);
        mainLight.shadowStrength =(color.a *(maxShadowStrength - 0)) + 0;
    }

    public void setLightIntensity(float progress)
    {
        if (!mainLight)
        {
            return;
        }
        Color color = strong.Evaluate(progress);
        // Example: alpha 0.5 with min 0.2 and max 1.2 gives 0.5 × 1.0 + 0.2 = 0.7.
        mainLight.intensity = (color.a * (max_intenxity - min_intensity)) + min_intensity;
    }

    void Update()
    {
    }
}
