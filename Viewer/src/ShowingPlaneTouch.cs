/*
 * Lifts a picture plane off the near ring, the far ring or the wall into a front view when it is
 * tapped, and sends it back on a later tap. Each jump-out hides the tapped plane and clones
 * planePrefab as Plane_Near_Anim, adding preview planes for the previous and next pictures where
 * they exist. It then starts either the PlaneAnim_2 clip or a set of iTween moves, and each jump
 * method sets CommonVariables.PPTStatus to playingAnim. Update watches for the clip to stop
 * (previousIsPlaying, showedSecondAnimation) or for the iTween moves to finish (outFinish), then
 * settles the status at showingPlane, rotatingRibbon or combineState. animGameObject and
 * hitedObjectName carry over from a jump-out to the matching jump-back, so a jump-back assumes its
 * jump-out already ran.
 */
using UnityEngine;

public class ShowingPlaneTouch : MonoBehaviour
{
	public GameObject planePrefab;
    /// <summary>
    /// Plane_Assy, cached in Start; the near and far jump-outs rotate it to bring the tapped
    /// plane's slot to the front.
    /// </summary>
    GameObject rotatedObject;
    /// <summary>
    /// Transform of the tapped plane, set in GenerateAnimObject; NearPlaneJumpOutActions reads its
    /// world x to compute the turn angle.
    /// </summary>
    Transform animTransform;
    /// <summary>
    /// Whether PlaneAnim_2 was playing on the previous frame. A true value here while the clip is
    /// stopped now marks the frame the clip ended.
    /// </summary>
    bool previousIsPlaying;
    /// <summary>
    /// True while the near plane's reversed clip is running, so the clip's end is treated as a
    /// return to the ribbon rather than an arrival.
    /// </summary>
    bool showedSecondAnimation;
    /// <summary>
    /// Set by the iTween-driven jump-outs (wall and far); Update clears it once no tweens remain on
    /// animGameObject.
    /// </summary>
    bool outFinish;
    CreateObjects mCreateObjects;
    RotatingRibbonTouch mRotateTouch;
    RemoteControlActions mRemoteControl;
    ControlComment mControlComment;
    /// <summary>
    /// The clone that flies out. It is named Plane_Near_Anim whichever plane it came from, and it
    /// is destroyed when it returns.
    /// </summary>
    GameObject animGameObject;
    /// <summary>
    /// World position of Plane_Near_Anim, captured each time a jump-out settles.
    /// </summary>
    Vector3 jumpOutPosition;
    /// <summary>
    /// Name of the tapped plane; the wall jump-back and JumpBack_Itween use it to find the original
    /// wall plane again.
    /// </summary>
    string hitedObjectName;
    iTween transITween;

    public Vector3 JumpOutPosition
    {
        get
        {
            return jumpOutPosition;
        }
    }
    public GameObject AnimGameObject
    {
        get { return animGameObject;}
        set { animGameObject = value; }
    }
    public string HitedObjectName
    {
        get { return hitedObjectName; }
        set { hitedObjectName = value; }
    }

	/// <summary>
	/// Looks up the sibling components on this same GameObject; later calls dereference them
	/// without checks, so all four must be attached.
	/// </summary>
	void Start () 
    {
        rotatedObject = GameObject.Find("Plane_Assy");
        mCreateObjects = transform.GetComponent<CreateObjects>();
        mRotateTouch = transform.GetComponent<RotatingRibbonTouch>();
        mRemoteControl = transform.GetComponent<RemoteControlActions>();
        mControlComment = transform.GetComponent<ControlComment>();
	}
	
