/*
 * Turns remote-control flags, which are set in CommonVariables outside this class, into page
 * sweeps, ring rotations and jump-out/jump-back transitions. Update polls the flags each frame and
 * clears each one once it is handled. SweepToPrePage and SweepToNextPage start a three-plane slide
 * and raise isMovePre or isMoveNext. Later frames in Update wait for that slide's animation to
 * end, then recycle or destroy the outgoing plane. The planes' roles are held only in their names
 * and in the shared m*AnimGameObject fields, so the sweep and its completion step must stay
 * paired.
 */
using UnityEngine;

//遥控器操作的工具类
public class RemoteControlActions : MonoBehaviour
{
    /// <summary>
    /// Prefab cloned when a sweep starts at either end of the deck and the plane for the
    /// neighbouring slot does not exist yet.
    /// </summary>
    public GameObject planePrefab;
    /// <summary>
    /// The "Plane_Assy" ring found in Start. Every tween-gated command checks iTween.Count on it,
    /// and all rotations, including those after a sweep in ribbon mode, are added to it.
    /// </summary>
    GameObject rotatedObject;
    ShowingPlaneTouch mShowTouch;
    CreateObjects mCreateObjects;
    RotatingRibbonTouch mRotateTouch;
    ZoomingStateTouch mZoomTouch;
    ControlComment mControlComment;
    ChangeShape mChangeShape;
    /// <summary>
    /// Outgoing plane of the running sweep. Update reads its Plane_Group animation to detect the
    /// end of the sweep, so it must not be null while isMovePre or isMoveNext is true.
    /// </summary>
    GameObject mAnimGameObject;
    GameObject mPreAnimGameObject;
    GameObject mNextAnimGameObject;
    Vector3 tmpPosition;
    /// <summary>
    /// True from the start of a sweep until Update's completion step runs. While either flag is
    /// set, page and jump-back commands stay pending.
    /// </summary>
    bool isMovePre;
    bool isMoveNext;
    /// <summary>
    /// showingPlaneNum as it was before the sweep changed it. The completion step uses it to pick
    /// textures and to decide whether the outgoing plane is recycled.
    /// </summary>
    int saveShowingPlaneNumber;

    /// <summary>
    /// Exposes the in-progress flag so other components can read or clear it; clearing it skips the
    /// completion step for the running sweep.
    /// </summary>
    public bool IsMovePre {
        get { return isMovePre; }
        set { isMovePre = value; }
    }

    public bool IsMoveNext {
        get { return isMoveNext; }
        set { isMoveNext = value; }
    }

