// Stands in for the viewer's Unity scene and its prefabs and resources: Build makes the objects the scripts find by
// name or get through public fields, each an empty placeholder with only the children, names, tags, layers,
// colliders, components and clip lengths the scripts read. No art: what would be drawn is a renderer's state.
// The host program and the tests both start the viewer on this scene.
using UnityEngine;

public static class ViewerScene
{
    // Each hit-testing camera sees one layer: the ring's planes (Main Camera), a flown-out page (Main
    // Camera_for_Flyout plane, layer 8 as the scripts set it), the bottom GUI with the presentation menu, the
    // menu's depth mask, the crystal menu, the paint menu, the USB file lists (layer 18 as FileList sets it), models.
    public const int RingLayer = 0, GuiLayer = 5, FlyoutLayer = 8, MaskLayer = 9, CrystalLayer = 10, PaintLayer = 11,
        ModelLayer = 12, FileLayer = 18;

    public static void Build()
    {
        GameObject planePrefab = PlanePrefab("plane_prefab"), nearPrefab = PlanePrefab("plane_near_prefab");

        // The gesture source: the mouse's buttons as fingers.
        new GameObject("FingerGestures").AddComponent<MouseGestures>();

        // The ring is seen from outside, looking down -z: the front page (0, 0.35, 5.05) shows at (w/2, h/2.5), where
        // RemoteControlActions looks for it. The fly-out camera looks at the jump-out place from close by.
        GameObject mainCamera = MakeCamera("Main Camera", new Vector3(0, 1.16f, 12.05f), 180, RingLayer);
        mainCamera.tag = "MainCamera";
        MakeCamera("Main Camera_for_Flyout plane", new Vector3(0, 0.35f, 6.25f), 180, FlyoutLayer);
        MakeCamera("bottom ui Camera", new Vector3(0, 0, -12), 0, GuiLayer);
        MakeCamera("UI_Depth_Mask_Camera", new Vector3(0, 0, -12), 0, MaskLayer);
        // Orthographic: CrystalMenuOut puts the menu where the screen point lies at depth 0.
        MakeCamera("SmartCrystal", new Vector3(0, 0, -20), 0, CrystalLayer).camera.orthographic = true;
        MakeCamera("Paint_Menu_Camera", new Vector3(0, 0, -12), 0, PaintLayer);
        GameObject fileCamera = MakeCamera("showing_file_camera", new Vector3(0, -0.25f, -0.8f), 0, FileLayer);
        GameObject backgroundCamera = MakeCamera("Background_Show_Camera", new Vector3(0, -0.25f, -0.8f), 0, FileLayer);

        GameObject assy = new GameObject("Plane_Assy");
        assy.AddComponent<CreateObjects>().planeNearPrefab = nearPrefab;
        assy.AddComponent<RotatingRibbonTouch>().planePrefab = planePrefab;
        assy.AddComponent<GUITouch>().MenuItemPrefab = MenuItemPrefab();
        assy.AddComponent<ShowingPlaneTouch>().planePrefab = planePrefab;
        assy.AddComponent<ChangeShape>();
        ControlComment comment = assy.AddComponent<ControlComment>();
        assy.AddComponent<RemoteControlActions>().planePrefab = planePrefab;
        assy.AddComponent<ZoomingStateTouch>();
        assy.AddComponent<TouchTransmit>();
        assy.AddComponent<MenuTouch>();
        assy.AddComponent<TakeScreenShots>();

        GameObject initialAll = new GameObject("Initial_All");
        InitialScene initial = initialAll.AddComponent<InitialScene>();
        initialAll.AddComponent<SmartCrystalControl>();
        initialAll.AddComponent<DealWithBigPoint>();
        initialAll.AddComponent<ChangeModel>();
        initialAll.AddComponent<TestTheCode>();
        for (int i = 0; i < 4; i++)
        {
            initial.PPTTexture[i] = new Texture2D(1, 1) { name = "PPT_Caption_" + (i + 1) };
            initial.ModelTexture[i] = new Texture2D(1, 1) { name = "Model_Caption_" + (i + 1) };
        }

        // The bottom GUI: buttons, the page arrows (hidden until a page is shown) and the bar behind them.
        GameObject gui = Child(null, "Bottom_GUI", 0, 0, -8.5f);
        Hit(gui, "Select_Button", -3.0f, -1.8f, 0, 0.4f, 0.3f, "GUI", GuiLayer);
        GameObject clear = Child(gui, "Button_Clear", -2.2f, -1.8f, 0);
        Hit(clear, "Clear_Button", 0, 0, 0, 0.4f, 0.3f, "GUI", GuiLayer);
        GameObject usb = Child(gui, "Button_USB", -1.4f, -1.8f, 0);
        Hit(usb, "usb_button_image", 0, 0, 0, 0.4f, 0.3f, "GUI", GuiLayer);
        // Its resting grey, which GUITouch gives back after a tap's white flash.
        Hit(gui, "Activate_button_mesh", 1.4f, -1.8f, 0, 0.4f, 0.3f, "GUI", GuiLayer).renderer.material.SetColor("_Color", new Color(0.427f, 0.427f, 0.427f, 1f));
        Hit(gui, "MinimizePlane", 2.2f, -1.8f, 0, 0.4f, 0.3f, "GUI", GuiLayer);
        Hit(gui, "QuitPlane", 3.0f, -1.8f, 0, 0.4f, 0.3f, "GUI", GuiLayer);
        Hit(gui, "Bottom_Bar", 0, -1.8f, 0.1f, 7.2f, 0.5f, "GUI_Background", GuiLayer);
        Hit(gui, "Arrow_1", 3.2f, 0, 0, 0.4f, 0.6f, "GUI", GuiLayer).renderer.enabled = false;
        Hit(gui, "Arrow_2", -3.2f, 0, 0, 0.4f, 0.6f, "GUI", GuiLayer).renderer.enabled = false;
        foreach (string name in new[] { "Layer003", "Plane004", "VersionNumberPlane", "ConnectPlane", "Connect_Server", "vignette_mask" })
            Shown(gui, name, 0, 0, 0.2f);
        Shown(gui, "Refresh_mask_Temp", 0, 0, 0.2f).renderer.enabled = false;
        Shown(gui, "black_loading_plane", 0, 0, 0.2f).renderer.enabled = false;
        GameObject trial = Shown(gui, "Trial_Version", 0, 0, 0.2f);

        // The presentation menu: MenuAppear hangs its bars under Select_PPT_Bar (resting at y 0.1344) and moves the
        // depth mask off them; drags on the plane behind the bars move them.
        GameObject menu = Child(null, "Select_PPT_MenuGroup", -1.85f, 0, -8.4f);
        Clip(menu, "select_PPT_Menu_Set", 0.5f);
        Child(menu, "Select_PPT_Bar", 0, 0.1344f, 0);
        Hit(menu, "Select_PPT_Plane_reference", 0, 0.55f, 0.05f, 1.1f, 1.3f, "GUI_Background", GuiLayer);
        Hit(null, "depth_mask_plane3", -1.847f, 1.019f, -8.456f, 1.2f, 1.0f, "Masks", MaskLayer);

        // The crystal menu, out of sight until CrystalMenuOut puts it under a long press.
        GameObject circle = Child(null, "GUI_Circle_Menu", 1000, 0, -20);
        Clip(Shown(circle, "Circle_Mesh", 0, 0, 1.1f), "Circle_Menu_Start", 0.5f);
        Vector2[] places = { new Vector2(0, 0.6f), new Vector2(0.6f, 0), new Vector2(0, -0.6f), new Vector2(-0.6f, 0) };
        for (int i = 1; i <= 4; i++)
        {
            Hit(circle, "Circle_Button_" + i + "_mesh", places[i - 1].x, places[i - 1].y, 1, 0.4f, 0.4f, "Smart_Crystal", CrystalLayer);
            Shown(circle, "TextPlane_" + i, places[i - 1].x, places[i - 1].y, 0.9f);
        }
        Child(circle, "Glow", 0, 0, 1).AddComponent<ParticleSystem>();
        Clip(new GameObject("PPT_light"), "Opening_Light", 1f);

        // The paint menu on the right, scaled 0.06: in its units Select_SizeAndColor rests at y -13.34. The bottom
        // GUI's background behind it keeps taps on it from sending a shown page back.
        GameObject paintGroup = Child(null, "Paint_Menu_Group", 2.5f, 0.6f, -8.6f);
        Hit(paintGroup, "Paint_Menu_Background", -0.825f, -0.775f, 0.1f, 2.25f, 2.15f, "GUI_Background", GuiLayer);
        GameObject paint = Child(paintGroup, "Paint_Menu", 0, -0.546038f, 0);
        paint.transform.localScale = new Vector3(0.06f, 0.06f, 0.06f);
        Clip(paint, "Paint_Menu_Set", 0.5f);
        Hit(paint, "StartPaint", 0, 10, 0, 4, 4, "GUI", PaintLayer);
        comment.Button_Circle_Copy = Hit(paint, "Button_Circle_Copy", 0, 5, 0, 4, 4, "GUI", PaintLayer);
        Shown(comment.Button_Circle_Copy, "Button_Circle", 0, 0, -0.1f);
        Shown(comment.Button_Circle_Copy, "ButtonBG_1", 0, 0, 0.1f);
        comment.Button_Undo = Hit(paint, "Button_Undo", 0, 0, 0, 4, 4, "GUI", PaintLayer);
        Shown(comment.Button_Undo, "ButtonBG_2", 0, 0, 0.1f);
        comment.Button_CleanAll = Hit(paint, "Button_CleanAll", 0, -5, 0, 4, 4, "GUI", PaintLayer);
        Shown(comment.Button_CleanAll, "ButtonBG_3", 0, 0, 0.1f);
        comment.Button_SnapShot = Hit(paint, "Button_SnapShot", 0, -10, 0, 4, 4, "GUI", PaintLayer);
        initial.Button_SnapShot = comment.Button_SnapShot;
        GameObject sizeAndColor = Child(paint, "Select_SizeAndColor", 0, -13.34242f, 0);
        Clip(sizeAndColor, "Paint_Select_SizeAndColor", 0.5f);
        Color[] colors = { Color.red, Color.green, Color.blue, Color.yellow, new Color(0, 0, 0, 1), Color.white };
        for (int i = 1; i <= 6; i++)
            Hit(sizeAndColor, "pPlane" + i, -35 + 5 * i, 0, 0, 4, 4, "GUI", PaintLayer).renderer.material.SetColor("_Color", colors[i - 1]);
        for (int i = 1; i <= 4; i++)
            Hit(sizeAndColor, "Circle" + i, -35 + 5 * i, -5, 0, 4, 4, "GUI", PaintLayer);
        Shown(sizeAndColor, "HighLight", -30, 0, 0.1f);
        Shown(sizeAndColor, "ButtonBG_4", -30, -5, 0.1f);
        foreach (GameObject button in new[] { comment.Button_Circle_Copy, comment.Button_Undo, comment.Button_CleanAll, comment.Button_SnapShot })
            button.SetActive(false);
        GameObject drawLine = new GameObject("Draw_Line");
        drawLine.AddComponent<LineRenderer>();
        drawLine.AddComponent<DrawLine>();
        comment.DrawLinePrefab = Host.MakePrefab(drawLine);

        // Models: Showed_Model is hung under Model_Group, whose camera orbits it.
        GameObject model = Child(null, "Model_Group", 0, 0, -60);
        GameObject modelCamera = MakeCamera("Model_Display_Camera", new Vector3(0, 0, -54), 180, ModelLayer);
        modelCamera.transform.parent = model.transform;
        modelCamera.AddComponent<CameraFadeOut>();
        modelCamera.AddComponent<ControlCamera>().RelativePoint = model;

        // USB file lists: FileList makes its lists from these resources under showing_file_set; the masks hide
        // titles scrolled out of the lists' window.
        GameObject files = new GameObject("showing_file_set");
        Hit(files, "file_mask_top", 1, 1.1f, 2.1f, 8, 0.9f, "Masks", FileLayer);
        Hit(files, "file_mask_bottom", 1, -1.6f, 2.1f, 8, 0.9f, "Masks", FileLayer);
        GameObject list = new GameObject("file_list");
        Child(list, "file_titles", 0, 0, 0);
        Hit(list, "backgroud_plane", -1.65f, -0.25f, 2.3f, 1, 1.9f, "Untagged", FileLayer);
        Shown(list, "file_color_plane", -1.65f, 0.75f, 2.25f);
        Shown(list, "file_icon_plane", -1.65f, 0.95f, 2.25f);
        Host.RegisterResource("prefabs/file_list", Host.MakePrefab(list));
        GameObject file = new GameObject("showing_file");
        Hit(file, "pCube1", 0, 0, 0, 1, 0.18f, "Untagged", FileLayer);
        Host.RegisterResource("prefabs/showing_file", Host.MakePrefab(file));
        foreach (string icon in new[] { "ppt/PPT_Animation_1_", "doc/Word_Animation_1_", "xls/Excel_Animation_1_", "model/3D_logo_Animation_1_" })
            for (int i = 1; i <= 118; i++)
                Host.RegisterResource("textures/" + icon + i, new Texture2D(1, 1) { name = icon + i });

        GameObject drawLines = new GameObject("Draw_Line_Set");
        initial.Main_Camera = mainCamera;
        initial.Trial_Version = trial;
        initial.Button_Clear = clear;
        initial.Button_USB = usb;
        initial.Draw_Line_Set = drawLines;
        initial.Paint_Menu = paint;
        initial.Model_Group = model;
        initial.File_Show_Camera = fileCamera;
        initial.Background_Show_Camera = backgroundCamera;
        // Shown when their states come: the ring's camera, models, USB files, the USB button, the trial notice.
        foreach (GameObject later in new[] { mainCamera, model, fileCamera, backgroundCamera, usb, trial })
            later.SetActive(false);
    }