	/// <summary>
	/// Runs only while CommonVariables.isShowingPlaneUpdate is set. The first block finds the frame
	/// PlaneAnim_2 stops on the clone by comparing previousIsPlaying with the clip's current state;
	/// the second block finds the frame the wall and far jump-out tweens finish.
	/// </summary>
	void Update () 
    {
        if (CommonVariables.isShowingPlaneUpdate)
        {
            if (CommonVariables.PPTStatus == showStatus.playingAnim || CommonVariables.PPTStatus == showStatus.showingPlane)
            {
                // The forward clip has just ended (near jump-out). The clone is detached from
                // Plane_Assy so later ribbon turns no longer carry it, the ribbon is hidden, and
                // the status moves to showingPlane.
                if (!showedSecondAnimation && previousIsPlaying && !animGameObject.transform.FindChild("Plane_Group").animation.isPlaying)
                {
                    animGameObject.transform.parent = null;
                    PQUtility.ToggleRenderers(GameObject.Find("Plane_Assy"), false);
                    jumpOutPosition = GameObject.Find("Plane_Near_Anim").transform.position;
                    CommonVariables.PPTStatus = showStatus.showingPlane;

                    // Arrow_2 appears when a previous picture exists (showingPlaneNum not 1), and
                    // Arrow_1 when a next one exists (not picNumber). Both stay hidden in full
                    // screen when showRatio is 1 or more. Example: with picNumber 5, showing
                    // picture 1 shows only Arrow_1 and picture 5 shows only Arrow_2.
                    if (CommonVariables.showingPlaneNum != 1)
                    {
                        if (CommonVariables.isFullScreen == "No" || (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio < 1f))
                        {
                            PQUtility.ToggleRenderers(GameObject.Find("Arrow_2"), true);
                            CommonVariables.isAllowArrow = true;
                        }
                    }
                    if (CommonVariables.showingPlaneNum != CommonVariables.picNumber)
                    {
                        if (CommonVariables.isFullScreen == "No" || (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio < 1f))
                        {
                            PQUtility.ToggleRenderers(GameObject.Find("Arrow_1"), true);
                            CommonVariables.isAllowArrow = true;
                        }
                    }
                }
                // The reversed clip has ended (near jump-back). This clears the vignette, both
                // arrows and the flag, returns the status to rotatingRibbon and removes the clone.
                if (showedSecondAnimation && previousIsPlaying && !animGameObject.transform.FindChild("Plane_Group").animation.isPlaying)
                {
                    // Sets the tint straight to fully transparent, whatever point the one-second
                    // fade started by the jump-back has reached.
                    GameObject.Find("vignette_mask").renderer.material.SetColor("_TintColor", new Color(0, 0, 0, 0));
                    CommonVariables.PPTStatus = showStatus.rotatingRibbon;
                    showedSecondAnimation = false;
                    PQUtility.ToggleRenderers(GameObject.Find("Arrow_1"), false);
                    PQUtility.ToggleRenderers(GameObject.Find("Arrow_2"), false);
                    CommonVariables.isAllowArrow = false;
                    // Destroy takes effect only at the end of the frame, so the collider is
                    // removed at once and later hit tests in this frame no longer find the dying
                    // clone.
                    GameObject.DestroyImmediate(mCreateObjects.GetPlaneChild(animGameObject).gameObject.GetComponent("BoxCollider"));
                    Destroy(animGameObject);
                }

                // Still valid after the Destroy above, because the object survives until the frame
                // ends. The status is now rotatingRibbon, so the next frame skips this block.
                previousIsPlaying = animGameObject.transform.FindChild("Plane_Group").animation.isPlaying;
            }
            if (CommonVariables.PPTStatus == showStatus.playingAnim || CommonVariables.PPTStatus == showStatus.showingPlane || CommonVariables.PPTStatus == showStatus.combineState)
            {
                // iTween.Count reaching 0 means every tween on the clone itself has finished. Only
                // the iTween-based jump-outs set outFinish, so the clip-based near jump-out never
                // enters here.
                if (outFinish && iTween.Count(animGameObject) == 0)
                {
                    // BeforeJumpOutStatus chooses which source set to hide: the ribbon after a
                    // far-plane jump, or the wall set after a wall jump.
                    if (CommonVariables.BeforeJumpOutStatus == showStatus.rotatingRibbon)
                    {
                        PQUtility.ToggleRenderers(GameObject.Find("Plane_Assy"), false);
                    }
                    else
                    {
                        PQUtility.ToggleRenderers(GameObject.Find("Plane_Set_Wall"), false);
                    }

                    // Same settling as the clip branch above: record the landing position, enter
                    // showingPlane and show the arrows for the neighbours that exist.
                    jumpOutPosition = GameObject.Find("Plane_Near_Anim").transform.position;
                    CommonVariables.PPTStatus = showStatus.showingPlane;

                    if (CommonVariables.showingPlaneNum != 1)
                    {
                        if (CommonVariables.isFullScreen == "No" || (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio < 1f))
                        {
                            PQUtility.ToggleRenderers(GameObject.Find("Arrow_2"), true);
                            CommonVariables.isAllowArrow = true;
                        }
                    }
                    if (CommonVariables.showingPlaneNum != CommonVariables.picNumber)
                    {
                        if (CommonVariables.isFullScreen == "No" || (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio < 1f))
                        {
                            PQUtility.ToggleRenderers(GameObject.Find("Arrow_1"), true);
                            CommonVariables.isAllowArrow = true;
                        }
                    }

                    outFinish = false;
                }
            }
        }
	}

