/*
 * Drives the viewer's bottom-bar GUI: each Check method hit-tests a finger position by object name
 * through PQUtility and then quits, minimizes, clears the scene, turns pages, opens the
 * presentation menu or picks an entry from it. Work that must wait for an animation or a later
 * frame is passed to Update through private flags, and Update does nothing unless
 * CommonVariables.isGUITouchUpdate is true. A page turn first sends the current plane back, then
 * Update jumps the neighbouring plane out, waiting for a wall rotation when the page lies in
 * another set of twelve. A reload tears the scene down on one frame (DestoryDuringReloading) and
 * rebuilds it on the next (InitialDuringReloading). MenuAppear builds menu rows from the server's
 * title list, and Update destroys them only once MenuDisappear's reverse animation has stopped.
 */
using UnityEngine;
using System;
using System.IO;

public class GUITouch : MonoBehaviour 
{
    /// <summary>
    /// Cloned once per menu row by MenuAppear; it must have a child "Select_PPT_bar" that in turn
    /// has a child "Select_PPT_Title".
    /// </summary>
    public GameObject MenuItemPrefab;
    private GameObject menuItem;
    private ShowingPlaneTouch mShowTouch;
    private ChangeShape mChangeShape;
    private ControlComment mControlComment;
    private SmartCrystalControl mCrystalControl;
    private CreateObjects mCreateObjects;
    /// <summary>
    /// Set by the arrow handlers after the current page starts jumping back; Update reads these on
    /// a later frame, jumps the neighbouring page out and clears them.
    /// </summary>
    private bool isJumpNearNext;
    private bool isJumpNearPrevious;
    private DirectoryInfo[] dirInfoArray;
    /// <summary>
    /// Set by changeStatusByList or OnlyReload(3); Update tears the scene down and then sets
    /// startRemoteReload so the rebuild happens one frame later.
    /// </summary>
    private bool startDestory;
    private bool startRemoteReload;
    /// <summary>
    /// True while the selection menu is open; MenuAppear sets it, and callers clear it after
    /// MenuDisappear, which leaves it unchanged.
    /// </summary>
    private bool isOut;
    private string SQLError;
    /// <summary>
    /// Number of presentation titles from the last MenuAppear; the row whose index equals this
    /// value is the extra model entry.
    /// </summary>
    private int pptCount;
    /// <summary>
    /// The menu animation's isPlaying value from the previous enabled frame, used to catch the
    /// frame on which it stops.
    /// </summary>
    private bool previousAnimationState;
    private bool destoryMenus;
    /// <summary>
    /// Set when a page move crosses into another set of wall planes; the first or last wall plane
    /// jumps out only after ChangeShape.RotateFlag drops.
    /// </summary>
    private bool isJumpAfterPreviousSet;
    private bool isJumpAfterNextSet;
    /// <summary>
    /// Reset to 0 when a reload begins and incremented on every frame Update runs.
    /// </summary>
    private int Counter;
    /// <summary>
    /// Kept by CheckActivate so that ColorChange_Itween knows which object to recolour.
    /// </summary>
    private string myHittedObject;
    public bool IsOut
    {
        get
        {
            return isOut;
        }
        set
        {
            isOut = value;
        }
    }

    /// <summary>
    /// Caches sibling components; SmartCrystalControl comes from the "Initial_All" object, so a
    /// missing object makes the GetComponent call throw.
    /// </summary>
    void Start()
    {
        mShowTouch = transform.GetComponent<ShowingPlaneTouch>();
        mCreateObjects = transform.GetComponent<CreateObjects>();
        mChangeShape = transform.GetComponent<ChangeShape>();
        mCrystalControl = GameObject.Find("Initial_All").GetComponent<SmartCrystalControl>();
        mControlComment = transform.GetComponent<ControlComment>();
        isJumpNearNext = false;
        isJumpNearPrevious = false;
        destoryMenus = false;
        startRemoteReload = false;
    }