    // Use this for initialization
    void Start ()
    {
        // Caches the ring and the sibling components on this GameObject. Update dereferences these
        // fields without checks, so "Plane_Assy" and the components must exist when Start runs.
        isMovePre = false;
        isMoveNext = false;
        rotatedObject = GameObject.Find ("Plane_Assy");
        mShowTouch = transform.GetComponent <ShowingPlaneTouch> ();
        mCreateObjects = transform.GetComponent <CreateObjects> ();
        mRotateTouch = transform.GetComponent <RotatingRibbonTouch> ();
        mChangeShape = transform.GetComponent <ChangeShape> ();
        mZoomTouch = transform.GetComponent <ZoomingStateTouch> ();
        mControlComment = transform.GetComponent <ControlComment> ();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // A flag that fails its gate is not cleared, so the command stays pending and runs on a
        // later frame once the slide or tween has finished.
        if (CommonVariables.isRemoteControlUpdate)
        {
            // A previous-page press is consumed even at picture 1, where nothing moves. The press
            // is dropped rather than queued.
            if (CommonVariables.isRemoteControlPrePage && !isMovePre && !isMoveNext)   //遥控器上翻页
            {
                if (CommonVariables.showingPlaneNum != 1)
                {
                    SweepToPrePage();
                }
                // The flag is cleared even when no sweep starts; the same holds for next-page at
                // picNumber.
                CommonVariables.isRemoteControlPrePage = false;
            }

            if (CommonVariables.isRemoteControlNextPage && !isMovePre && !isMoveNext)   //遥控器下翻页
            {
                if (CommonVariables.showingPlaneNum != CommonVariables.picNumber)
                {
                    SweepToNextPage();
                }
                CommonVariables.isRemoteControlNextPage = false;
            }

            // Jump-out waits until no iTween is running on the ring. Which jump is used follows
            // BeforeJumpOutStatus, not the current PPTStatus.
            if (CommonVariables.isRemoteControlJumpOut && iTween.Count(rotatedObject) == 0)  //遥控器跳出
            {
                if (CommonVariables.BeforeJumpOutStatus == showStatus.rotatingRibbon)   //跳出到环状形态，此时操作为近景图片跳到远景图片
                {
                    //取屏幕指定位置指向的近景图片
                    string tmpHitedObjectName = PQUtility.FindHitedGameObject(new Vector2(Screen.width / 2, Screen.height / 2.5f), "Plane_Near", "Main Camera");
                    // If the first ray at (width/2, height/2.5) hits no near plane, a second ray
                    // is cast at 0.9 of the screen width. If that also misses, the null name is
                    // passed on.
                    if (tmpHitedObjectName == null)
                    {
                        tmpHitedObjectName = PQUtility.FindHitedGameObject(new Vector2(Screen.width / 2 + 0.4f * Screen.width, Screen.height / 2.5f), "Plane_Near", "Main Camera");
                    }
                    mShowTouch.NearPlaneJumpOutActions(tmpHitedObjectName, 2.0f);  //从近景图片跳出
                }

                if (CommonVariables.BeforeJumpOutStatus == showStatus.combineState) //跳出到组合形态，此时操作为远景图片跳到近景图片
                {
                    if (CommonVariables.lastJumpOutObject == null)
                    {
                        // Without a recorded jump-out object, the first wall panel, which shows the
                        // first picture of the set, is used.
                        CommonVariables.lastJumpOutObject = "Plane_Wall_1";
                    }
                    mShowTouch.WallPlaneJumpOutActions(CommonVariables.lastJumpOutObject, 2.0f);   //从远景图跳出
                }
                CommonVariables.isRemoteControlJumpOut = false;
            }

            if (CommonVariables.isRemoteControlJumpBack && !isMovePre && !isMoveNext)  //遥控器跳回
            {
                if (CommonVariables.BeforeJumpOutStatus == showStatus.rotatingRibbon)
                {
                    mShowTouch.NearPlaneJumpBackActions(3.0f);
                }

                if (CommonVariables.BeforeJumpOutStatus == showStatus.combineState)
                {
                    mShowTouch.WallPlaneJumpBackActions(2.0f);
                }
                CommonVariables.isRemoteControlJumpBack = false;
            }

            // Each press adds 30° about Y over 0.5 s. Positive turns set RotateDirection true and
            // negative turns set it false, the same pairing the sweeps and
            // RotatedToEnd/RotatedToBegin use.
            if (CommonVariables.isRemoteControlRotateLeft && iTween.Count(rotatedObject) == 0)  //遥控器顺时针旋转
            {
                mRotateTouch.RotateDirection = true;
                iTween.RotateAdd(rotatedObject, iTween.Hash("amount", new Vector3(0.0f, 30.0f, 0.0f), "easetype", iTween.EaseType.easeInOutQuad, "time", 0.5f));
                CommonVariables.isRemoteControlRotateLeft = false;
            }

            if (CommonVariables.isRemoteControlRotateRight && iTween.Count(rotatedObject) == 0) //遥控器逆时针旋转
            {
                mRotateTouch.RotateDirection = false;
                iTween.RotateAdd(rotatedObject, iTween.Hash("amount", new Vector3(0.0f, -30.0f, 0.0f), "easetype", iTween.EaseType.easeInOutQuad, "time", 0.5f));
                CommonVariables.isRemoteControlRotateRight = false;
            }

            // The jump-to-begin and jump-to-end commands share the tween gate with rotation, so a
            // press during a running turn waits for it to finish.
            if (CommonVariables.isRemoteControlToBegin && iTween.Count(rotatedObject) == 0) //遥控器回到最开始
            {
                RotatedToBegin();
                CommonVariables.isRemoteControlToBegin = false;
            }

            if (CommonVariables.isRemoteControlToEnd && iTween.Count(rotatedObject) == 0)   //遥控器转到最后
            {
                RotatedToEnd();
                CommonVariables.isRemoteControlToEnd = false;
            }

            //动画播放完毕后的回调
            if (CommonVariables.PPTStatus == showStatus.showingPlane && isMovePre && !mAnimGameObject.transform.FindChild("Plane_Group").animation.isPlaying)
            {
                //把前一张图片的位置与动画物体的位置对调
                if (saveShowingPlaneNumber >= 3)
                {
                    // With save ≥ 3 a picture two before the old one exists, so the old current
                    // plane is reused. Its child pose is reset, it is moved +2 on x into the
                    // previous slot and it gets texture save−2. For example, save=5 leaves 4
                    // showing, previous 3 and next 5.
                    Vector3 tmpAnimPosition = mAnimGameObject.transform.position;
                    mCreateObjects.GetPlaneChild(mAnimGameObject).localPosition = new Vector3(0.0f, 0.346f, 0.949f);
                    mCreateObjects.GetPlaneChild(mAnimGameObject).localRotation = Quaternion.Euler(new Vector3(-9.563f, 0.0f, 0.0f));
                    // The +2 x offset matches the offset at which SweepToNextPage creates the
                    // previous plane, relative to jumpOutPosition.
                    mAnimGameObject.transform.position = tmpAnimPosition + new Vector3(2.0f, 0.0f, 0.0f);
                    if (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio > 1)
                    {
                        mCreateObjects.GetPlaneChild(mAnimGameObject).localScale = new Vector3(1.65f * CommonVariables.showRatio, 1.65f, 1.0f);
                    }
                    // LoadedTexture is indexed directly by picture number here and in the sweeps,
                    // the same way showingPlaneNum selects the current picture.
                    mCreateObjects.GetPlaneChild(mAnimGameObject).renderer.material.mainTexture = CommonVariables.LoadedTexture[saveShowingPlaneNumber - 2];

                    //把后一张图片的贴图换掉
                    mCreateObjects.GetPlaneChild(mNextAnimGameObject).renderer.material.mainTexture = CommonVariables.LoadedTexture[saveShowingPlaneNumber];

                    //显示左右箭头
                    if (CommonVariables.isFullScreen == "No" || (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio < 1))  //全屏模式时不给显示箭头
                    {
                        PQUtility.ToggleRenderers(GameObject.Find("Arrow_2"), true);
                    }
                }
                else
                {
                    // Reached only for save = 2, because the sweep never starts at picture 1. No
                    // picture 0 exists, so the plane is removed. Its collider goes immediately,
                    // while Destroy removes the object only at the end of the frame.
                    DestroyImmediate(mCreateObjects.GetPlaneChild(mAnimGameObject).gameObject.GetComponent("BoxCollider"));
                    Destroy(mAnimGameObject);
                }
                // Arrows are shown only when not full screen, or full screen with showRatio < 1.
                // This same condition appears at every arrow toggle in Update.
                if (CommonVariables.isFullScreen == "No" || (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio < 1))  //全屏模式下箭头不予显示
                {
                    PQUtility.ToggleRenderers(GameObject.Find("Arrow_1"), true);
                }
                isMovePre = false;
            }

            // Mirror of the previous-page completion step, with the slots, the offset sign and the
            // texture offsets reversed.
            if (CommonVariables.PPTStatus == showStatus.showingPlane && isMoveNext && !mAnimGameObject.transform.FindChild("Plane_Group").animation.isPlaying)
            {
                //把后一张图片的位置与动画物体的位置对调
                if (saveShowingPlaneNumber <= CommonVariables.picNumber - 2)
                {
                    // With save ≤ picNumber−2 a picture two after the old one exists. The old
                    // plane moves −2 on x into the next slot and gets texture save+2, and the
                    // previous slot gets texture save. For example, save=5 leaves previous 5,
                    // current 6 and next 7.
                    Vector3 tmpAnimPosition = mAnimGameObject.transform.position;
                    mCreateObjects.GetPlaneChild(mAnimGameObject).localPosition = new Vector3(0.0f, 0.346f, 0.949f);
                    mCreateObjects.GetPlaneChild(mAnimGameObject).localRotation = Quaternion.Euler(new Vector3(-9.563f, 0.0f, 0.0f));
                    mAnimGameObject.transform.position = tmpAnimPosition + new Vector3(-2.0f, 0.0f, 0.0f);
                    if (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio > 1)
                    {
                        mCreateObjects.GetPlaneChild(mAnimGameObject).localScale = new Vector3(1.65f * CommonVariables.showRatio, 1.65f, 1.0f);  //全屏模式时的近景图缩放因子
                    }
                    mCreateObjects.GetPlaneChild(mAnimGameObject).renderer.material.mainTexture = CommonVariables.LoadedTexture[saveShowingPlaneNumber + 2];

                    //把前一张图片的贴图换掉
                    mCreateObjects.GetPlaneChild(mPreAnimGameObject).renderer.material.mainTexture = CommonVariables.LoadedTexture[saveShowingPlaneNumber];

                    //显示左右箭头
                    if (CommonVariables.isFullScreen == "No" || (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio < 1))        //全屏模式下不显示箭头
                    {
                        PQUtility.ToggleRenderers(GameObject.Find("Arrow_1"), true);
                        CommonVariables.isAllowArrow = true;
                    }

                }
                else
                {
                    // Reached when save = picNumber−1, since no sweep starts at the last picture.
                    // No picture follows the new current one, so the plane is dropped.
                    DestroyImmediate(mCreateObjects.GetPlaneChild(mAnimGameObject).gameObject.GetComponent("BoxCollider"));
                    Destroy(mAnimGameObject);
                }
                if (CommonVariables.isFullScreen == "No" || (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio < 1))       //全屏模式下不显示箭头
                {
                    PQUtility.ToggleRenderers(GameObject.Find("Arrow_2"), true);
                    CommonVariables.isAllowArrow = true;
                }
                isMoveNext = false;
            }

        }
	}