    /// <summary>
    /// Routes a tap according to the current status. The three ifs are not exclusive, but every
    /// jump call switches the status to playingAnim before returning, so a single tap starts at
    /// most one jump. In rotatingRibbon a near-plane hit wins over a far-plane hit, and any hit on
    /// GUI_Background or Smart_Crystal cancels the jump.
    /// </summary>
    public void ChangeStatusToShow(Vector2 fingerPos)
    {
        if (CommonVariables.PPTStatus == showStatus.rotatingRibbon)
        {
            // A null result means nothing was hit, as the checks below treat it.
            hitedObjectName = PQUtility.FindHitedGameObject(fingerPos, "Plane_Near", "Main Camera");
            string guiBackground = PQUtility.FindHitedGameObject(fingerPos, "GUI_Background", "bottom ui Camera");
            string crystalName = PQUtility.FindHitedGameObject(fingerPos, "Smart_Crystal", "SmartCrystal");
            if (hitedObjectName != null && guiBackground == null && crystalName==null)
            {
                CommonVariables.BeforeJumpOutStatus = showStatus.rotatingRibbon;
                NearPlaneJumpOutActions(hitedObjectName, 1f);
            }
            else
            {
                // Tried only when the near-plane test fails; the GUI and crystal results from
                // above are reused.
                hitedObjectName = PQUtility.FindHitedGameObject(fingerPos, "Plane_Far", "Main Camera");
                if (hitedObjectName != null && guiBackground == null && crystalName==null)
                {
                    CommonVariables.BeforeJumpOutStatus = showStatus.rotatingRibbon;
                    FarPlaneJumpOutActions(hitedObjectName);
                }
            }
        }
        if (CommonVariables.PPTStatus == showStatus.showingPlane && !mRemoteControl.IsMoveNext && !mRemoteControl.IsMovePre)
        {
            string jumpOutedPlane = PQUtility.FindHitedGameObject(fingerPos, "Plane_Anim", "Main Camera_for_Flyout plane");
            string guiName = PQUtility.FindHitedGameObject(fingerPos, "GUI", "bottom ui Camera");
            string guiBackground = PQUtility.FindHitedGameObject(fingerPos, "GUI_Background", "bottom ui Camera");
            // A tap on the showing clone itself is ignored. A tap anywhere else that is not on a
            // GUI-tagged object or the GUI background sends the plane back the way it came, with
            // the route chosen by BeforeJumpOutStatus.
            if (jumpOutedPlane != "Plane_Near_Anim")
            {
                if (guiName == null || GameObject.Find(guiName).tag != "GUI")
                    if (guiBackground == null)
                    {
                        if (CommonVariables.BeforeJumpOutStatus == showStatus.rotatingRibbon)
                        {
                            NearPlaneJumpBackActions(1f);
                        }
                        if (CommonVariables.BeforeJumpOutStatus == showStatus.combineState)
                        {
                            WallPlaneJumpBackActions(1f);
                        }

                    }
            }
        }
        // In combineState a tap on a wall plane jumps it out. BeforeJumpOutStatus records the wall
        // as the source so the jump-back and Update pick the wall paths.
        if (CommonVariables.PPTStatus == showStatus.combineState)//跳出墙壁图片
        {
            hitedObjectName = PQUtility.FindHitedGameObject(fingerPos, "Plane_Wall", "Main Camera");
            string guiBackground = PQUtility.FindHitedGameObject(fingerPos, "GUI_Background", "bottom ui Camera");
            string crystalName = PQUtility.FindHitedGameObject(fingerPos, "Smart_Crystal", "SmartCrystal");
            if (hitedObjectName != null && guiBackground == null && crystalName==null)
            {
                CommonVariables.BeforeJumpOutStatus = showStatus.combineState;
                WallPlaneJumpOutActions(hitedObjectName, 1f);
            }
        }
    }

    /// <summary>
    /// Plays Paint_Menu_Set at speed 0, which holds Paint_Menu at the clip's pose without advancing
    /// it. Called at the start of every jump-out.
    /// </summary>
    void paintSelectOut()
    {
        GameObject.Find("Paint_Menu").animation.Play("Paint_Menu_Set");
        GameObject.Find("Paint_Menu").animation["Paint_Menu_Set"].speed = 0;
    }

    /// <summary>
    /// Undoes paintSelectOut: it stops the clip, puts Paint_Menu and Select_SizeAndColor back at
    /// fixed local positions and clears both ControlComment flags. Both jump-backs call it.
    /// </summary>
    public void paintSelectBack()
    {
        GameObject.Find("Paint_Menu").animation.Stop();
        GameObject.Find("Paint_Menu").transform.localPosition = new Vector3(0.0f, -0.546038f, 0.0f);
        GameObject.Find("Select_SizeAndColor").transform.localPosition = new Vector3(0.0f, -13.34242f, 0.0f);
        mControlComment.IsSelectColorOut = false;
        mControlComment.IsStartPaintOut = false;
    }