    private void Update()
    {
        if (CommonVariables.isGUITouchUpdate)
        {
            // Rows are removed only on the frame the closing animation stops (playing last frame,
            // stopped now) and only after MenuDisappear asked for it, so they do not vanish while
            // the menu is still sliding shut.
            if (previousAnimationState && GameObject.Find("Select_PPT_MenuGroup").animation.isPlaying == false && destoryMenus)
            {
                // Rows are numbered 1..currentMenuItems, matching the "Bar"+(i+1) naming in
                // MenuAppear.
                for (int i = 1; i <= CommonVariables.currentMenuItems; i++)
                {
                    // The title texture and material MenuAppear made for this bar go with it.
                    Material title = GameObject.Find("Select_PPT_Title" + i).renderer.material;
                    Destroy(title.mainTexture);
                    Destroy(title);
                    // DestroyImmediate frees the collider and the row names at once, so a menu
                    // built later in the same frame cannot find the old objects by name.
                    DestroyImmediate(GameObject.Find("Select_PPT_bar" + i).GetComponent("BoxCollider"));
                    DestroyImmediate(GameObject.Find("Bar" + i).gameObject);
                }
                destoryMenus = false;
            }
            // Recorded after the check so that the next frame can compare against it.
            previousAnimationState = GameObject.Find("Select_PPT_MenuGroup").animation.isPlaying;

            // In ribbon mode picNumOnNearPlane[1..5] gives the page shown by each near plane; the
            // slot that holds showingPlaneNum+1 jumps out. For example, showing 7 with slot 3
            // holding 8 picks Plane_Near_3. If no slot matches, nothing jumps, but the flag is
            // still cleared.
            if (CommonVariables.PPTStatus == showStatus.rotatingRibbon && isJumpNearNext)
            {
                for (int i = 1; i <= 5; i++)
                {
                    if (CommonVariables.picNumOnNearPlane[i] == CommonVariables.showingPlaneNum + 1)
                    {
                        mShowTouch.NearPlaneJumpOutActions("Plane_Near_" + i, 2.0f);
                        break;
                    }
                }
                isJumpNearNext = false;
            }
            if (CommonVariables.PPTStatus == showStatus.combineState && isJumpNearNext)
            {
                // On the last of the 12 wall planes, with more pages left, the wall is rotated to
                // the next set first. Plane_Wall_1 then jumps out once the rotation finishes
                // (isJumpAfterNextSet below).
                if (CommonVariables.showingPlaneNum == (CommonVariables.pictureNoOnFirstPlane + 11)
                    && CommonVariables.wallPlaneNumberNow == 12
                    && CommonVariables.picNumber > (CommonVariables.pictureNoOnFirstPlane + 11))
                {
                    mChangeShape.ChangeToCircle1_Itween(2);
                    isJumpAfterNextSet = true;
                }
                else
                {
                    // Wall plane k of the current set shows page pictureNoOnFirstPlane+k-1, so the
                    // next page sits on plane showingPlaneNum-pictureNoOnFirstPlane+2. For
                    // example, a first page of 13 while showing 15 gives Plane_Wall_4, which holds
                    // page 16.
                    mShowTouch.WallPlaneJumpOutActions("Plane_Wall_" + (CommonVariables.showingPlaneNum - CommonVariables.pictureNoOnFirstPlane + 2), 2.0f);
                }
                isJumpNearNext = false;
            }
            // Checked every frame until ChangeShape reports that the rotation is over.
            if (isJumpAfterNextSet && mChangeShape.RotateFlag == false)
            {
                mShowTouch.WallPlaneJumpOutActions("Plane_Wall_1", 2.0f);
                isJumpAfterNextSet = false;
            }

            if (CommonVariables.PPTStatus == showStatus.rotatingRibbon && isJumpNearPrevious)
            {
                for (int i = 1; i <= 5; i++)
                {
                    if (CommonVariables.picNumOnNearPlane[i] == CommonVariables.showingPlaneNum - 1)
                    {
                        mShowTouch.NearPlaneJumpOutActions("Plane_Near_" + i, 2.0f);
                        break;
                    }
                }
                isJumpNearPrevious = false;
            }
            if (CommonVariables.PPTStatus == showStatus.combineState && isJumpNearPrevious)
            {
                // On the first plane of a set other than the one starting at page 1, the previous
                // page lies in the earlier set. The wall is rotated back with touch forwarding
                // turned off, and Plane_Wall_12 jumps out once RotateFlag drops.
                if (CommonVariables.pictureNoOnFirstPlane != 1 && CommonVariables.showingPlaneNum == CommonVariables.pictureNoOnFirstPlane)
                {
                    CommonVariables.canTransmitTouch = false;
                    mChangeShape.ChangeToCircle1_Itween(3);
                    isJumpAfterPreviousSet = true;
                }
                else
                {
                    // The previous page is one plane back, so the plane number is
                    // showingPlaneNum-pictureNoOnFirstPlane. For example, a first page of 13 while
                    // showing 15 gives Plane_Wall_2.
                    mShowTouch.WallPlaneJumpOutActions("Plane_Wall_" + (CommonVariables.showingPlaneNum - CommonVariables.pictureNoOnFirstPlane), 2.0f);
                }
                isJumpNearPrevious = false;
            }
            if (isJumpAfterPreviousSet && mChangeShape.RotateFlag == false)
            {
                mShowTouch.WallPlaneJumpOutActions("Plane_Wall_12", 2.0f);
                isJumpAfterPreviousSet = false;
            }

            // Reconnects, refreshes the user's bid list and finds the index of mobileUploadUid. If
            // no entry matches, selectedBar keeps its earlier value. The request is routed through
            // changeStatusByList only while no reload is running.
            if (CommonVariables.isRemoteControlReload)
            {
                GetDataJson.connectToServer(mCreateObjects.Host, AsynchronousSocket.mUserName, AsynchronousSocket.mPassword);
                GetDataJson.getUidOfUser();
                if (CommonVariables.isReloading == false)
                {
                    for (int i = 0; i < GetDataJson.bidList.Count; i++)
                    {
                        if (GetDataJson.bidList[i] == CommonVariables.mobileUploadUid)
                        {
                            CommonVariables.selectedBar = i;
                            break;
                        }
                    }
                    changeStatusByList(CommonVariables.selectedBar, CommonVariables.mobileUploadUid, GetDataJson.bidList.Count);
                }
                
                if (isOut)
                {
                    MenuDisappear();
                }
                isOut = false;
                CommonVariables.isRemoteControlReload = false;
            }
            // This check comes before the startDestory block, which sets startRemoteReload, so a
            // teardown done this frame is rebuilt on the next frame and not the same one.
            if (startRemoteReload)
            {
                startRemoteReload = false;
                InitialDuringReloading();
            }
            if (startDestory)
            {
                // Turns off every other update flag but keeps menu and GUI touch running so this
                // component can finish the reload; isReloading blocks new menu selections until
                // InitialDuringReloading clears it.
                CommonVariables.isEnableAllUpdate(false);
                CommonVariables.isMenuTouchUpdate = true;
                CommonVariables.isGUITouchUpdate = true;
                CommonVariables.isReloading = true;
                DestoryDuringReloading();
                PQUtility.ToggleRenderers(GameObject.Find("Refresh_mask_Temp"), true);
                PQUtility.ToggleRenderers(GameObject.Find("Connect_Server"), false);
                startDestory = false;
                startRemoteReload = true;
                Counter = 0;
            }
            Counter++;
        }
    }
    //main process: GeneratePPTNUM--- Packet, GeneratePPTPAGE- Packet
    public void OnlyReload(int type)
    {
        // Reconnects and reads the playing bid and first uid at selectedBar, which must be a valid
        // index into both lists. It then builds the PPTNUM-- packet and a PPTPAGE- packet for page
        // 0.
        GetDataJson.connectToServer(mCreateObjects.Host, AsynchronousSocket.mUserName, AsynchronousSocket.mPassword);
        GetDataJson.getUidOfUser();
        CommonVariables.playingBid = GetDataJson.bidList[CommonVariables.selectedBar];
        mCreateObjects.FirstUid = GetDataJson.ofidList[CommonVariables.selectedBar];
        // set ppt's number
        CommonVariables.pptNumberPacket = AsynchronousSocket.GeneratePacket("PPTNUM--", mCreateObjects.FirstUid);

        //set ppt's showing page
        CommonVariables.showingPlaneNum = 0;
        CommonVariables.pptPagePacket = AsynchronousSocket.GeneratePacket("PPTPAGE-", CommonVariables.showingPlaneNum);

        //set ppt's plane's property
        PQUtility.ToggleRenderers(GameObject.Find("Refresh_mask_Temp"), true);
        PQUtility.ToggleRenderers(GameObject.Find("Connect_Server"), false);
        // Closes the menu before the reload, since the rows would otherwise stay over the rebuilt
        // scene.
        if (isOut)
        {
            MenuDisappear();
        }
        isOut = false;

        // destory process
        if (type == 4 || type == 1)
        {
            // Types 1 and 4 skip teardown and rebuild on the next frame; type 3 tears down first
            // through startDestory. Any other type only rebuilds the packets and leaves the
            // refresh mask shown.
            startRemoteReload = true;
            CommonVariables.isEnableAllUpdate(false);
            CommonVariables.isMenuTouchUpdate = true;
            CommonVariables.isGUITouchUpdate = true;
            CommonVariables.isReloading = true;
            Counter = 0;
        }
        else if (type == 3)
        {
            startDestory = true;
        }
    }