    /// <summary>
    /// Slides back one picture. It leaves zoom and pen-comment modes, clears drawn lines and hides
    /// the arrows and the ring or wall. It then plays the slide animations and swaps plane names so
    /// the roles shift one step. It also decrements showingPlaneNum and, in ribbon mode, turns the
    /// ring one picture step.
    /// </summary>
    void SweepToPrePage()
    {
        if (CommonVariables.PPTStatus == showStatus.zoomingState)
        {
            mZoomTouch.ExitToShowState();
        }

        if (CommonVariables.isComment && CommonVariables.isPenComment)      //批注模式下应该把之前画过的画线还原
        {
            CommonVariables.isComment = false;
            mControlComment.StopPaint();
        }

        for (int i = 1; i <= CommonVariables.drawLineObjectNumber; i++)     //清除色笔批注画过的线
        {
            DestroyImmediate(GameObject.Find("Draw_Line_" + i));
        }
        CommonVariables.drawLineObjectNumber = 0;

        // Saved before showingPlaneNum is decremented below. The completion step in Update uses
        // this pre-sweep value.
        saveShowingPlaneNumber = CommonVariables.showingPlaneNum;
        
        PQUtility.ToggleRenderers(GameObject.Find("Arrow_1"), false);        //隐藏左右箭头
        PQUtility.ToggleRenderers(GameObject.Find("Arrow_2"), false);
        //如果跳出前的模式是组合状态，则需记录跳出物体的名字
        if (CommonVariables.BeforeJumpOutStatus == showStatus.combineState)
        {
            // Wall n shows picture pictureNoOnFirstPlane+n−1. When the current picture is on wall
            // 1, the picture before it has no wall, so ControlPlaneChange(3, …) is called and the
            // target wraps to Plane_Wall_12.
            if (saveShowingPlaneNumber == CommonVariables.pictureNoOnFirstPlane)
            {
                //恢复成环形形态，否则找不到前n张图片上一张远景图，那么这时操作物体肯定不是Plane_Wall_1，而是Plane_Wall_12
                mChangeShape.ControlPlaneChange(3, "Plane_Wall_");
                mShowTouch.HitedObjectName = "Plane_Wall_12";
            }
            else
            {
                // Uses the not-yet-decremented number. For example, first picture 5 and showing 8
                // give Plane_Wall_3, which holds the new picture 7.
                mShowTouch.HitedObjectName = "Plane_Wall_" + (CommonVariables.showingPlaneNum - CommonVariables.pictureNoOnFirstPlane);
            }
            //隐藏上下两端的群组文字
            PQUtility.ToggleRenderers(GameObject.Find("Plane_Set_Wall"), false);
            // Recorded so that a later combine-state jump-out in Update reopens the wall that
            // matches the page now shown.
            CommonVariables.lastJumpOutObject = mShowTouch.HitedObjectName;
        }
        else
        {
            PQUtility.ToggleRenderers(GameObject.Find("Plane_Assy"), false);                //隐藏所有平面
        }

        //创建要进行动画移动的物体并放在屏幕外
        if (saveShowingPlaneNumber == CommonVariables.picNumber)   //如果是最后一张，则右边的平面要创建
        {
            // At the last picture no next-slot plane exists yet. One is cloned 2 units left of
            // jumpOutPosition, on layer 8 with a BoxCollider, and shows the picture being left.
            tmpPosition = new Vector3(CommonVariables.jumpOutPosition.x - 2, CommonVariables.jumpOutPosition.y, CommonVariables.jumpOutPosition.z);
            mNextAnimGameObject = (GameObject)Instantiate(planePrefab, tmpPosition, Quaternion.Euler(Vector3.zero));

            mNextAnimGameObject.name = "Plane_Near_Anim_Next";
            mNextAnimGameObject.tag = "Plane_Anim";
            mNextAnimGameObject.layer = 8;
            mCreateObjects.GetPlaneChild(mNextAnimGameObject).localPosition = new Vector3(0.0f, 0.346f, 0.949f);
            mCreateObjects.GetPlaneChild(mNextAnimGameObject).localRotation = Quaternion.Euler(CommonVariables.jumpOutRotation);
            mCreateObjects.GetPlaneChild(mNextAnimGameObject).gameObject.layer = 8;
            mCreateObjects.GetPlaneChild(mNextAnimGameObject).gameObject.AddComponent("BoxCollider");
            if (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio > 1)
            {
                mCreateObjects.GetPlaneChild(mNextAnimGameObject).localScale = new Vector3(1.65f * CommonVariables.showRatio, 1.65f, 1.0f);  //全屏模式时近景图片的放大
            }
            else
            {
                // Fits the plane to showRatio (width/height). With ratio > 1, height =
                // width/ratio: x 1.6 at ratio 1.6 gives y 1. Otherwise y takes the old x and x is
                // scaled: x 1.6 at ratio 0.75 gives y 1.6 and x 1.2.
                Vector3 tmpLocalScale = mCreateObjects.GetPlaneChild(mNextAnimGameObject).localScale;
                if (CommonVariables.showRatio > 1)  //如果长大于宽
                {
                    tmpLocalScale.y = tmpLocalScale.x / CommonVariables.showRatio;
                }
                else  //如果宽大于长
                {
                    tmpLocalScale.y = tmpLocalScale.x;
                    tmpLocalScale.x = tmpLocalScale.y * CommonVariables.showRatio;
                }
                mCreateObjects.GetPlaneChild(mNextAnimGameObject).localScale = tmpLocalScale;
            }
            mCreateObjects.GetPlaneChild(mNextAnimGameObject).gameObject.renderer.material.mainTexture = CommonVariables.LoadedTexture[saveShowingPlaneNumber];       //加载当前图片
        }
        else
        {
            mNextAnimGameObject = GameObject.Find("Plane_Near_Anim_Next");                 //否则右边的平面就等于已经被创建
        }

        // The three planes are found by name, so the renames below must leave exactly one object
        // per role name for the next sweep.
        mAnimGameObject = GameObject.Find("Plane_Near_Anim");                       //待进行动画操作的物体
        mPreAnimGameObject = GameObject.Find("Plane_Near_Anim_Pre");                   //该物体在动画效果过程中会显示在屏幕外

        //播放左动画
        tmpPosition = mAnimGameObject.transform.position;
        // The current plane animates its Plane_Group child and becomes the previous-slot plane.
        // The old previous plane animates its root and becomes "Plane_Near_Anim", the new current
        // plane.
        mAnimGameObject.transform.FindChild("Plane_Group").animation.Play("PlaneAnim_GoUp");
        mAnimGameObject.name = "Plane_Near_Anim_Pre";
        isMovePre = true;
        tmpPosition = mPreAnimGameObject.transform.position;
        mPreAnimGameObject.animation.Play("PlaneAnim_GoLeft_ParentPivot");
        mPreAnimGameObject.name = "Plane_Near_Anim";
        // Hands the new current plane to ShowingPlaneTouch so that touch input acts on the plane
        // now in front.
        mShowTouch.AnimGameObject = mPreAnimGameObject;
        // The decrement comes after the renames, and the new current plane's texture is then
        // loaded for the new number.
        CommonVariables.showingPlaneNum--;
        mCreateObjects.GetPlaneChild(mPreAnimGameObject).renderer.material.mainTexture = CommonVariables.LoadedTexture[CommonVariables.showingPlaneNum];  //加载图片

        //如果跳出前是环形状态，则还应该继续旋转到环上的相应位置
        if (CommonVariables.BeforeJumpOutStatus == showStatus.rotatingRibbon)
        {
            mRotateTouch.RotateDirection = false;
            // averageAngleNear is converted from radians to degrees, so the ring turns back by
            // exactly one picture's angle in 0.8 s.
            iTween.RotateAdd(rotatedObject, iTween.Hash("amount", new Vector3(0.0f, -CommonVariables.averageAngleNear * 360 / (2 * Mathf.PI), 0.0f), "easetype", iTween.EaseType.linear, "time", 0.8f));
        }
    }

