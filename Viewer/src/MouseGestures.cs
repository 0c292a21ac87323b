/*
 * Mouse buttons are fed into the FingerGestures base as fingers, with the button number as the
 * finger index. Every button reports the same cursor position, and each frame's phase comes from
 * Unity's button-state queries.
 */
using UnityEngine;

public class MouseGestures : FingerGestures
{
	// the max number of fingers that be supported by this component
	public int maxMouseButtons = 3;

	protected override void Start()
	{
		base.Start();
	}

    public override int MaxFingers { get { return maxMouseButtons; } }

    public override int GetDownIndex(int fingerIndex)
    {
        // No remapping is needed, so the down index equals the button index.
        return fingerIndex;
    }

    protected override FingerPhase GetPhase( Finger finger )
	{
		int buttonIndex = finger.Index;

        if (Input.GetMouseButton( buttonIndex ) )
        {
            if (Input.GetMouseButtonDown(buttonIndex))
                return FingerPhase.Began;

            // was it moved this frame ?
            if ((GetPosition(finger) - finger.Position).sqrMagnitude < 1)
                return FingerPhase.Stationary;
            else
                return FingerPhase.Moved;
        }
        else
        {
            if (Input.GetMouseButtonUp(buttonIndex))
                return FingerPhase.Ended;
        }

        return FingerPhase.None;
    }

	protected override Vector2 GetPosition( Finger finger )
	{
        return new Vector2(Input.mousePosition.x, Input.mousePosition.y);
	}
}