    /// <summary>
    /// Outside ribbon mode, removes the jumped-out near-plane copies, fades the vignette, hides
    /// both arrows, ends comment mode and deletes Draw_Line_1..N. In every mode it then empties and
    /// removes the plane sets and destroys the loaded page textures.
    /// </summary>
    public void DestoryDuringReloading()
    {
        if (CommonVariables.PPTStatus != showStatus.rotatingRibbon)
        {
            GameObject GameObjectNear = GameObject.Find("Plane_Near_Anim");
            if (GameObjectNear != null)
            {
                // Assumes the Plane_Group/plane child path exists; if FindChild returns null, the
                // chain throws.
                GameObject childObject = GameObjectNear.transform.FindChild("Plane_Group").FindChild("plane").gameObject;
                DestroyImmediate(childObject.GetComponent("BoxCollider"));
                DestroyImmediate(childObject);
                DestroyImmediate(GameObjectNear);
            }
            GameObjectNear = GameObject.Find("Plane_Near_Anim_Pre");
            if (GameObjectNear != null)
            {
                GameObject childObject = GameObjectNear.transform.FindChild("Plane_Group").FindChild("plane").gameObject;
                DestroyImmediate(childObject.GetComponent("BoxCollider"));
                DestroyImmediate(childObject);
                DestroyImmediate(GameObjectNear);
            }
            GameObjectNear = GameObject.Find("Plane_Near_Anim_Next");
            if (GameObjectNear != null)
            {
                GameObject childObject = GameObjectNear.transform.FindChild("Plane_Group").FindChild("plane").gameObject;
                DestroyImmediate(childObject.GetComponent("BoxCollider"));
                DestroyImmediate(childObject);
                DestroyImmediate(GameObjectNear);
            }
            iTween.FadeTo(GameObject.Find("vignette_mask"), iTween.Hash("alpha", 0, "namedcolorvalue", "_TintColor", "time", 0.50f));
            PQUtility.ToggleRenderers(GameObject.Find("Arrow_1"), false);
            PQUtility.ToggleRenderers(GameObject.Find("Arrow_2"), false);
            mShowTouch.paintSelectBack();
            // end paint mode
            CommonVariables.isComment = false;
            for (int i = 1; i <= CommonVariables.drawLineObjectNumber; i++)
            {
                DestroyImmediate(GameObject.Find("Draw_Line_" + i));
            }
            CommonVariables.drawLineObjectNumber = 0;
        }
        // Children go first through destoryChild, which skips a missing parent; the roots follow
        // with a deferred Destroy, so they are gone at the end of the frame.
        destoryChild(GameObject.Find("Plane_Set_Near"));
        destoryChild(GameObject.Find("Plane_Set_Far"));
        destoryChild(GameObject.Find("Plane_Set_Wall"));
        destoryChild(GameObject.Find("Plane_Wall_substitution"));
        Destroy(GameObject.Find("Plane_Set_Near"));
        Destroy(GameObject.Find("Plane_Set_Far"));
        Destroy(GameObject.Find("Plane_Set_Wall"));
        Destroy(GameObject.Find("Plane_Wall_substitution"));
        
        // LoadedTexture is indexed 1..picNumber. Textures are assets and are not released when the
        // objects using them are destroyed.
        for (int i = 1; i <= CommonVariables.picNumber; i++)
        {
            Destroy(CommonVariables.LoadedTexture[i]);
        }
    }