    /// <summary>
    /// Wall jump-out, driven entirely by iTween, so Update's outFinish branch completes it. mSpeed
    /// divides every duration: 1 gives 1 s and 2 gives 0.5 s.
    /// </summary>
    public void WallPlaneJumpOutActions(string mObjectName,float mSpeed)
    {
        paintSelectOut();

        CommonVariables.PPTStatus = showStatus.playingAnim;
        hitedObjectName = mObjectName;
        CommonVariables.lastJumpOutObject = mObjectName;
        // Drops the first 11 characters and parses the rest; a non-numeric remainder makes
        // Convert.ToInt32 throw FormatException. Wall number 2 with pictureNoOnFirstPlane 5 gives
        // picture 6.
        string objectNum = mObjectName.Substring(11, (mObjectName.Length - 11));
        int texturenum = System.Convert.ToInt32(objectNum) + CommonVariables.pictureNoOnFirstPlane - 1;
        // Must be set before GenerateAnimObject, which uses it to decide which neighbour previews
        // to create and which textures they get.
        CommonVariables.showingPlaneNum = texturenum;
        GenerateAnimObject(mObjectName);
        Vector3 mOriginScale = mCreateObjects.GetPlaneChild(animGameObject).localScale;
       
        // Fits the plane to the aspect ratio showRatio, keeping the prefab's x scale as the longer
        // side. With x at 1.6, a ratio of 1.5 gives y ≈ 1.067; a ratio of 0.75 gives y 1.6 and x
        // 1.2.
        if (CommonVariables.showRatio > 1f)
        {
            mOriginScale.y = mOriginScale.x / CommonVariables.showRatio;
        }
        else
        {
            mOriginScale.y = mOriginScale.x;
            mOriginScale.x = mOriginScale.y * CommonVariables.showRatio;
        }
        mCreateObjects.GetPlaneChild(animGameObject).localScale = mOriginScale;
        mCreateObjects.GetPlaneChild(animGameObject).renderer.material.mainTexture = CommonVariables.LoadedTexture[texturenum];
        
        iTween.FadeTo(GameObject.Find("vignette_mask"),iTween.Hash("alpha",0.7f,"namedcolorvalue","_TintColor","time",1f/mSpeed));
        // The plane child moves to the same fixed local offset at which GenerateAnimObject places
        // the preview children, so the shown plane lines up with its neighbours.
        iTween.MoveTo(mCreateObjects.GetPlaneChild(animGameObject).gameObject, iTween.Hash("position", new Vector3(0.0f, 0.346f, 0.949f), "islocal", true, "time", 1f / mSpeed));
        iTween.MoveTo(animGameObject, iTween.Hash("position", CommonVariables.jumpOutPosition, "islocal", true, "time", 1f / mSpeed));
        iTween.RotateTo(animGameObject, iTween.Hash("rotation", Vector3.zero, "islocal", true, "time", 1f / mSpeed));
        iTween.RotateTo(mCreateObjects.GetPlaneChild(animGameObject).gameObject, iTween.Hash("rotation", CommonVariables.jumpOutRotation, "islocal", true, "time", 1f / mSpeed));
        // In full screen with a wide picture, the plane grows to 1.65 tall and 1.65 × showRatio
        // wide; the jump-backs shrink it back to 1.6 wide.
        if (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio > 1f)
        {
            iTween.ScaleTo(mCreateObjects.GetPlaneChild(AnimGameObject).gameObject, new Vector3(1.65f * CommonVariables.showRatio, 1.65f, 1f), 1f / mSpeed);
        }
        outFinish = true;
    }
    /// <summary>
    /// Reverses the wall jump. It clears the drawn lines and previews and re-shows the wall set,
    /// but keeps the original plane hidden while the clone, reparented under Plane_Set_Wall, tweens
    /// back to that plane's local pose. hitedObjectName must still name the wall plane that jumped
    /// out.
    /// </summary>
    public void WallPlaneJumpBackActions(float mSpeed)
    {
        paintSelectBack();

        CommonVariables.PPTStatus = showStatus.playingAnim;
        CommonVariables.isComment = false;
        // Drawn lines are found by the names Draw_Line_1 to Draw_Line_N, so drawLineObjectNumber
        // must match the lines that exist; it is reset to 0 afterwards.
        for (int n = 1; n <= CommonVariables.drawLineObjectNumber; n++)
        {
            GameObject.DestroyImmediate(GameObject.Find("Draw_Line_" + n));
        }
        CommonVariables.drawLineObjectNumber = 0;
        DestoryPreAndNextPlane();
        PQUtility.ToggleRenderers(GameObject.Find("Plane_Set_Wall"), true);
        PQUtility.ToggleRenderers(GameObject.Find(hitedObjectName), false);
        iTween.FadeTo(GameObject.Find("vignette_mask"), iTween.Hash("alpha", 0, "namedcolorvalue", "_TintColor", "time", 1f / mSpeed));
        Transform mWallPlane = GameObject.Find(hitedObjectName).transform;
        Transform mPlaneGroup = mCreateObjects.GetPlaneChild(GameObject.Find(hitedObjectName));
        animGameObject.transform.parent = GameObject.Find("Plane_Set_Wall").transform;
        PQUtility.ToggleRenderers(GameObject.Find("Arrow_1"), false);
        PQUtility.ToggleRenderers(GameObject.Find("Arrow_2"), false);
        iTween.MoveTo(mCreateObjects.GetPlaneChild(animGameObject).gameObject, iTween.Hash("position", mPlaneGroup.localPosition, "islocal", true, "time", 1f / mSpeed));
        // When this move completes, iTween sends the JumpBack_Itween message to Plane_Assy rather
        // than to the clone, and that call finishes the return.
        iTween.MoveTo(animGameObject, iTween.Hash("position", mWallPlane.localPosition, "islocal", true, "oncomplete", "JumpBack_Itween", "oncompletetarget", GameObject.Find("Plane_Assy"), "time", 1f / mSpeed));
        iTween.RotateTo(animGameObject, iTween.Hash("rotation", mWallPlane.localRotation.eulerAngles, "islocal", true, "time", 1f / mSpeed));
        iTween.RotateTo(mCreateObjects.GetPlaneChild(animGameObject).gameObject, iTween.Hash("rotation", mPlaneGroup.localRotation.eulerAngles, "islocal", true, "time", 1f / mSpeed));
        if (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio > 1f)
        {
            iTween.ScaleTo(mCreateObjects.GetPlaneChild(AnimGameObject).gameObject, new Vector3(1.6f, 1.6f / CommonVariables.showRatio, 1f), 1f / mSpeed);
        }       
    }
    /// <summary>
    /// Finishes the wall return: it re-shows the original plane, forces the vignette fully
    /// transparent, goes back to combineState and removes the clone, dropping its collider first as
    /// in Update.
    /// </summary>
    void JumpBack_Itween()
    {
        PQUtility.ToggleRenderers(GameObject.Find(hitedObjectName), true);
        GameObject.Find("vignette_mask").renderer.material.SetColor("_TintColor", new Color(0, 0, 0, 0));
        CommonVariables.PPTStatus = showStatus.combineState;
        CommonVariables.isAllowArrow = false;
        GameObject.DestroyImmediate(mCreateObjects.GetPlaneChild(animGameObject).gameObject.GetComponent("BoxCollider"));
        Destroy(animGameObject);
    }
    /// <summary>
    /// Near jump-out, driven by the PlaneAnim_2 clip on the clone's Plane_Group child; Update sees
    /// the clip stop and enters showingPlane.
    /// </summary>
    public void NearPlaneJumpOutActions(string mObjectName, float mSpeed)
    {
        paintSelectOut();

        string objectNum = mObjectName.Substring(11, (mObjectName.Length - 11));
        // The slot number parsed from the name is looked up in picNumOnNearPlane to get the
        // picture number.
        int texturenum = CommonVariables.picNumOnNearPlane[System.Convert.ToInt32(objectNum)];
        CommonVariables.showingPlaneNum = texturenum;
        GenerateAnimObject(mObjectName);
        Vector3 mOriginScale = mCreateObjects.GetPlaneChild(animGameObject).localScale;
        if (CommonVariables.showRatio > 1f)
        {
            mOriginScale.y = mOriginScale.x / CommonVariables.showRatio;
        }
        else
        {
            mOriginScale.y = mOriginScale.x;
            mOriginScale.x = mOriginScale.y * CommonVariables.showRatio;
        }
        mCreateObjects.GetPlaneChild(animGameObject).localScale = mOriginScale;
        mCreateObjects.GetPlaneChild(animGameObject).renderer.material.mainTexture = CommonVariables.LoadedTexture[texturenum];
        CommonVariables.PPTStatus = showStatus.playingAnim;
        iTween.FadeTo(GameObject.Find("vignette_mask"), iTween.Hash("alpha", 0.7f, "namedcolorvalue", "_TintColor", "time", 1));

        // The negated angle, in degrees, of asin(x / nearCircleRadius). A plane at x equal to half
        // the radius gives −30. The ratio must stay within −1 to 1 for Asin to return a number.
        float mAngle = -360 * (Mathf.Asin(animTransform.position.x / mCreateObjects.nearCircleRadius)) / (2 * Mathf.PI);
        if (mAngle > 0)
            mRotateTouch.RotateDirection = true;
        else
            mRotateTouch.RotateDirection = false;
        // Parenting to Plane_Assy makes the clone ride along while the ribbon turns by mAngle. The
        // turn lasts the clip's length divided by mSpeed, so the turn and the clip end together.
        animGameObject.transform.parent = GameObject.Find("Plane_Assy").transform;
        iTween.RotateTo(rotatedObject, iTween.Hash("rotation", rotatedObject.transform.rotation.eulerAngles + new Vector3(0, mAngle, 0), "easetype", iTween.EaseType.easeOutSine, "time", animGameObject.transform.FindChild("Plane_Group").animation["PlaneAnim_2"].length / mSpeed));
        if (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio > 1f)
        {
            iTween.ScaleTo(mCreateObjects.GetPlaneChild(AnimGameObject).gameObject, new Vector3(1.65f * CommonVariables.showRatio, 1.65f, 1), animGameObject.transform.FindChild("Plane_Group").animation["PlaneAnim_2"].length / mSpeed);
        }
        // The clip speed matches the divisor used for the turn and scale durations above.
        animGameObject.transform.FindChild("Plane_Group").animation["PlaneAnim_2"].speed = mSpeed;
        animGameObject.transform.FindChild("Plane_Group").animation.Play("PlaneAnim_2");
        mRotateTouch.MainSpeed = 0;
    }
    /// <summary>
    /// Plays PlaneAnim_2 backwards at −mSpeed and sets showedSecondAnimation, so Update treats the
    /// clip's stop as the return and cleans up the clone.
    /// </summary>
    public void NearPlaneJumpBackActions(float mSpeed)
    {
        paintSelectBack();

        CommonVariables.isComment = false;
        for (int n = 1; n <= CommonVariables.drawLineObjectNumber; n++)
        {
            GameObject.DestroyImmediate(GameObject.Find("Draw_Line_" + n));
        }
        CommonVariables.drawLineObjectNumber = 0;
        DestoryPreAndNextPlane();
        PQUtility.ToggleRenderers(GameObject.Find("Plane_Assy"), true);
        iTween.FadeTo(GameObject.Find("vignette_mask"), iTween.Hash("alpha", 0, "namedcolorvalue", "_TintColor", "time", 1));
        animGameObject.transform.FindChild("Plane_Group").animation["PlaneAnim_2"].speed = -1f * mSpeed;
        // Starting at the clip's length lets the negative speed run it from end to start; at time
        // 0 the reversed clip would have nothing to play.
        animGameObject.transform.FindChild("Plane_Group").animation["PlaneAnim_2"].time = animGameObject.transform.FindChild("Plane_Group").animation["PlaneAnim_2"].length;
        if (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio > 1f)
        {
            iTween.ScaleTo(mCreateObjects.GetPlaneChild(AnimGameObject).gameObject, new Vector3(1.6f, 1.6f / CommonVariables.showRatio, 1), animGameObject.transform.FindChild("Plane_Group").animation["PlaneAnim_2"].length / mSpeed);
        }
        animGameObject.transform.FindChild("Plane_Group").animation.Play("PlaneAnim_2");
        CommonVariables.PPTStatus = showStatus.playingAnim;
        showedSecondAnimation = true;
    }

