using UnityEngine;

/// <summary>
/// Beside TouchTransmit on Plane_Assy: drags the presentation menu's bar list (Select_PPT_Bar) up
/// and down, between the first bar resting on top and the last bar brought up to that place, and
/// lets it ease to a stop after release, while CommonVariables.isMenuTouchUpdate.
/// </summary>
public class MenuTouch : MonoBehaviour
{
    // Share of the speed lost each frame after release.
    public float Acceleration = 0.05f;

    private GameObject menuBar;
    private float restY;
    private bool hasRestY = false;
    private bool isMoving = false;
    private float moveSpeed = 0f;
    private bool beginSlowAction = false;

    public bool BeginSlowAction
    {
        set { beginSlowAction = value; }
    }

    void Update()
    {
        if (CommonVariables.isMenuTouchUpdate && beginSlowAction && !isMoving)
        {
            moveSpeed -= moveSpeed * Acceleration;
            if (Mathf.Abs(moveSpeed) < 0.0005f || !MoveTheMenu(moveSpeed))
            {
                beginSlowAction = false;
                moveSpeed = 0f;
            }
        }
    }

    /// <summary>
    /// A drag begins: any easing stops. The list's height when first dragged is its resting height.
    /// </summary>
    public void InitMenuMove()
    {
        menuBar = GameObject.Find("Select_PPT_Bar");
        if (!hasRestY && menuBar != null)
        {
            restY = menuBar.transform.position.y;
            hasRestY = true;
        }
        isMoving = true;
        beginSlowAction = false;
        moveSpeed = 0f;
    }

    /// <summary>
    /// A 60 px drag moves the list 0.1 units; up moves it up.
    /// </summary>
    public void DragTheMenu(Vector2 delta)
    {
        if (CommonVariables.isMenuTouchUpdate && isMoving)
        {
            moveSpeed = delta.y / 600f;
            MoveTheMenu(moveSpeed);
        }
    }

    public void ExitMenuMove()
    {
        isMoving = false;
    }

    /// <summary>
    /// Moves the list by the amount, held between its ends; false when it could not move.
    /// </summary>
    private bool MoveTheMenu(float amount)
    {
        GameObject firstBar = GameObject.Find("Select_PPT_bar1");
        GameObject lastBar = GameObject.Find("Select_PPT_bar" + CommonVariables.currentMenuItems);
        if (menuBar == null || firstBar == null || lastBar == null)
        {
            return false;
        }
        float span = firstBar.transform.position.y - lastBar.transform.position.y;
        Vector3 position = menuBar.transform.position;
        float y = Mathf.Clamp(position.y + amount, restY, restY + span);
        if (y == position.y)
        {
            return false;
        }
        position.y = y;
        menuBar.transform.position = position;
        return true;
    }
}