    /// <summary>
    /// Runs one frame after teardown, or straight from OnlyReload for types 1 and 4. It re-reads
    /// the bid and uid at selectedBar, rebuilds the scene with CreateObjects.Init(1), then hides
    /// the mask and clears isReloading so menu taps are accepted again.
    /// </summary>
    public void InitialDuringReloading()
    {
        InitialScene mInitial = GameObject.Find("Initial_All").GetComponent<InitialScene>();
        mInitial.Button_Clear.SetActive(true);
        GetDataJson.connectToServer(mCreateObjects.Host, AsynchronousSocket.mUserName, AsynchronousSocket.mPassword);
        GetDataJson.getUidOfUser();
        CommonVariables.playingBid = GetDataJson.bidList[CommonVariables.selectedBar];
        mCreateObjects.FirstUid = GetDataJson.ofidList[CommonVariables.selectedBar];
        // set ppt's number
        CommonVariables.pptNumberPacket = AsynchronousSocket.GeneratePacket("PPTNUM--", mCreateObjects.FirstUid);
        //set ppt's showing page
        CommonVariables.showingPlaneNum = 0;
        // create object
        mCreateObjects.Init(1);

        PQUtility.ToggleRenderers(GameObject.Find("Refresh_mask_Temp"), false);
        CommonVariables.isReloading = false;
    }

