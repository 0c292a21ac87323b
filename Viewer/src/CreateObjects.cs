/*
 * Sets up a 3D presentation viewer at startup and builds its ring of textured picture planes.
 * Awake checks licensing and reads or creates an XML config, which sets the server host and the
 * database account used by ConnectDataBase. It then sizes the window and, depending on the fourth
 * command-line argument, loads a presentation by uid, uploads a file, or shows the menu. Finally
 * it starts the UDP broadcast thread and the listener thread. Init places near and far planes on
 * circles through SetPlaneTransform. It relies on CommonVariables being loaded for the same uid
 * first, because most shared state lives in that static class.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Threading;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Diagnostics;

public class CreateObjects : MonoBehaviour {
    /// <summary>
    /// Native call that fills x and y. Awake treats a return of -1 as failure and keeps the current
    /// window size; any other value applies x and y as the resolution.
    /// </summary>
    [DllImport("PQGenPNG", EntryPoint = "EnumResolution", CharSet = CharSet.Unicode)]
    public static extern int EnumResolution(out int x,out int y);

    public GameObject planeNearPrefab;                      //范例
    private RotatingRibbonTouch mRotateTouch;               //旋转物体
    private InitialScene mInitialScene;

    private GameObject Plane_Assy;
    private GameObject Plane_Set_Far;
    private GameObject Plane_Set_Near;
    private GameObject tmpPlane;

    public string PPTPath = @"C:\3DPPTDATA";
    /// <summary>
    /// Both radii default to the same value, so near and far planes sit on one circle. They differ
    /// only in facing and tilt, which SetPlaneTransform sets.
    /// </summary>
    public float nearCircleRadius = 5.05f;                 //plane_assy的半径（组装小平面的物体的位置,近景）
    public float farCircleRadius = 5.05f;                   //plane_assy的半径（组装小平面的物体的位置,远景）
    /// <summary>
    /// Used with divisionNumFar in Init: unoccupiedNumber = floor(picNumber * (35 - 27.7) / 35) -
    /// 2. For example, 20 pictures give floor(4.17) - 2 = 2.
    /// </summary>
    public int divisionNumNear = 35;                        //近景与远景的分界线，0~35中近景的比例 
    public float divisionNumFar = 27.7f;                    //近景与远景的分界线，0~35中远景的比例 
    private float calculateAngle;                       //计算平面本身的角度（生成平面）
    /// <summary>
    /// Set in Init from CommonVariables.showRatio and applied as the local scale of every plane's
    /// inner child.
    /// </summary>
    private Vector3 planeScale;                         //平面Prefab放大倍速

    private GameObject mPlane;
    private string SQLError;                            //数据库错误
    private string picturesPath;                        //图片放置路径
    private int picNumber;                              //图片数量
    private bool isShowReload;
    private System.Data.DataSet dirDataSet;
    private int firstUid;

    private SqlAccess sql;

    /// <summary>
    /// Command line argument
    /// </summary>
    private string[] CommandLineArgs;
    /// <summary>
    /// True only when the process was started with a fourth argument beginning with "uid=" or
    /// "filePath=". Init clears it after use.
    /// </summary>
    private bool showFlag;
    /// <summary>
    /// Static so the ServerConnect thread can read it. The server_ip node of an existing config
    /// overwrites it before the threads start.
    /// </summary>
    private static string host = "127.0.0.1";
    // The database account comes from the config file (db_user, db_password), not the binary.
    private static string id;
    private static string pwd;
    private static string database = "pqtc";
    /// <summary>
    /// PQ Server Ip Address
    /// </summary>
    public string Host
    {
        get{ return host;}
        set{host = value;}
    }
    public Vector3 PlaneScale
    {
        get { return planeScale; }
    }
    public string PicturesPath
    {
        get { return picturesPath; }
        set { picturesPath = value; }
    }
    public int FirstUid
    {
        get { return firstUid; }
        set { firstUid = value; }
    }

    public SqlAccess SQL
    {
        get { return sql; }
        set { sql = value; }
    }

    /// <summary>
    /// id and pwd come only from the db_user and db_password config nodes. A freshly created config
    /// writes neither, so in that case both stay null here.
    /// </summary>
    public void ConnectDataBase()
    {
        sql = new SqlAccess(host, id, pwd, database);
    }

    public void startLicenseTool()
    {
        // The tool is looked up beside the running executable. The directory is everything before
        // the last backslash of the main module path; with no backslash it is empty, and the tool
        // name alone is used.
        string path = string.Empty;
        string fullPath = Process.GetCurrentProcess().MainModule.FileName;
        int idx = fullPath.LastIndexOf('\\');
        if (idx == -1)
        {
            path = string.Empty;
        }
        else
        {
            path = fullPath.Substring(0, idx);
        }
        Process.Start(new ProcessStartInfo { FileName = path + "\\PPTLicenseTool.exe" });
        Application.Quit();
    }

    public void stopLicenseTool()
    {
        // Reading HasExited can throw for processes this one may not inspect. Each such exception
        // is swallowed so the scan continues through the whole list.
        Process[] remoteByName = Process.GetProcesses();
        foreach (Process remote in remoteByName)
        {
            try
            {
                if (!remote.HasExited && remote.ProcessName == "PPTLicenseTool")
                {
                    remote.Kill();
                }
            }
            catch (Exception) { }
        }
    }

    public bool isProcessExist(string processName)
    {
        // Compared against ProcessName, which carries no ".exe" suffix. The method returns true at
        // the first running match and false if none is found.
        Process[] processes = Process.GetProcesses();
        foreach (Process process in processes)
        {
            try
            {
                if (!process.HasExited && process.ProcessName == processName)
                {
                    return true;
                }
            }
            catch (Exception) { }
        }
        return false;
    }

    void Awake()
    {
        //if it is not running in the normal flow, kill the license tool process
        stopLicenseTool();
        // When neither the dongle or device check nor the trial check passes, the license tool is
        // launched and the viewer quits.
        if (!PQUtility.CheckDogOrPQ() && !PQUtility.CheckTrialData())
        {
            startLicenseTool();
        }

        // Stored before the rest of startup because ChangeConnectPlane below reads it.
        CommonVariables.isPQDeviceConnect = NativeWindowHelper.IsPQDeviceConnect();
        showFlag = false;
      
        mRotateTouch = gameObject.GetComponent<RotatingRibbonTouch>();
        GUITouch mGUITouch = gameObject.GetComponent<GUITouch>();
        mInitialScene = GameObject.Find("Initial_All").GetComponent<InitialScene>();

        Plane_Assy = GameObject.Find("Plane_Assy");              //物体集合组件

        //If trial version is expired, show the dialog
        if (CommonVariables.trialVersion)
        {
            mInitialScene.Trial_Version.SetActive(true);
        }

        CommandLineArgs = Environment.GetCommandLineArgs();
        // Index 3 is the fourth argument; anything shorter leaves showFlag false and leads to the
        // menu branch.
        if (CommandLineArgs.Length >= 4)
        {
            if (CommandLineArgs[3].StartsWith("uid=") || CommandLineArgs[3].StartsWith("filePath="))
            {
                showFlag = true;
            }
        }

        // Must run before the resolution, version image and host checks below, since it fills
        // isSetResolution, the resolution values, versionNumber and host.
        createConfigFile();
        // read the desktop resolution
        int imageWidth = 0;
        int imageHeight = 0;
        // The config reader lower-cases this value, so "Yes" or "YES" in the file also matches.
        if (CommonVariables.isSetResolution.Equals("yes"))
        {
            Screen.SetResolution(CommonVariables.resolutionWidth, CommonVariables.resolutionHeight, false);
        }
        else
        {
            if (EnumResolution(out imageWidth, out imageHeight) != -1)
            {
                // change the Unity window's resolution if necessary
                Screen.SetResolution(imageWidth, imageHeight, false);
            }
        }

        // Prevent the tablet from entering the Power of S1
        NativeWindowHelper.Initial();
        NativeWindowHelper.TogglePressAndHold(false);

        // generate version.png and set the plane's texture
        PQUtility.GeneratePNGWithSize(@"Version " + CommonVariables.versionNumber, @Application.dataPath + @"//Config//version.png", 1684, 256);
        GameObject.Find("VersionNumberPlane").renderer.material.mainTexture = PQUtility.LoadFileTexutreARGBWinNT(@Application.dataPath + @"//Config//version.png");
        // Set the connection status
        PQUtility.ChangeConnectPlane(CommonVariables.isPQDeviceConnect, true);

        // Only when the server is the local machine and no httpd process is running: the script
        // beside the executable is started. Close releases the handle without waiting for the
        // script.
        if (host.StartsWith("127.0.0.1") && !isProcessExist("httpd"))
        {
            string path = string.Empty;
            string fullPath = Process.GetCurrentProcess().MainModule.FileName;
            int idx = fullPath.LastIndexOf('\\');
            if (idx == -1)
            {
                path = string.Empty;
            }
            else
            {
                path = fullPath.Substring(0, idx);
            }
            Process vbsProcess = new Process();
            vbsProcess.StartInfo.FileName = path + "\\PQ_3DPPT.vbs";
            vbsProcess.Start();
            vbsProcess.Close();
        }

        // Credentials the socket code uses; the uid branch passes them to connectToServer.
        AsynchronousSocket.mUserName = "common";
        AsynchronousSocket.mPassword = string.Empty;

        //Load the crystal or initial the crystal data to file
        if (showFlag)
        {
            if (CommandLineArgs[3].StartsWith("uid="))
            {
                // Substring(4) drops "uid=", so "uid=12" gives 12. Convert.ToInt32 throws if the
                // rest is not a number.
                CommonVariables.playingBid = Convert.ToInt32(CommandLineArgs[3].Substring(4));
                GetDataJson.connectToServer(CommonVariables.serverIpAddress, AsynchronousSocket.mUserName, AsynchronousSocket.mPassword);
                GetDataJson.getUidOfUser();
                // Looks up the requested id in bidList and takes the menu index and firstUid from
                // the same position. If no entry matches, firstUid keeps its current value.
                for (int i = 0; i < GetDataJson.bidList.Count; i++)
                {
                    if (GetDataJson.bidList[i] == CommonVariables.playingBid)
                    {
                        CommonVariables.selectedBar = i;
                        firstUid = GetDataJson.ofidList[i];
                        break;
                    }
                }
                mInitialScene.Main_Camera.SetActive(true);
                CommonVariables.PPTStatus = showStatus.rotatingRibbon;
                CommonVariables.canTransmitTouch = true;
                CommonVariables.pptNumberPacket = AsynchronousSocket.GeneratePacket("PPTNUM--", firstUid);
                CommonVariables.pptPagePacket = AsynchronousSocket.GeneratePacket("PPTPAGE-", 0);
                // Builds the planes for firstUid; type 1 keeps the status at rotatingRibbon.
                Init(1);
            }
            else
            {
                // Substring(9) drops "filePath=", and any quotes around the path are removed
                // before the upload starts.
                UploadFileToServer uploadFileToServer = new UploadFileToServer(CommandLineArgs[3].Substring(9).Replace("\"", string.Empty));                
                uploadFileToServer.startUpload();
                uploadFileToServer.UploadCompleteEvent += new UploadFileToServer.UploadCompleteEventHandler(PQUtility.OnUploadComplete);
                //show the black loading plane
                PQUtility.ToggleRenderers(GameObject.Find("black_loading_plane"), true);
            }
        }
        else
        {
            // With no launch argument, all control updates are switched off except the big-point,
            // GUI and menu handlers, and the menu is shown.
            CommonVariables.isEnableAllUpdate(false);       //不接收控制指令
            CommonVariables.isDealWithBigPointUpdate = true;//隐藏textmesh
            CommonVariables.isGUITouchUpdate = true;        //GUI界面
            CommonVariables.isMenuTouchUpdate = true;        //PQ_Menu界面
            mGUITouch.MenuAppear();
        }


        // Both threads run for the life of the app; OnApplicationQuit calls
        // AsynchronousSocket.Stop.
        Thread udp = new Thread(AsynchronousSocket.UdpThread);
        udp.Name = "3DPPT Server UDP Broadcast Server Name and IP";
        udp.Start();

        Thread forServer = new Thread(ServerConnect);
        forServer.Start();
    }

    void OnApplicationQuit()
    {
        AsynchronousSocket.Stop();
    }

    public void Init(int type)
    {
        // Each call creates a fresh set of container objects under Plane_Assy, with near, far and
        // wall groups reset to zero rotation.
        CommonVariables.isGetIntoState = true;
        Plane_Assy.transform.rotation = Quaternion.Euler(Vector3.zero);           //Plane_Assy旋转角度设置为0
        Plane_Set_Far = new GameObject("Plane_Set_Far");   //远处图片集合
        Plane_Set_Near = new GameObject("Plane_Set_Near");  //近处图片集合
        GameObject Plane_Set_Wall = new GameObject("Plane_Set_Wall");   //墙集合
        GameObject Plane_Wall_substitution = new GameObject("Plane_Wall_substitution");   //墙集合
        Plane_Set_Far.transform.parent = Plane_Assy.transform;
        Plane_Set_Near.transform.parent = Plane_Assy.transform;
        Plane_Set_Wall.transform.parent = Plane_Assy.transform;
        Plane_Wall_substitution.transform.parent = Plane_Assy.transform;

        //set picture number and texture
        CommonVariables.InitCommonVariable(firstUid);
        // Both loads must finish before picNumber, showRatio and LoadedTexture are read below.
        CommonVariables.loadTexture2D(firstUid);
        
        // With no pictures, Init returns here. The containers stay empty and updates stay
        // disabled.
        if (CommonVariables.picNumber == 0)
        {
            return;
        }

        // Keeps the longer side at 1.6. A ratio of 16/9 gives (1.6, 0.9, 1); a ratio of 0.75 gives
        // (1.2, 1.6, 1).
        if (CommonVariables.showRatio > 1)
        {
            planeScale = new Vector3(1.6f, 1.6f / CommonVariables.showRatio, 1);
        }
        else
        {
            planeScale = new Vector3(1.6f * CommonVariables.showRatio, 1.6f, 1);
        }
        // Number of pictures skipped between the near and far sets. For 20 pictures: 20 * 7.3 / 35
        // = 4.17, floored to 4, minus 2, gives 2.
        CommonVariables.unoccupiedNumber = Mathf.FloorToInt(CommonVariables.picNumber * (divisionNumNear - divisionNumFar) / divisionNumNear) - 2;

        calculateAngle = 0;
        // Five near planes showing pictures 1 to 5. Each starts at angle 0 and steps back by
        // averageAngleNear, so LoadedTexture and picNumOnNearPlane are indexed from 1 here.
        for (int position = 1; position <= 5; position++)
        {
            CommonVariables.picNumOnNearPlane[position] = position;
            mPlane = Instantiate(planeNearPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
            mPlane.name = "Plane_Near_" + Convert.ToString(position);
            mPlane.tag = "Plane_Near";
            // The collider goes on the inner plane child rather than the root, so touch hits land
            // on the visible quad.
            GetPlaneChild(mPlane).gameObject.AddComponent("BoxCollider");
            SetPlaneTransform(calculateAngle, mPlane.transform, position, true);
            mPlane.transform.parent = Plane_Set_Near.transform;
            calculateAngle -= CommonVariables.averageAngleNear;
        }

        picNumber = CommonVariables.picNumber;
        // Far planes start at this fixed angle in radians and step back by averageAngleFar.
        calculateAngle = -1.553343f;
        // Far planes exist only if pictures remain after the near set and the skipped gap. They
        // show at most 16 pictures, starting at 5 + unoccupiedNumber + 1.
        if (picNumber > 5 + CommonVariables.unoccupiedNumber)
        {
            // With 20 pictures and a gap of 2, this places pictures 8 to 20 as Plane_Far_1 to
            // Plane_Far_13. The next line then records farPlaneNumber = min(13, 16) = 13.
            for (int position = 5 + CommonVariables.unoccupiedNumber + 1; position <= Mathf.Min(picNumber, 5 + CommonVariables.unoccupiedNumber + 16); position++)
            {
                CommonVariables.picNumOnFarPlane[position - 5 - CommonVariables.unoccupiedNumber] = position;
                mPlane = Instantiate(planeNearPrefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
                mPlane.name = "Plane_Far_" + Convert.ToString(position - 5 - CommonVariables.unoccupiedNumber);
                SetPlaneTransform(calculateAngle, mPlane.transform, position, false);
                mPlane.tag = "Plane_Far";
                GetPlaneChild(mPlane).gameObject.AddComponent("BoxCollider");
                mPlane.transform.parent = Plane_Set_Far.transform;
                calculateAngle -= CommonVariables.averageAngleFar;
            }
            CommonVariables.farPlaneNumber = Mathf.Min(picNumber - 5 - CommonVariables.unoccupiedNumber, 16);
        }

        // Sets the end rotation for the ribbon spin to upperAngleLimit degrees about the y axis.
        mRotateTouch.EndingQuaternion = Quaternion.Euler(new Vector3(0, CommonVariables.upperAngleLimit, 0));

        CommonVariables.isEnableAllUpdate(true);

        // Both a type 1 call and a command-line launch switch the status to rotatingRibbon.
        if (type == 1 || showFlag)
        {
            CommonVariables.PPTStatus = showStatus.rotatingRibbon;
        }
        //检测是否已将水晶菜单载入，若未载入则执行载入

        if (CommonVariables.isLoadCrystalMenu)
        {
            SmartCrystalControl mSmartCrystalControl = GameObject.Find("Initial_All").GetComponent<SmartCrystalControl>();
            mSmartCrystalControl.CrystalMenuOut(1);
            CommonVariables.isLoadCrystalMenu = false;
        }
        showFlag = false;
        CommonVariables.isChangingFileUSB = false;
    }

    IEnumerator startAnimation(float delay, GameObject mGameObject, Vector3 mPosition)
    {
        // Waits delay seconds, then flies the object along a cubic Bezier. It starts at z = -20
        // with control points at one and two thirds of the way in x and z, raised to y 1.4. A
        // target of (3, 0.35, 4) gives controls (1, 1.4, -12) and (2, 1.4, -4).
        yield return new WaitForSeconds(delay);

        Vector3[] bezierPoints = new Vector3[4] 
            {new Vector3(0, 0.35f, -20), 
            new Vector3(mPosition.x/3, 1.4f, -20+(mPosition.z+20) /3), 
            new Vector3(2*mPosition.x/3, 1.4f, -20+2*(mPosition.z+20) /3),
            mPosition};

        BezierStoryBoard bezierSB = new BezierStoryBoard(mGameObject, bezierPoints);
        bezierSB.Start();
    }

    /// <summary>
    /// server connect thread
    /// </summary>
    static void ServerConnect()
    {      
        // Runs on its own thread and reads the static host, so it must start after
        // createConfigFile has set host.
        AsynchronousSocket.StartListening(host);
    }

    /// <summary>
    /// 改变plane的位置
    /// </summary>
    /// <param name="angle"></param>
    /// <param name="planeTransform"></param>
    /// <param name="pictureNumber"></param>
    public void SetPlaneTransform(float angle, Transform planeTransform, int pictureNumber, bool near)
    {
        Vector3 transformPosition = Vector3.zero;                           //根据角度计算出平面的位置

        //near planes
        if (near)
        {
            // Places the plane on a horizontal circle at height 0.35, with x = sin(angle) * r and
            // z = cos(angle) * r. Angle 0 lands at (0, 0.35, r).
            transformPosition.x = Mathf.Sin(angle) * nearCircleRadius;
            transformPosition.y = 0.35f;
            transformPosition.z = Mathf.Cos(angle) * nearCircleRadius;  //根据角度设置平面的位置
            planeTransform.position = transformPosition;
            // The radian angle is converted to degrees of yaw, so the plane turns with its place
            // on the circle.
            planeTransform.rotation = Quaternion.Euler(new Vector3(0, 360 * angle / (2 * Mathf.PI), 0));
        }        //far planes
        else
        {
            transformPosition.x = Mathf.Sin(angle) * farCircleRadius;
            transformPosition.y = 0.35f;
            transformPosition.z = Mathf.Cos(angle) * farCircleRadius;  //根据角度设置平面的位置
            planeTransform.position = transformPosition;
            // Far planes are turned a further 180 degrees and tilted 3.5 degrees about x, so they
            // face the opposite way from near planes at the same angle.
            planeTransform.rotation = Quaternion.Euler(new Vector3(3.5f, 180 + 360 * angle / (2 * Mathf.PI), 0));
        }
        // The picture number indexes LoadedTexture directly. The prefab must contain
        // Plane_Group/plane, or GetPlaneChild fails.
        GetPlaneChild(planeTransform.gameObject).renderer.material.mainTexture = CommonVariables.LoadedTexture[pictureNumber];
        GetPlaneChild(planeTransform.gameObject).localScale = planeScale;                      //放大倍速
    }

    /// <summary>
    /// 释放图片资源（大幅消耗系统性能）
    /// </summary>
    /// <param name="parentObject"></param>
    private void destoryChild(GameObject parentObject)
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed during the loop
        // and every child is visited. The collider on each inner plane is removed along with its
        // owner.
        for (int i = 0; i < parentObject.transform.childCount; i++)
        {
            GameObject child = parentObject.transform.GetChild(i).gameObject;
            Destroy(GetPlaneChild(child).gameObject.GetComponent("BoxCollider"));
            Destroy(child);
        }
    }

    /// <summary>
    /// 获取物体下小平面的节点
    /// </summary>
    /// <param name="mGameObject"> 物体 </param>
    /// <returns> 返回物体下小平面的节点 </returns>
    public Transform GetPlaneChild(GameObject mGameObject)
    {
        // Unity's bool conversion treats destroyed objects as null too, so such objects log and
        // return null. Every call writes the object's name to the console.
        if (!mGameObject)
        {
            Console.WriteLine("gameobject is null.");
            return null;
        }
        else
        {
            Console.WriteLine(mGameObject.name);
            // FindChild returns null if Plane_Group is absent, and the second FindChild then
            // throws a NullReferenceException.
            return mGameObject.transform.FindChild("Plane_Group").FindChild("plane");
        }
    }

    /// <summary>
    /// create config file if not exist and modify config file to set some variables
    /// </summary>
    void createConfigFile()
    {
        XmlDocument xmlDoc = new XmlDocument();
        string dataPath = Application.dataPath + "//Config//3DPPTConfig.xml";
        // A missing file is written with default values. In this branch, only serverIpAddress is
        // copied into CommonVariables; the other settings keep whatever values they already hold.
        if (!File.Exists(dataPath))
        {
            Directory.CreateDirectory(Application.dataPath + "//Config");
            XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDoc.AppendChild(xmldecl);

            XmlElement pqElement = xmlDoc.CreateElement("pq_3dppt");
            XmlElement subElement = xmlDoc.CreateElement("server_ip");
            subElement.InnerText = host;
            CommonVariables.serverIpAddress = host;
            pqElement.AppendChild(subElement);

            subElement = xmlDoc.CreateElement("is_full_screen");
            subElement.InnerText = "No";
            pqElement.AppendChild(subElement);

            subElement = xmlDoc.CreateElement("is_use_voice");
            subElement.InnerText = "No";
            pqElement.AppendChild(subElement);

            subElement = xmlDoc.CreateElement("pen_wait_time");
            subElement.InnerText = "45";
            pqElement.AppendChild(subElement);

            subElement = xmlDoc.CreateElement("pen_max_width");
            subElement.InnerText = "5";
            pqElement.AppendChild(subElement);

            subElement = xmlDoc.CreateElement("finger_min_height");
            subElement.InnerText = "3";
            pqElement.AppendChild(subElement);

            subElement = xmlDoc.CreateElement("version");
            subElement.InnerText = "stand-alone";
            pqElement.AppendChild(subElement);

            subElement = xmlDoc.CreateElement("reload_type");
            subElement.InnerText = "custom";
            pqElement.AppendChild(subElement);

            subElement = xmlDoc.CreateElement("is_set_resolution");
            subElement.InnerText = "No";
            pqElement.AppendChild(subElement);

            subElement = xmlDoc.CreateElement("resolution_width");
            subElement.InnerText = "1920";
            pqElement.AppendChild(subElement);

            subElement = xmlDoc.CreateElement("resolution_height");
            subElement.InnerText = "1080";
            pqElement.AppendChild(subElement);

            subElement = xmlDoc.CreateElement("version_number");
            subElement.InnerText = "3.2";
            pqElement.AppendChild(subElement);

            xmlDoc.AppendChild(pqElement);
            xmlDoc.Save(dataPath);
        }
        else
        {
            xmlDoc.Load(dataPath);
            // SelectSingleNode returns null when the root element is absent, which makes
            // ChildNodes throw. Children are matched by name, unknown names are ignored, and
            // missing ones leave their variable unchanged.
            XmlNodeList rootNode = xmlDoc.SelectSingleNode("pq_3dppt").ChildNodes;
            foreach (XmlNode node in rootNode)
            {
                if (node.Name == "server_ip")
                {
                    host = node.InnerText.Trim();
                    CommonVariables.serverIpAddress = node.InnerText.Trim();
                }
                if (node.Name == "is_full_screen")
                {
                    CommonVariables.isFullScreen = node.InnerText.Trim();
                }
                if (node.Name == "is_use_voice")
                {
                    CommonVariables.isUseVoice = node.InnerText.Trim();
                }
                if (node.Name == "pen_wait_time")
                {
                    CommonVariables.penWaitTime = Convert.ToInt32(node.InnerText.Trim());
                }
                if (node.Name == "pen_max_width")
                {
                    CommonVariables.penMaxWidth = Convert.ToDouble(node.InnerText.Trim());
                }
                if (node.Name == "finger_min_height")
                {
                    CommonVariables.fingerMinHeight = Convert.ToDouble(node.InnerText.Trim());
                }
                if (node.Name == "version")
                {
                    CommonVariables.networkVersion = node.InnerText.Trim();
                }
                if (node.Name == "reload_type")
                {
                    CommonVariables.reloadType = node.InnerText.Trim();
                }
                if (node.Name == "is_set_resolution")
                {
                    // Lower-cased so Awake's comparison with "yes" ignores case.
                    CommonVariables.isSetResolution = node.InnerText.Trim().ToLower();
                }
                if (node.Name == "resolution_width")
                {
                    CommonVariables.resolutionWidth = Convert.ToInt32(node.InnerText.Trim());
                }
                if (node.Name == "resolution_height")
                {
                    CommonVariables.resolutionHeight = Convert.ToInt32(node.InnerText.Trim());
                }
                if(node.Name == "version_number")
                {
                    CommonVariables.versionNumber = node.InnerText.Trim();
                }
                if (node.Name == "db_user")
                {
                    id = node.InnerText.Trim();
                }
                if (node.Name == "db_password")
                {
                    pwd = node.InnerText.Trim();
                }
            }
        }

        string dataDirectoryPath = Application.dataPath + "//Data";
        // File.Exists returns false for a directory, so this branch runs every time.
        // CreateDirectory does nothing when the folder already exists.
        if (!File.Exists(dataDirectoryPath))
        {
            Directory.CreateDirectory(dataDirectoryPath);
        }
    }

    /// <summary>
    /// write the local positions of the random plane prefabs to a file
    /// </summary>
    private void writePosition()
    {
        string txt = string.Empty;
        GameObject mGameObject = GameObject.Find("Plane_Set_Random");
        Transform mTransform;
        // Reads children plane_prefab_1 to plane_prefab_12 of Plane_Set_Random. Each local
        // position becomes one line of C# Vector3 initializer text.
        for (int i = 1; i <= 12; i++)
        {
            mTransform = mGameObject.transform.FindChild("plane_prefab_" + i);
            txt = txt + @"            new Vector3(" + mTransform.localPosition.x + "f," + mTransform.localPosition.y + "f," + mTransform.localPosition.z + "f),\n";
        }
        string mPath = Application.dataPath + @"//Config//Position.txt";
        // The true argument opens the file for appending, so each run adds another block instead
        // of replacing the file.
        StreamWriter sw = new StreamWriter(mPath, true);
        sw.WriteLine(txt);
        sw.Close();
    }

    /// <summary>
    /// write the local rotations of the random plane prefabs to a file
    /// </summary>
    private void writeRotation()
    {
        string txt = string.Empty;
        GameObject mGameObject = GameObject.Find("Plane_Set_Random");
        Transform mTransform;
        // Same twelve children as writePosition, but writes each local rotation as Euler angles in
        // degrees.
        for (int i = 1; i <= 12; i++)
        {
            mTransform = mGameObject.transform.FindChild("plane_prefab_" + i);
            Quaternion mquaternion = mTransform.localRotation;
            Vector3 mVector3 = mquaternion.eulerAngles;
            txt = txt + @"            new Vector3(" + mVector3.x + "f," + mVector3.y + "f," + mVector3.z + "f),\n";
        }
        string mPath = Application.dataPath + @"//Config//Rotation.txt";
        // Also opened for appending, so earlier rotation dumps are kept.
        StreamWriter sw = new StreamWriter(mPath, true);
        sw.WriteLine(txt);
        sw.Close();
    }
}