    /// <summary>
    /// Far jump-out: turns the ribbon so the tapped picture's near-ring angle faces front while
    /// iTween flies the clone out. Every duration is a fixed 1 s, and outFinish hands completion to
    /// Update.
    /// </summary>
    public void FarPlaneJumpOutActions(string mObjectName)
    {
        paintSelectOut();

        // Ten characters are dropped here, against eleven for near and wall names; the slot number
        // then indexes picNumOnFarPlane.
        string objectNum = mObjectName.Substring(10, (mObjectName.Length - 10));
        int texturenum = CommonVariables.picNumOnFarPlane[System.Convert.ToInt32(objectNum)];
        CommonVariables.showingPlaneNum = texturenum;
        GenerateAnimObject(mObjectName);
        Vector3 mOriginScale = mCreateObjects.GetPlaneChild(animGameObject).localScale;
        if (CommonVariables.showRatio > 1f)
        {
            mOriginScale.y = mOriginScale.x / CommonVariables.showRatio;
        }
        else
        {
            mOriginScale.y = mOriginScale.x;
            mOriginScale.x = mOriginScale.y * CommonVariables.showRatio;
        }
        mCreateObjects.GetPlaneChild(animGameObject).localScale = mOriginScale;
        mCreateObjects.GetPlaneChild(animGameObject).gameObject.renderer.material.mainTexture = CommonVariables.LoadedTexture[texturenum];
        CommonVariables.PPTStatus = showStatus.playingAnim;

        // mMidOutAngle is the yaw, in degrees, of near slot 1's picture; averageAngleNear is in
        // radians, hence the factor of 360 / 2π.
        int nearMidPic = CommonVariables.picNumOnNearPlane[1];
        float mMidOutAngle = (nearMidPic - 1) * CommonVariables.averageAngleNear* 360 / (2 * Mathf.PI);
        float currentAngle = rotatedObject.transform.rotation.eulerAngles.y;
        // Moves currentAngle into the 360° window centred on mMidOutAngle. Example: with
        // averageAngleNear 0.5 and nearMidPic 4, the midpoint is about 85.9, so a yaw of 300
        // (above 265.9) becomes −60.
        if (currentAngle > mMidOutAngle + 180)
        {
            currentAngle = currentAngle - 360;
        }
        while ((currentAngle + 180) < mMidOutAngle)
        {
            currentAngle = currentAngle + 360;
        }

        // The signed turn to the picture's angle. Continuing the example, picture 5 sits at 4 ×
        // 0.5 rad ≈ 114.6°, and 114.6 − (−60) = 174.6, which is positive, so RotateDirection
        // becomes true.
        float mAngle = (texturenum - 1) * CommonVariables.averageAngleNear * 360 / (2 * Mathf.PI) - currentAngle;
        if (mAngle > 0)
        {
            mRotateTouch.RotateDirection = true;
        }
        else
        {
            mRotateTouch.RotateDirection = false;
        }
        // RotateAdd turns relative to the current rotation, so the window shift above only changes
        // the size and direction of the turn, never its end point modulo 360.
        iTween.RotateAdd(rotatedObject, iTween.Hash("amount", new Vector3(0, mAngle, 0), "easetype", iTween.EaseType.linear, "time", 1f));
        iTween.FadeTo(GameObject.Find("vignette_mask"), iTween.Hash("alpha", 0.7f, "namedcolorvalue", "_TintColor", "time", 1));
        iTween.MoveTo(mCreateObjects.GetPlaneChild(animGameObject).gameObject, iTween.Hash("position", new Vector3(0.0f, 0.346f, 0.949f), "islocal", true, "time", 1));
        iTween.MoveTo(animGameObject, iTween.Hash("position", CommonVariables.jumpOutPosition, "islocal", true, "time", 1));
        iTween.RotateTo(animGameObject, iTween.Hash("rotation", Vector3.zero, "islocal", true, "time", 1));
        iTween.RotateTo(mCreateObjects.GetPlaneChild(animGameObject).gameObject, iTween.Hash("rotation", CommonVariables.jumpOutRotation, "islocal", true, "time", 1));
        if (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio > 1f)
        {
            iTween.ScaleTo(mCreateObjects.GetPlaneChild(AnimGameObject).gameObject, new Vector3(1.65f * CommonVariables.showRatio, 1.65f, 1), 1);
        }
        mRotateTouch.MainSpeed = 0;
        outFinish = true;
    }
    /// <summary>
    /// Hides the tapped plane and places a clone at its world pose. Where neighbours exist, it also
    /// creates the previews Plane_Near_Anim_Pre, 2 units along +x from
    /// CommonVariables.jumpOutPosition with picture showingPlaneNum − 1, and Plane_Near_Anim_Next,
    /// 2 units along −x with picture showingPlaneNum + 1. Callers must set showingPlaneNum first.
    /// </summary>
    void GenerateAnimObject(string mObjectName)
    {
        animTransform = GameObject.Find(mObjectName).transform;
        PQUtility.ToggleRenderers(GameObject.Find(mObjectName), false);
        animGameObject = (GameObject)Instantiate(planePrefab, animTransform.position, animTransform.rotation);
        animGameObject.name = "Plane_Near_Anim";
        animGameObject.tag = "Plane_Anim";
        // The clone, each preview and their plane children all go on layer 8, and each plane child
        // gets a BoxCollider, which the clean-up paths remove before destroying the object.
        animGameObject.layer = 8;
        mCreateObjects.GetPlaneChild(animGameObject).gameObject.layer = 8;
        mCreateObjects.GetPlaneChild(animGameObject).gameObject.AddComponent("BoxCollider");
        Vector3 mPosition;
        GameObject mAnimObject = null;
        if (CommonVariables.showingPlaneNum != 1)
        {
            mPosition = new Vector3(CommonVariables.jumpOutPosition.x + 2f, CommonVariables.jumpOutPosition.y, CommonVariables.jumpOutPosition.z);
            mAnimObject = (GameObject)Instantiate(planePrefab, mPosition, Quaternion.Euler(Vector3.zero));
            mAnimObject.name = "Plane_Near_Anim_Pre";
            mAnimObject.tag = "Plane_Anim";
            mAnimObject.layer = 8;
            mCreateObjects.GetPlaneChild(mAnimObject).localPosition = new Vector3(0.0f, 0.346f, 0.949f);
            mCreateObjects.GetPlaneChild(mAnimObject).localRotation = Quaternion.Euler(CommonVariables.jumpOutRotation);
            mCreateObjects.GetPlaneChild(mAnimObject).gameObject.layer = 8;
            mCreateObjects.GetPlaneChild(mAnimObject).gameObject.AddComponent("BoxCollider");
            // Previews skip the animation and take their final shape directly: the full-screen
            // size for wide pictures, otherwise the same aspect fit the jump-outs apply.
            if (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio > 1f)
            {
                mCreateObjects.GetPlaneChild(mAnimObject).localScale = new Vector3(1.65f * CommonVariables.showRatio, 1.65f, 1f);
            }
            else
            {
                Vector3 mOriginScale = mCreateObjects.GetPlaneChild(mAnimObject).localScale;
                if (CommonVariables.showRatio > 1f)
                {
                    mOriginScale.y = mOriginScale.x / CommonVariables.showRatio;
                }
                else
                {
                    mOriginScale.y = mOriginScale.x;
                    mOriginScale.x = mOriginScale.y * CommonVariables.showRatio;
                }
                mCreateObjects.GetPlaneChild(mAnimObject).localScale = mOriginScale;
            }
            // The texture index is one below the shown picture's index into LoadedTexture, the
            // same array that supplies the shown plane's texture.
            mCreateObjects.GetPlaneChild(mAnimObject).gameObject.renderer.material.mainTexture = CommonVariables.LoadedTexture[CommonVariables.showingPlaneNum - 1];
        }
        if (CommonVariables.showingPlaneNum != CommonVariables.picNumber)
        {
            mPosition = new Vector3(CommonVariables.jumpOutPosition.x - 2f, CommonVariables.jumpOutPosition.y, CommonVariables.jumpOutPosition.z);
            mAnimObject = (GameObject)Instantiate(planePrefab, mPosition, Quaternion.Euler(Vector3.zero));
            mAnimObject.name = "Plane_Near_Anim_Next";
            mAnimObject.tag = "Plane_Anim";
            mAnimObject.layer = 8;
            mCreateObjects.GetPlaneChild(mAnimObject).localPosition = new Vector3(0.0f, 0.346f, 0.949f);
            mCreateObjects.GetPlaneChild(mAnimObject).localRotation = Quaternion.Euler(CommonVariables.jumpOutRotation);
            mCreateObjects.GetPlaneChild(mAnimObject).gameObject.layer = 8;
            mCreateObjects.GetPlaneChild(mAnimObject).gameObject.AddComponent("BoxCollider");
            if (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio > 1f)
            {
                mCreateObjects.GetPlaneChild(mAnimObject).localScale = new Vector3(1.65f * CommonVariables.showRatio, 1.65f, 1f);
            }
            else
            {
                Vector3 mOriginScale = mCreateObjects.GetPlaneChild(mAnimObject).localScale;
                if (CommonVariables.showRatio > 1f)
                {
                    mOriginScale.y = mOriginScale.x / CommonVariables.showRatio;
                }
                else
                {
                    mOriginScale.y = mOriginScale.x;
                    mOriginScale.x = mOriginScale.y * CommonVariables.showRatio;
                }
                mCreateObjects.GetPlaneChild(mAnimObject).localScale = mOriginScale;
            }
            mCreateObjects.GetPlaneChild(mAnimObject).gameObject.renderer.material.mainTexture = CommonVariables.LoadedTexture[CommonVariables.showingPlaneNum + 1];
        }
    }