    public void CheckQuit(Vector2 fingerPos)
    {
        // Hit-tests the "GUI" layer through the "bottom ui Camera" and compares the object name
        // exactly.
        string nameOfObject = PQUtility.FindHitedGameObject(fingerPos, "GUI", "bottom ui Camera");
        if (nameOfObject == "QuitPlane")
        {
            Application.Quit();
        }
    }

    public void CheckMinimize(Vector2 fingerPos)
    {
        string nameOfObject = PQUtility.FindHitedGameObject(fingerPos, "GUI", "bottom ui Camera");
        if (nameOfObject == "MinimizePlane")
        {
            NativeWindowHelper.MinimizeWindow();
        }
    }

    public void CheckClear(Vector2 fingerPos)
    {
        string nameOfObject = PQUtility.FindHitedGameObject(fingerPos, "GUI", "bottom ui Camera");
        // Ignored while a clear is already running. Model state and any non-empty presentation
        // state each go to the empty state; an empty scene does nothing.
        if (CommonVariables.isClearing == false && nameOfObject == "Clear_Button")
        {
            if (CommonVariables.PPTStatus == showStatus.modelState)
            {
                GameObject.Find("Initial_All").GetComponent<SmartCrystalControl>().ModelToEmptyState();
            }
            else if (CommonVariables.PPTStatus != showStatus.emptyState)
            {
                GameObject.Find("Initial_All").GetComponent<SmartCrystalControl>().PPTToEmptyState();
            }
        }
    }

    public void CheckNextPage(Vector2 fingerPos, bool isSwipe)
    {
        
        // Only Arrow_1 counts, and only while isAllowArrow is set. Any pen painting is stopped,
        // the current page is sent back (3 s on the ribbon, 2 s on the wall), and Update jumps the
        // next page out on a later frame.
        string nameOfObject = PQUtility.FindHitedGameObject(fingerPos, "GUI", "bottom ui Camera");
        if (nameOfObject == "Arrow_1" && CommonVariables.isAllowArrow)
        {
            if (CommonVariables.BeforeJumpOutStatus == showStatus.rotatingRibbon)
            {
                if (CommonVariables.isComment && CommonVariables.isPenComment)
                {
                    CommonVariables.isComment = false;
                    mControlComment.StopPaint();
                }

                mShowTouch.NearPlaneJumpBackActions(3.0f);
                isJumpNearNext = true;
            }
            if (CommonVariables.BeforeJumpOutStatus == showStatus.combineState)
            {
                if (CommonVariables.isComment && CommonVariables.isPenComment)
                {
                    CommonVariables.isComment = false;
                    mControlComment.StopPaint();
                }

                mShowTouch.WallPlaneJumpBackActions(2.0f);
                isJumpNearNext = true;
            }
        }
    }