    /// <summary>
    /// Mirror of SweepToPrePage. It clears the same modes and lines, then slides forward one
    /// picture, increments showingPlaneNum and, in ribbon mode, turns the ring forward one step.
    /// </summary>
    void SweepToNextPage()
    {
        if (CommonVariables.PPTStatus == showStatus.zoomingState)
        {
            mZoomTouch.ExitToShowState();
        }

        if (CommonVariables.isComment && CommonVariables.isPenComment)      //批注模式下应该把之前画过的画线还原
        {
            CommonVariables.isComment = false;
            mControlComment.StopPaint();
        }

        for (int i = 1; i <= CommonVariables.drawLineObjectNumber; i++)     //清除色笔批注画过的线
        {
            DestroyImmediate(GameObject.Find("Draw_Line_" + i));
        }
        CommonVariables.drawLineObjectNumber = 0;

        saveShowingPlaneNumber = CommonVariables.showingPlaneNum;

        PQUtility.ToggleRenderers(GameObject.Find("Arrow_1"), false);        //隐藏左右箭头
        PQUtility.ToggleRenderers(GameObject.Find("Arrow_2"), false);
        //如果跳出前的模式是组合状态，则需记录跳出物体的名字
        if (CommonVariables.BeforeJumpOutStatus == showStatus.combineState)
        {
            // Picture pictureNoOnFirstPlane+11 sits on wall 12, the last wall. The next picture
            // has no wall, so ControlPlaneChange(2, …) is called and the target wraps to
            // Plane_Wall_1.
            if (saveShowingPlaneNumber == CommonVariables.pictureNoOnFirstPlane + 11)
            {
                //恢复成环形形态，否则找不到第n-1张图片下一张远景图，那么这时操作物体肯定不是Plane_Wall_12，而是Plane_Wall_1
                mChangeShape.ControlPlaneChange(2, "Plane_Wall_");
                mShowTouch.HitedObjectName = "Plane_Wall_1";
            }
            else
            {
                // The +2 accounts for the increment not yet applied. For example, first picture 5
                // and showing 8 give Plane_Wall_5, which holds the new picture 9.
                mShowTouch.HitedObjectName = "Plane_Wall_" + (CommonVariables.showingPlaneNum - CommonVariables.pictureNoOnFirstPlane + 2);
            }
            CommonVariables.lastJumpOutObject = mShowTouch.HitedObjectName;
            //隐藏上下两端的群组文字
            PQUtility.ToggleRenderers(GameObject.Find("Plane_Set_Wall"), false);
        }
        else
        {
            PQUtility.ToggleRenderers(GameObject.Find("Plane_Assy"), false);                //隐藏所有平面
        }

        //创建要进行动画移动的物体并放在屏幕外
        if (saveShowingPlaneNumber == 1)                 //如果是第一张，则左边的平面要创建
        {
            // At picture 1 no previous-slot plane exists. One is cloned 2 units right of
            // jumpOutPosition, set up like the next plane in SweepToPrePage, and shows picture 1.
            tmpPosition = new Vector3(CommonVariables.jumpOutPosition.x + 2, CommonVariables.jumpOutPosition.y, CommonVariables.jumpOutPosition.z);
            mPreAnimGameObject = (GameObject)Instantiate(planePrefab, tmpPosition, Quaternion.Euler(Vector3.zero));

            mPreAnimGameObject.name = "Plane_Near_Anim_Pre";
            mPreAnimGameObject.tag = "Plane_Anim";
            mPreAnimGameObject.layer = 8;
            mCreateObjects.GetPlaneChild(mPreAnimGameObject).localPosition = new Vector3(0.0f, 0.346f, 0.949f);
            mCreateObjects.GetPlaneChild(mPreAnimGameObject).localRotation = Quaternion.Euler(CommonVariables.jumpOutRotation);
            mCreateObjects.GetPlaneChild(mPreAnimGameObject).gameObject.layer = 8;
            mCreateObjects.GetPlaneChild(mPreAnimGameObject).gameObject.AddComponent("BoxCollider");
            if (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio > 1)
            {
                mCreateObjects.GetPlaneChild(mPreAnimGameObject).localScale = new Vector3(1.65f * CommonVariables.showRatio, 1.65f, 1.0f); //全屏模式时近景图片的放大
            }
            else
            {
                Vector3 tmpLocalScale = mCreateObjects.GetPlaneChild(mPreAnimGameObject).localScale;
                if (CommonVariables.showRatio > 1)  //如果长大于宽
                {
                    tmpLocalScale.y = tmpLocalScale.x / CommonVariables.showRatio;
                }
                else  //如果宽大于长
                {
                    tmpLocalScale.y = tmpLocalScale.x;
                    tmpLocalScale.x = tmpLocalScale.y * CommonVariables.showRatio;
                }
                mCreateObjects.GetPlaneChild(mPreAnimGameObject).localScale = tmpLocalScale;
            }
            mCreateObjects.GetPlaneChild(mPreAnimGameObject).gameObject.renderer.material.mainTexture = CommonVariables.LoadedTexture[saveShowingPlaneNumber];       //加载当前图片
        }
        else
        {
            // Otherwise it is the plane left behind, or recycled, by an earlier sweep under this
            // name.
            mPreAnimGameObject = GameObject.Find("Plane_Near_Anim_Pre");                  //否则左边的平面就等于已经被创建
        }

        mAnimGameObject = GameObject.Find("Plane_Near_Anim");                       //待进行动画操作的物体
        mNextAnimGameObject = GameObject.Find("Plane_Near_Anim_Next");                 //该物体在动画效果过程中会显示在屏幕外

        //播放右动画
        tmpPosition = mAnimGameObject.transform.position;
        mAnimGameObject.transform.FindChild("Plane_Group").animation.Play("PlaneAnim_GoUp");
        // The current plane becomes the next-slot plane, and the old next plane, animated on its
        // root, becomes the new current plane.
        mAnimGameObject.name = "Plane_Near_Anim_Next";
        isMoveNext = true;
        tmpPosition = mNextAnimGameObject.transform.position;
        mNextAnimGameObject.animation.Play("PlaneAnim_GoRight_ParentPivot");
        mNextAnimGameObject.name = "Plane_Near_Anim";
        mShowTouch.AnimGameObject = mNextAnimGameObject;
        // After the increment, the new current plane shows texture showingPlaneNum. The completion
        // step later refreshes the other slots from saveShowingPlaneNumber.
        CommonVariables.showingPlaneNum++;
        mCreateObjects.GetPlaneChild(mNextAnimGameObject).renderer.material.mainTexture = CommonVariables.LoadedTexture[CommonVariables.showingPlaneNum];  //加载图片

        //如果跳出前是环形状态，则还应该继续旋转到环上的相应位置
        if (CommonVariables.BeforeJumpOutStatus == showStatus.rotatingRibbon)
        {
            mRotateTouch.RotateDirection = true;
            // Positive one-step turn with RotateDirection true, the opposite of SweepToPrePage.
            iTween.RotateAdd(rotatedObject, iTween.Hash("amount", new Vector3(0.0f, CommonVariables.averageAngleNear * 360 / (2 * Mathf.PI), 0.0f), "easetype", iTween.EaseType.linear, "time", 0.8f));
        }
    }

