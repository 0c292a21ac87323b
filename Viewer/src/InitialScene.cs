using UnityEngine;

/// <summary>
/// The component on Initial_All holding the scene objects that the scripts switch on and off and
/// the crystal menu's caption textures (set in the scene). Its Update also drives the viewer's plain
/// per-frame objects (PQBehaviour), which have no component of their own.
/// </summary>
public class InitialScene : MonoBehaviour
{
    public GameObject Trial_Version;
    public GameObject Main_Camera;
    public GameObject Button_Clear;
    public GameObject Button_SnapShot;
    public GameObject Button_USB;
    public GameObject Draw_Line_Set;
    public GameObject Paint_Menu;
    public GameObject Model_Group;
    public GameObject File_Show_Camera;
    public GameObject Background_Show_Camera;
    // Captions of the four crystal menu buttons, index 0 for Circle_Button_1: models in modelState,
    // page layouts otherwise.
    public Texture2D[] ModelTexture = new Texture2D[4];
    public Texture2D[] PPTTexture = new Texture2D[4];

    void Update()
    {
        PQBehaviour.UpdateAll();
    }
}
