using UnityEngine;

/// <summary>
/// Dims the screen to black or brings it back, over a few frames, and tells when either is done.
/// The events are raised from a later frame's Update, never from the call itself, so a handler
/// attached just after SwitchToDim or SwitchToBright still hears it. The screen's brightness is
/// one shared state (Brightness): 1 shown fully, 0 black.
/// </summary>
public class PQCameraSwitch : PQBehaviour
{
    public delegate void DimCompleteEventHandler();
    public delegate void BrightCompleteEventHandler();

    public event DimCompleteEventHandler DimCompleteEvent;
    public event BrightCompleteEventHandler BrightCompleteEvent;

    public static float Brightness = 1f;
    // Frames a full dim or bright takes.
    public static int switchFrames = 10;

    // -1 while dimming, 1 while brightening, 0 when idle.
    private int direction = 0;

    public void SwitchToDim()
    {
        direction = -1;
    }

    public void SwitchToBright()
    {
        direction = 1;
    }

    public override void Update()
    {
        if (direction == 0)
        {
            return;
        }
        Brightness = Mathf.Clamp01(Brightness + direction / (float)switchFrames);
        // direction is cleared before the event, so a handler may start the next switch.
        if (direction < 0 && Brightness <= 0f)
        {
            direction = 0;
            if (DimCompleteEvent != null)
            {
                DimCompleteEvent();
            }
        }
        else if (direction > 0 && Brightness >= 1f)
        {
            direction = 0;
            if (BrightCompleteEvent != null)
            {
                BrightCompleteEvent();
            }
        }
    }
}