    //遥控器跳转到环形的最后一张图片
    void RotatedToEnd()
    {
        // Picture k sits at (k−1)·averageAngleNear in degrees. The method brings the ring's
        // current Y angle near the middle picture's angle, then adds the difference to the last
        // picture's angle.
        int middlePicture = CommonVariables.picNumOnNearPlane[1];           //读取环中中间图片的编号
        float baseAngle = (middlePicture - 1) * CommonVariables.averageAngleNear * 360 / (2 * Mathf.PI);     //中间图片对应的旋转角度

        //把当前被遥控器转动的物体的旋转角度换算到基准角度附近
        float currentAngle = rotatedObject.transform.rotation.eulerAngles.y;
        // eulerAngles.y lies in [0, 360), so one subtraction is enough on this side. For example,
        // base 30 and current 350 give −10.
        if (currentAngle > baseAngle + 180)
        {
            currentAngle -= 360;
        }

        // Raises the angle until it is at least base−180. After this the angle lies within 180° of
        // base, so the computed turn goes toward the target the short way around the middle
        // picture.
        while (currentAngle + 180 < baseAngle)
        {
            currentAngle += 360;        //该操作无限重复下去直到满足条件为止
        }

        //当前角度与最后一张图片对应的相应旋转角度之差
        float tmpAngle = (CommonVariables.picNumber - 1) * CommonVariables.averageAngleNear * 360 / (2 * Mathf.PI) - currentAngle;
        // The sign of the turn sets RotateDirection. For example, 12 pictures at 30° and current
        // −10 give 330−(−10) = 340, a positive turn, so direction is true.
        if (tmpAngle > 0)
        {
            mRotateTouch.RotateDirection = true;
        }
        else
        {
            mRotateTouch.RotateDirection = false;
        }
        // The duration grows with picNumber, so longer decks take longer to turn.
        iTween.RotateAdd(rotatedObject, iTween.Hash("amount", new Vector3(0.0f, tmpAngle, 0.0f), "easetype", iTween.EaseType.easeInOutQuad, "time", CommonVariables.picNumber / 10));

    }