    public void CheckPreviousPage(Vector2 fingerPos, bool isSwipe)
    {
        // Mirrors CheckNextPage for Arrow_2 and sets isJumpNearPrevious.
        string nameOfObject = PQUtility.FindHitedGameObject(fingerPos, "GUI", "bottom ui Camera");
        if (nameOfObject == "Arrow_2" && CommonVariables.isAllowArrow)
        {
            if (CommonVariables.BeforeJumpOutStatus == showStatus.rotatingRibbon)
            {
                if (CommonVariables.isComment && CommonVariables.isPenComment)
                {
                    CommonVariables.isComment = false;
                    mControlComment.StopPaint();
                }
                mShowTouch.NearPlaneJumpBackActions(3.0f);
                isJumpNearPrevious = true;
            }
            if (CommonVariables.BeforeJumpOutStatus == showStatus.combineState)
            {
                if (CommonVariables.isComment && CommonVariables.isPenComment)
                {
                    CommonVariables.isComment = false;
                    mControlComment.StopPaint();
                }

                mShowTouch.WallPlaneJumpBackActions(2.0f);
                isJumpNearPrevious = true;
            }
        }
    }

    public void CheckReload(Vector2 fingerPos)
    {
        // Three hit tests: GUI buttons, the menu background, and the depth-mask layer seen through
        // its own camera.
        string nameOfObject = PQUtility.FindHitedGameObject(fingerPos, "GUI", "bottom ui Camera");
        string backgroundName = PQUtility.FindHitedGameObject(fingerPos, "GUI_Background", "bottom ui Camera");
        string maskName = PQUtility.FindHitedGameObject(fingerPos, "Masks", "UI_Depth_Mask_Camera");

        Debug.Log(nameOfObject);
        // Select_Button toggles the menu, but it will not open while the USB menu is out.
        if (nameOfObject == "Select_Button")
        {
            if (isOut == false)
            {
                if (CommonVariables.isUSBMenuOut == false)
                {
                    MenuAppear();
                }
            }
            else
            {
                MenuDisappear();
                isOut = false;
            }
        }
        // A bar tap is accepted only when no object on the Masks layer is hit at that point.
        if (nameOfObject != null && nameOfObject.Contains("Select_PPT_bar") && maskName == null)
        {
            // "Select_PPT_bar" has 14 characters, so the rest of the name is the 1-based row
            // number: "Select_PPT_bar3" gives 3, which becomes index 2.
            string stringOfBarNum = nameOfObject.Substring(14, nameOfObject.Length - 14);
            int selectedBar = Convert.ToInt32(stringOfBarNum) - 1;
            GetDataJson.getUidOfUser();
            int selectedBid = 0;
            // The model entry (index pptCount) has no bid, so selectedBid stays 0 for it.
            if (selectedBar < pptCount)
            {
                selectedBid = GetDataJson.bidList[selectedBar];
            }
            if (CommonVariables.isReloading == false)
            {
                changeStatusByList(selectedBar, selectedBid, pptCount);
            }
            MenuDisappear();
            isOut = false;
        }
        // A tap that hits neither a GUI object nor the menu background closes an open menu.
        if (backgroundName == null && nameOfObject == null && isOut)
        {
            MenuDisappear();
            isOut = false;
        }
    }

