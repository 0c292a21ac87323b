using UnityEngine;

/// <summary>
/// On Model_Display_Camera: fades the model view in or out while IsFade. Alpha is how much of the
/// view is covered by black (1 hidden, 0 clear). Type true fades the view in (Alpha down to 0),
/// false fades it out (Alpha up to 1); IsFade clears itself at the end.
/// </summary>
public class CameraFadeOut : MonoBehaviour
{
    // Seconds a full fade takes, as long as the 0.8 s wait the callers give it.
    public float fadeTime = 0.8f;

    private float alpha = 0f;
    private bool isFade = false;
    private bool type = true;

    public float Alpha
    {
        get { return alpha; }
        set { alpha = value; }
    }

    public bool IsFade
    {
        get { return isFade; }
        set { isFade = value; }
    }

    public bool Type
    {
        get { return type; }
        set { type = value; }
    }

    void Update()
    {
        if (isFade)
        {
            float step = Time.deltaTime / fadeTime;
            if (type)
            {
                alpha = Mathf.Max(0f, alpha - step);
                isFade = alpha > 0f;
            }
            else
            {
                alpha = Mathf.Min(1f, alpha + step);
                isFade = alpha < 1f;
            }
        }
    }
}