    // The slide prefab: its root turns with the ring at 0.4 scale; Plane_Group plays the jump clips; "plane" shows
    // the page (a flat 1x1 mesh, so the BoxCollider the scripts add is flat).
    static GameObject PlanePrefab(string name)
    {
        GameObject root = new GameObject(name);
        root.transform.localScale = new Vector3(0.4f, 0.4f, 1);
        Clip(root, "Plane_Prefab_FadeOut_Animation", 0.5f);
        Clip(root, "PlaneAnim_GoLeft_ParentPivot", 1f);
        Clip(root, "PlaneAnim_GoRight_ParentPivot", 1f);
        GameObject group = Child(root, "Plane_Group", 0, 0, 0);
        Clip(group, "PlaneAnim_GoUp", 1f);
        Clip(group, "PlaneAnim_2", 1f);
        GameObject plane = Shown(group, "plane", 0, 0, 0);
        // 1.6: the size ZoomingStateTouch gives a shown page back (CreateObjects.PlaneScale's longer side).
        plane.transform.localScale = new Vector3(1.6f, 1.6f, 1);
        plane.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(1, 1, 0)) };
        return Host.MakePrefab(root);
    }

    // A menu entry: MenuAppear moves, renames and titles its bar.
    static GameObject MenuItemPrefab()
    {
        GameObject item = new GameObject("Bar");
        Shown(Hit(item, "Select_PPT_bar", 0, 0.85f, 0, 1, 0.055f, "GUI", GuiLayer), "Select_PPT_Title", 0, 0, -0.01f);
        return Host.MakePrefab(item);
    }

    static GameObject MakeCamera(string name, Vector3 position, float yaw, int layer)
    {
        GameObject g = Child(null, name, position.x, position.y, position.z);
        g.transform.rotation = Quaternion.Euler(0, yaw, 0);
        g.AddComponent<Camera>().cullingMask = 1 << layer;
        return g;
    }

    static GameObject Child(GameObject parent, string name, float x, float y, float z)
    {
        GameObject g = new GameObject(name);
        if (parent != null)
        {
            g.transform.parent = parent.transform;
            g.transform.localRotation = Quaternion.identity;
            g.transform.localScale = Vector3.one;
        }
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static GameObject Shown(GameObject parent, string name, float x, float y, float z)
    {
        GameObject g = Child(parent, name, x, y, z);
        g.AddComponent<MeshRenderer>();
        return g;
    }

    // A shown object the hit tests find: a flat box collider of the size, with the tag, on the layer.
    static GameObject Hit(GameObject parent, string name, float x, float y, float z, float width, float height, string tag, int layer)
    {
        GameObject g = Shown(parent, name, x, y, z);
        g.tag = tag;
        g.layer = layer;
        g.AddComponent<BoxCollider>().size = new Vector3(width, height, 0);
        return g;
    }

    static void Clip(GameObject g, string name, float length)
    {
        Animation animation = g.GetComponent<Animation>() ?? g.AddComponent<Animation>();
        animation.AddClip(new AnimationClip { length = length }, name);
    }
}