    public void MenuAppear()
    {
        Debug.Log("MenuAppear:" + CommonVariables.serverIpAddress);
        // Connects to serverIpAddress, not the CreateObjects host used by the reload code, and
        // fetches the title list that sets pptCount.
        GetDataJson.connectToServer(CommonVariables.serverIpAddress, AsynchronousSocket.mUserName, AsynchronousSocket.mPassword);
        GetDataJson.getDirTitleString();
        pptCount = GetDataJson.dirTitleString.Count;
        Debug.Log("MenuAppear:pptCount" + pptCount);
        // Builds pptCount+1 rows; the last one is the model entry.
        for (int i = 0; i < pptCount + 1; i++)
        {
            menuItem = GameObject.Instantiate(MenuItemPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;

            Vector3 barPos = menuItem.transform.FindChild("Select_PPT_bar").position;
            // Lowers row i by i*0.062; for example, row 3 (i=2) sits 0.124 below row 1.
            barPos.y -= i * 0.062f;
            menuItem.transform.FindChild("Select_PPT_bar").position = barPos;

            menuItem.transform.parent = GameObject.Find("Select_PPT_Bar").transform;
            menuItem.transform.localPosition = Vector3.zero;
            menuItem.transform.localRotation = Quaternion.Euler(Vector3.zero);
            menuItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            // The renaming gives Bar1.., Select_PPT_bar1.. and Select_PPT_Title1.., the names that
            // CheckReload parses and Update destroys.
            menuItem.name = "Bar" + (i + 1);
            menuItem.transform.FindChild("Select_PPT_bar").name = "Select_PPT_bar" + (i + 1);
            Transform menuItemChild = menuItem.transform.FindChild("Select_PPT_bar" + (i + 1)).FindChild("Select_PPT_Title");
            menuItemChild.name = "Select_PPT_Title" + (i + 1);
            if (i < pptCount)
            {
                // Each title is drawn into the same PNG file and loaded back at once, before the
                // next row overwrites the file. Reading renderer.material gives each row its own
                // material, which Update destroys together with the texture.
                PQUtility.GeneratePNGWithSize(GetDataJson.dirTitleString[i], Application.dataPath + "//Config//title.png",
                    1684, 256);
                Texture2D texture = PQUtility.LoadFileTexutreARGBWinNT(Application.dataPath + "//Config//title.png");
                menuItemChild.renderer.material.mainTexture = texture;
            }
            else
            {
                PQUtility.GeneratePNGWithSize("Alex's 3D Model", Application.dataPath + "//Config//title.png",
                    1684, 256);
                Texture2D texture = PQUtility.LoadFileTexutreARGBWinNT(Application.dataPath + "//Config//title.png");
                menuItemChild.renderer.material.mainTexture = texture;
            }
        }
        // Tells Update how many rows to destroy when the menu closes.
        CommonVariables.currentMenuItems = pptCount + 1;
        // Moves the depth mask to its open position; MenuDisappear tweens it back.
        GameObject.Find("depth_mask_plane3").transform.position = new Vector3(-4.009f, 2.02f, -8.456f);
        GameObject.Find("Select_PPT_MenuGroup").animation.Play("select_PPT_Menu_Set");
        GameObject.Find("Select_PPT_MenuGroup").animation["select_PPT_Menu_Set"].speed = 1;
        isOut = true;
    }
    public void MenuDisappear()
    {
        iTween.MoveTo(GameObject.Find("depth_mask_plane3"), new Vector3(-1.847f, 1.019f, -8.456f), 0.30f);
        // Plays the opening clip backwards at double speed from its last frame, then flags the
        // rows for removal by Update once playback stops.
        GameObject.Find("Select_PPT_MenuGroup").animation["select_PPT_Menu_Set"].speed = -2.0f;
        GameObject.Find("Select_PPT_MenuGroup").animation["select_PPT_Menu_Set"].time = GameObject.Find("Select_PPT_MenuGroup").animation["select_PPT_Menu_Set"].length;
        GameObject.Find("Select_PPT_MenuGroup").animation.Play("select_PPT_Menu_Set");
        destoryMenus = true;
    }
    private void changeStatusByList(int mSelectedBar, int selectedBid, int pptCount)
    {
        // Index below pptCount is a presentation and index equal to pptCount is the model entry;
        // larger indexes do nothing. While a presentation is shown, picking a different bid stores
        // the row and starts a teardown and rebuild, picking the same bid does nothing, and the
        // model entry switches to model state.
        if (CommonVariables.PPTStatus != showStatus.modelState && CommonVariables.PPTStatus != showStatus.emptyState)
        {
            if (mSelectedBar < pptCount)
            {
                if (selectedBid != CommonVariables.playingBid)
                {
                    CommonVariables.selectedBar = mSelectedBar;
                    startDestory = true;
                }
            }
            else if (mSelectedBar == pptCount)
            {
                mCrystalControl.PPTToModelState(2);
            }
        }
        else if (CommonVariables.PPTStatus == showStatus.emptyState)
        {
            if (mSelectedBar < pptCount)
            {
                CommonVariables.selectedBar = mSelectedBar;
                mCrystalControl.EmptyToPPTState(4);
            }
            else if (mSelectedBar == pptCount)
            {
                mCrystalControl.EmptyToModelState(2);
            }
        }
        else
        {
            // From model state: the same bid returns with mode 2 and keeps selectedBar, a
            // playingBid of 0 uses mode 4, and any other bid uses mode 3; modes 3 and 4 store the
            // row first. The model entry does nothing here.
            if (mSelectedBar < pptCount)
            {
                if (selectedBid == CommonVariables.playingBid)
                {
                    mCrystalControl.ModelToPPTState(2);
                }
                else if (CommonVariables.playingBid == 0)
                {
                    CommonVariables.selectedBar = mSelectedBar;
                    mCrystalControl.ModelToPPTState(4);
                }
                else
                {
                    CommonVariables.selectedBar = mSelectedBar;
                    mCrystalControl.ModelToPPTState(3);
                }
            }
        }
    }
    public void CheckActivate(Vector2 fingerPos)
    {
        // Lights the button white, then uses a zero-distance 0.3 s MoveAdd on Plane_Assy as a
        // timer. Its oncomplete sends ColorChange_Itween to Plane_Assy, which sets the stored
        // button back to grey.
        string nameOfObject = PQUtility.FindHitedGameObject(fingerPos, "GUI", "bottom ui Camera");
        if (nameOfObject == "Activate_button_mesh")
        {
            myHittedObject = nameOfObject;
            GameObject.Find(nameOfObject).renderer.material.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
            iTween.MoveAdd(GameObject.Find("Plane_Assy"), iTween.Hash("amount", new Vector3(0, 0, 0), "oncompletetarget", GameObject.Find("Plane_Assy"), "oncomplete", "ColorChange_Itween", "time", 0.30f));
        }
    }
    private void ColorChange_Itween()
    {
        GameObject.Find(myHittedObject).renderer.material.SetColor("_Color", new Color(0.427f, 0.427f, 0.427f, 1f));
    }
    /// <summary>
    /// Destroys the given object, its first child (collider first) and that child's first two
    /// children, then resets Select_PPT_Bar's world y to 0.1344. GetChild throws if any of these
    /// children is missing.
    /// </summary>
    private void destoryParentAndChild(GameObject firstObject)
    {
        GameObject generateObject = firstObject.transform.GetChild(0).gameObject;
        Destroy(generateObject.GetComponent("BoxCollider"));
        GameObject bar = generateObject.transform.GetChild(0).gameObject;
        GameObject generateObjectChild = generateObject.transform.GetChild(1).gameObject;
        Destroy(firstObject);
        Destroy(generateObject);
        Destroy(bar);
        Destroy(generateObjectChild);
        Vector3 barPos = GameObject.Find("Select_PPT_Bar").transform.position;
        barPos.y = 0.1344f;
        GameObject.Find("Select_PPT_Bar").transform.position = barPos;
    }
    /// <summary>
    /// A null parent is ignored. Destroy is deferred to the end of the frame, so childCount does
    /// not shrink during the loop and every child is reached.
    /// </summary>
    private void destoryChild(GameObject parentObject)
    {
        if (parentObject == null)
        {
            return;
        }
        for (int i = 0; i < parentObject.transform.childCount; i++)
        {
            GameObject generateObject = parentObject.transform.GetChild(i).gameObject;
            Destroy(generateObject.GetComponent("BoxCollider"));
            Destroy(generateObject);
        }
    }
}