    /// <summary>
    /// Uses the same first/last tests as GenerateAnimObject, so showingPlaneNum must still name the
    /// picture whose previews were created; otherwise the wrong set of names is searched.
    /// </summary>
    void DestoryPreAndNextPlane()
    {
        if (CommonVariables.showingPlaneNum != 1)
        {
            GameObject.DestroyImmediate(mCreateObjects.GetPlaneChild(GameObject.Find("Plane_Near_Anim_Pre")).gameObject.GetComponent("BoxCollider"));
            Destroy(GameObject.Find("Plane_Near_Anim_Pre"));
        }
        if (CommonVariables.showingPlaneNum != CommonVariables.picNumber)
        {
            GameObject.DestroyImmediate(mCreateObjects.GetPlaneChild(GameObject.Find("Plane_Near_Anim_Next")).gameObject.GetComponent("BoxCollider"));
            Destroy(GameObject.Find("Plane_Near_Anim_Next"));
        }
    }


    /// <summary>
    /// Plays Plane_Prefab_FadeOut_Animation on every child of Plane_Set_Near and Plane_Set_Far:
    /// forward when isFade is true, otherwise backwards from the clip's end. Every child must carry
    /// that clip.
    /// </summary>
    void PlayFadeAnimation(bool isFade)
    {
        GameObject mSetFar = GameObject.Find("Plane_Set_Far");
        GameObject mSetNear = GameObject.Find("Plane_Set_Near");
        GameObject mChild;
        // play 3D AR fade-in out animation
        for (int i = 0; i < mSetNear.transform.childCount; i++)
        {
            mChild = mSetNear.transform.GetChild(i).gameObject;

            if (isFade)
            {
                mChild.animation["Plane_Prefab_FadeOut_Animation"].speed = 1;
                mChild.animation.Play("Plane_Prefab_FadeOut_Animation");
            }
            else
            {
                // The same end-time setup as in NearPlaneJumpBackActions, which reversed playback
                // needs.
                mChild.animation["Plane_Prefab_FadeOut_Animation"].speed = -1;
                mChild.animation["Plane_Prefab_FadeOut_Animation"].time = mChild.animation["Plane_Prefab_FadeOut_Animation"].length;
                mChild.animation.Play("Plane_Prefab_FadeOut_Animation");
            }
        }
        for (int i = 0; i < mSetFar.transform.childCount; i++)
        {
            mChild = mSetFar.transform.GetChild(i).gameObject;

            if (isFade)
            {
                mChild.animation["Plane_Prefab_FadeOut_Animation"].speed = 1;
                mChild.animation.Play("Plane_Prefab_FadeOut_Animation");
            }
            else
            {
                // The far set repeats the near set's logic, so both rings fade together.
                mChild.animation["Plane_Prefab_FadeOut_Animation"].speed = -1;
                mChild.animation["Plane_Prefab_FadeOut_Animation"].time = mChild.animation["Plane_Prefab_FadeOut_Animation"].length;
                mChild.animation.Play("Plane_Prefab_FadeOut_Animation");
            }
        }
    }
}