    //遥控器跳转到环形的第一张图片
    void RotatedToBegin()
    {
        // Same normalisation as RotatedToEnd. The target is picture 1's angle, 0°, so the turn is
        // just the negated normalised angle.
        int middlePicture = CommonVariables.picNumOnNearPlane[1];           //读取环中中间图片的编号
        float baseAngle = (middlePicture - 1) * CommonVariables.averageAngleNear * 360 / (2 * Mathf.PI);     //中间图片对应的旋转角度

        //把当前被遥控器转动的物体的旋转角度换算到基准角度附近
        float currentAngle = rotatedObject.transform.rotation.eulerAngles.y;
        if (currentAngle > baseAngle + 180)
        {
            currentAngle -= 360;
        }

        while (currentAngle + 180 < baseAngle)
        {
            currentAngle += 360;        //该操作无限重复下去直到满足条件为止
        }

        //当前角度与第一张图片对应的相应旋转角度之差
        float tmpAngle = -currentAngle;
        // For example, current −10 gives a +10 turn with direction true, and current 40 gives −40
        // with direction false.
        if (tmpAngle > 0)
        {
            mRotateTouch.RotateDirection = true;
        }
        else
        {
            mRotateTouch.RotateDirection = false;
        }
        // picNumber is at least 12 here, because CommonVariables.loadTexture2D pads a shorter deck
        // to 12 slots, so this turn, like RotatedToEnd's, takes at least a second.
        iTween.RotateAdd(rotatedObject, iTween.Hash("amount", new Vector3(0.0f, tmpAngle, 0.0f), "easetype", iTween.EaseType.easeInOutQuad, "time", CommonVariables.picNumber / 10));
    }
}
