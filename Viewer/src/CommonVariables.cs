/*
 * Holds the viewer's shared static state (display flags, page counts, angles, remote-control
 * requests and the loaded page textures) along with the routines that fill it. InitCommonVariable
 * must run first. It resets the status and remote flags, sets the preset plane placements and
 * creates the hash list that loadTexture2D later fills. loadTexture2D gets the page id/hash pairs
 * from GetDataJson, opens the SQLite file under Config, reads the cached hashes from pptinfo and
 * passes each page to UpdateTexture. UpdateTexture reads a cached raw file or decompresses a new
 * one and records its hash. Afterwards the texture array is padded so that slots 1 to 12 hold
 * pages.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Net.Sockets;
using MySql.Data.MySqlClient;
using Mono.Data.Sqlite;
using UnityEngine;
/*******************************************************************
 * 功能：程序公共方法及变量
********************************************************************/
public class CommonVariables
{
		/// <summary>
		/// Slot 0 is left empty and page k is stored in slot k; loadTexture2D fills any slots up to
		/// 12 by repeating earlier pages.
		/// </summary>
		public static Texture2D[] LoadedTexture;//参数，加载的贴图
		/// <summary>
		/// Number of usable pages in LoadedTexture: taken from the page list, capped at 50, cut to
		/// the count loaded before an error, and raised to 12 when padding runs.
		/// </summary>
		public static int picNumber;
		public static string isFullScreen = "No";//参数，标记是否处于全屏状态
		public static string isUseVoice = "No";//参数，标记是否播放小象提示声音
		public static int unoccupiedNumber = 0;//没有被点击到的当前最大编号的块
		public static int[] picNumOnNearPlane;//近景近景的编号
		public static int[] picNumOnFarPlane;//近景远景的编号
		public static int farPlaneNumber;//近景远景数目
		/// <summary>
		/// Stored in radians (2π divided by the near division count), while upperAngleLimit is in
		/// degrees.
		/// </summary>
		public static float averageAngleNear;//两两之间的夹角（近景）
		public static float averageAngleFar;//两两之间的夹角（远景）
		public static float upperAngleLimit;//角度的上限值，防止过度旋转
		public static int showingPlaneNum;//目前正显示的远景数（有可能显示了近景的图片）,默认从0开始
		public static bool isAllowArrow = true;//标记可以按箭头控制平面选择
		public static bool isComment;//标记是否进入批注模式
		public static bool isPenComment;//标记是否k进入画笔批注
		public static int drawLineObjectNumber = 0;//放置批注对象的背景
		public static int wallPlaneNumberNow = 0;//目前产生的tools_menu_phon（id标识，递增式）
		public static int pictureNoOnFirstPlane = 0;//代表第一墙图片上第几张图,0代表未开始
		public static showStatus PPTStatus;
		public static showStatus BeforeJumpOutStatus;//保存跳出之前的状态
		public static showStatus SavePPTStatus;//保存目前的状态
		public static subShowStatus SubPPTStatus;
		public static subShowStatus ToSubPPTStatus;
		public static Color paintColor = Color.red;//标记选中笔迹颜色，默认为红色
		public static float paintWidth = 0.01f;//标注笔迹宽度，默认为0.01
		/// <summary>
		/// Set to 1 by InitCommonVariable, then by GetDataJson, then overwritten by each
		/// UpdateTexture call, so after loading it holds the ratio reported for the last page read.
		/// </summary>
		public static float showRatio;
		public static Vector3 jumpOutPosition;
		public static Vector3 jumpOutRotation;
		public static Boolean isSmartCrystalOn = false;//标记是否处于智能水晶状态
		public static int modelNumber = 0;//产生模型的编号
		public static int pptPutNumber = 1;//产生的mianban的编号
		public static int currentMenuItems;//记录当前的menu模式种类
		public static bool canTransmitTouch = true;//标记双指点击操作是否可以执行A
		public static bool isReloading = false;//标记是否正在重新载入图片
		public static bool canContinueTap = true;//标记是否可以继续操作
		public static bool isRemoteControlReload;
		public static bool isRemoteControlNextPage;
		public static bool isRemoteControlPrePage;
		public static bool isRemoteControlJumpOut;
		public static bool isRemoteControlJumpBack;
		public static bool isRemoteControlToBegin;
		public static bool isRemoteControlToEnd;
		public static bool isRemoteControlRotateRight;
		public static bool isRemoteControlRotateLeft;
		public static bool isRemoteMobileUpload;
		public static bool trialVersion = false;
		public static int mobileUploadUid = 0;
		public static int selectedBar;
		public static int penWaitTime = 0;
		public static double penMaxWidth = 0d;
		public static double fingerMinHeight = 0d;
		public static int playingBid = 0;
		public static bool isGetIntoState = false;
		/// <summary>
		/// Twelve preset positions filled by InitCommonVariable; entry n pairs with entry n of
		/// randomPlaneRotation.
		/// </summary>
		public static Vector3[] randomPlanePosition;
		public static Vector3[] randomPlaneRotation;
		public static  byte[] pptNumberPacket;
		public static  byte[] pptPagePacket;
		public static string lastJumpOutObject;
		public static Vector2 bigPointPosition;
		public static bool isPQDeviceConnect = false;
		public static string networkVersion;
		public static string reloadType = String.Empty;
		public static string username = "common";
		public static string password = String.Empty;
		public static bool isChangingShape = false;
		public static string isSetResolution = "no";
		public static int resolutionWidth = 1920;
		public static int resolutionHeight = 1080;
		public static bool isUSBDeviceExist = false;
		public static string USBDriveName = String.Empty;
		public static bool isUSBModelFile = false;
		public static string USBModelFilePath = String.Empty;
		public static string serverIpAddress;
		public static USBDeviceMonitor usbDeviceMonitor;
		public static bool isUSBMenuOut = false;
		public static bool isClearing = false;
		private static string picName;
		private static string SQLError;
		public static string versionNumber = "3.1";
		public static bool isChangingFileUSB = false;
		public static bool isLoadCrystalMenu = false;
		/// <summary>
		/// In-memory copy of the hash column of pptinfo. New hashes are appended at the end and the
		/// first entry is the one evicted. It is created by InitCommonVariable, so that call must
		/// come before loadTexture2D.
		/// </summary>
		private static List<string> pptHashs;
		private static string hashString;
		/// <summary>
		/// Opened by loadTexture2D and used by UpdateTexture to record and evict hashes, so
		/// UpdateTexture relies on loadTexture2D having run.
		/// </summary>
		private static DbAccess db;
		private static CreateObjects mCreateObjects;
		/// <summary>
		/// These ten flags are switched together by isEnableAllUpdate; ControlCamera.Update, for
		/// one, does nothing while isControlCameraUpdate is false.
		/// </summary>
		public static bool isChangeShapeUpdate = true;
		public static bool isControlCameraUpdate = true;
		public static bool isDealWithBigPointUpdate = true;
		public static bool isGUITouchUpdate = true;
		public static bool isMenuTouchUpdate = true;
		public static bool isRemoteControlUpdate = true;
		public static bool isRotatingRibbonUpdate = true;
		public static bool isShowingPlaneUpdate = true;
		public static bool isSmartCrystalUpdate = true;
		public static bool isZoomingStateUpdate = true;
		/// <summary>
		/// Largest number of hashes pptHashs may hold; once it is reached, each new hash evicts the
		/// first entry.
		/// </summary>
		private static int itemNumber = 1000;
		
		//开启或关闭所有update方法
		public static void isEnableAllUpdate(bool enabled){
			isChangeShapeUpdate = enabled;
			isControlCameraUpdate = enabled;
			isDealWithBigPointUpdate = enabled;
			isGUITouchUpdate = enabled;
			isMenuTouchUpdate = enabled;
			isRemoteControlUpdate = enabled;
			isRotatingRibbonUpdate = enabled;
			isShowingPlaneUpdate = enabled;
			isSmartCrystalUpdate = enabled;
			isZoomingStateUpdate = enabled;
		}
		//初始化公共变量，动态获取资源，即贴图
		public static void InitCommonVariable (int mUid) {
				// Six near-plane slots and 26 far-plane slots are allocated afresh on every call,
				// which discards any earlier numbering.
				picNumOnNearPlane = new int[6];
				picNumOnFarPlane = new int[26];//避免随机产生图片的编号大于25
				pptHashs = new List<string>();
				for (int i = 0; i < 26; i++) {
						picNumOnFarPlane [i] = 0;
				}
				// Starts in the empty state with plane 0 showing, ratio 1 and every remote-control
				// request cleared.
				PPTStatus = showStatus.emptyState;
				showingPlaneNum = 0;
				showRatio = 1f;
				jumpOutPosition = new Vector3 (0f, 0.35f, 5.05f);
				jumpOutRotation = new Vector3 (-9.563f, 0, 0);
				currentMenuItems = 0;
				isRemoteControlReload = false;
				isRemoteControlNextPage = false;
				isRemoteControlPrePage = false;
				isRemoteControlJumpOut = false;
				isRemoteControlJumpBack = false;
				isRemoteControlToBegin = false;
				isRemoteControlToEnd = false;
				isRemoteControlRotateLeft = false;
				isRemoteControlRotateRight = false;
				isRemoteMobileUpload = false;
				pptPutNumber = 1;
				SavePPTStatus = showStatus.rotatingRibbon;
				randomPlanePosition = new Vector3[] {  
					new Vector3(0.1408066f, 0.5673216f, 0.106861f),  
					new Vector3(0.7838124f, -1.088229f, -1.219151f),
					new Vector3(0.2345124f, 0.02471238f, 0.6683603f),
					new Vector3(-0.3953288f, -0.9095688f, -1.062365f),
					new Vector3(0.01520909f, -0.392044f, -0.4763639f),
					new Vector3(-1.082423f, -0.1495607f, 0.5189652f),
					new Vector3(-1.435459f, -0.802361f, -0.2933707f),
					new Vector3(-0.8155916f, -1.094446f, 0.8118352f),
					new Vector3(1.330027f, -0.9173544f, 0.3772124f),
					new Vector3(-0.1190373f, -1.319266f, -0.343331f),
					new Vector3(0.2893541f, -0.6613091f, 1.24825f),
					new Vector3(0.9588376f, -0.2526579f, -0.2766741f)
				};
				randomPlaneRotation = new Vector3[] {
					new Vector3(-0.0001370601f, 63.94775f, -6.453996e-05f),
					new Vector3(-3.998575e-05f, 356.2747f, 3.59133e-06f),
					new Vector3(2.138119e-06f, 341.7842f, 5.53307e-07f),
					new Vector3(0.0001342134f, 247.356f, 7.017429e-05f),
					new Vector3(-9.745062e-05f, 349.5913f, 0.0001151377f),
					new Vector3(8.482675e-06f, 305.5826f, 0.0001516669f),
					new Vector3(9.42981e-05f, 271.1863f, 0.0001197824f),
					new Vector3(-0.0001524921f, 33.29418f, 1.458279e-05f),
					new Vector3(0.0001504032f, 213.0589f, -1.432007e-05f),
					new Vector3(-0.0001421545f, 19.71461f, 5.088247e-05f),
					new Vector3(-5.366316e-05f, 109.055f, -0.0001407889f),
					new Vector3(-6.137613e-05f, 84.25822f, -7.83947e-05f)
				};
		}
		//根据json文件建立新的连接，动态获取贴图资源
		public static void loadTexture2D (int mUid) {
				// Plane_Assy must exist in the scene; its divisionNumNear and divisionNumFar set
				// the angular spacing computed below.
				mCreateObjects = GameObject.Find ("Plane_Assy").transform.GetComponent<CreateObjects>();
				// Fills GetDataJson.PidAndHash for this user; if there are no pages the method
				// returns here and leaves the textures and angles as they were.
				GetDataJson.getPidAndHash (mUid);//获取贴图
				picNumber = GetDataJson.PidAndHash.Count;
				if (picNumber == 0)
				{
					return;
				}
				// The limit always covers at least 12 positions. With 12 near divisions (30° each)
				// and 20 pages it is 30 × 19 = 570°, while 5 pages still give 30 × 11 = 330°.
				if (picNumber >= 12) {
						upperAngleLimit = 360f/mCreateObjects.divisionNumNear * (picNumber -1);
				} else {
						upperAngleLimit = 360f/mCreateObjects.divisionNumNear * 11;
				}
				averageAngleNear = 2 * (float)Math.PI/mCreateObjects.divisionNumNear;
				averageAngleFar = 2 * (float)Math.PI/mCreateObjects.divisionNumFar;
				showRatio = GetDataJson.showRatio;
				// One extra slot is needed because pages start at index 1; fewer than 12 pages
				// still get 13 slots so that padding can fill slots 1 to 12.
				if (picNumber >= 12) {
						LoadedTexture = new Texture2D[picNumber+1];//不能写0
				} else {
						LoadedTexture = new Texture2D[13];
				}
				// i is the next slot to fill, so once loading ends it is one more than the number
				// of pages stored; the catch block and the padding loop both rely on that.
				int i = 1;
				try
				{
					string connectString = Application.dataPath+"/Config/3DPPTLive.db";
					db = new DbAccess("Data Source ="+connectString);
					// The table has one text column holding one hash per cached page.
					if(!db.isTableExist("pptinfo"))
					{
						db.CreateTable("pptinfo", new string[]{"hash"}, new string[]{"text"});
					}
					pptHashs.Clear();
					using (SqliteDataReader dataReader = db.SimpleSelect("SELECT hash FROM pptinfo;"))
					{
						while(dataReader.Read())
						{
							pptHashs.Add(dataReader.GetString(0));
						}
						dataReader.Close();
					}
					// Pages go into slots 1, 2, 3 and so on, in the dictionary's enumeration
					// order.
					foreach (KeyValuePair<int, string> item in GetDataJson.PidAndHash) {
							// Stops after 50 pages; returning here skips the padding loop, which
							// is not needed with that many pages.
							if (i > 50)
							{
								picNumber = 50;
								upperAngleLimit = 360f/mCreateObjects.divisionNumNear * (picNumber -1);
								return;
							}
							UpdateTexture(item.Key, item.Value, i);//缓存老的贴图
							++i;
					}
				}
				catch(Exception ex)
				{
					// Any failure in the database or in a page load stops the remaining pages; the
					// pages loaded before it are kept, and padding below still runs.
					if (i > 1)
					{
						picNumber = i - 1;
						upperAngleLimit = 360f/mCreateObjects.divisionNumNear * (Math.Max(picNumber, 12) -1);
					}
					SQLError = ex.Message;
					if (SQLError != null) {
						UnityEngine.Debug.Log (SQLError);
					}
				}
				// Repeats pages 1 to picNumber into the empty slots up to 12. With 5 pages, slots
				// 6–10 get pages 1–5 and slots 11–12 get pages 1–2, then picNumber becomes 12.
				// With 12 or more pages, i is already past 12 and nothing happens.
				while (i<=12) {
						for (int m=1; m<=picNumber; m++) {
								LoadedTexture [i] = LoadedTexture [m];
								i++;
								if (i > 12) {
										picNumber = 12;
										return;
								}
						}
				}
		}

		/// <summary>
		/// Builds baseDir + hash + ".rgb" as a full path and throws if the result does not start
		/// with the resolved base folder, so a hash with ".." segments cannot point elsewhere. The
		/// exception stops loading through loadTexture2D's catch.
		/// </summary>
		private static string GetHashFilePath(string baseDir, string hash)
		{
			string basePath = Path.GetFullPath(baseDir);
			string fullPath = Path.GetFullPath(baseDir + hash + ".rgb");
			if (!fullPath.StartsWith(basePath, StringComparison.Ordinal))
			{
				throw new ArgumentException("Invalid page hash: " + hash);
			}
			return fullPath;
		}

		/// <summary>
		/// count is the LoadedTexture slot to fill, and showRatio is overwritten with the ratio the
		/// loader reports. The cache path is under Data in both branches.
		/// </summary>
		public static void UpdateTexture(int pid, string mHashString, int count)
		{
			string cachePath = GetHashFilePath(Application.dataPath+"/Data/", mHashString);
			// Hashes already in pptinfo are read as uncompressed bytes from the local Data folder.
			// Any other hash is read LZ4-compressed from the fixed folder, then decompressed and
			// cached.
			if (CommonVariables.pptHashs.Contains(mHashString))
			{
				Stopwatch watch = new Stopwatch();
				watch.Start();
				byte[] readBytes = File.ReadAllBytes(cachePath);
				LoadedTexture[count] = TCUtility.LoadTextureFromRGBFileEx3(readBytes, out showRatio);
				watch.Stop();
				watch.Reset();
			}
			else
			{
				Stopwatch watch = new Stopwatch();
				watch.Start();
				byte[] readBytes = File.ReadAllBytes(GetHashFilePath("C:\\Crystal_Presentation_3D\\DATA\\", mHashString));
				LZ4Sharp.ILZ4Decompressor decompressor = LZ4Sharp.LZ4DecompressorFactory.CreateNew();

				byte[] uncompressed = decompressor.Decompress(readBytes);
				LoadedTexture[count] = TCUtility.LoadTextureFromRGBFileEx3(uncompressed, out showRatio);
				watch.Stop();
				watch.Reset();
				// Evicts the first listed hash from both the table and the list before adding the
				// new one, so the count stays at itemNumber. Single quotes are doubled so that the
				// hash fits inside a SQL string literal.
				if(CommonVariables.pptHashs.Count == itemNumber)
				{
					//删去第一项
					db.Delete("pptinfo", new string[]{"hash"}, new string[]{"'"+CommonVariables.pptHashs[0].Replace("'", "''")+"'"});
					CommonVariables.pptHashs.RemoveAt(0);
					//添加新item
					CommonVariables.pptHashs.Add(mHashString);
					db.InsertHash("pptinfo", "'"+mHashString.Replace("'", "''")+"'");
					File.WriteAllBytes(cachePath, uncompressed);
				}
				else
				{
					// Below the limit the hash is simply appended. In both branches the
					// decompressed bytes are written to the Data path, so the next load of this
					// hash takes the uncompressed branch.
					CommonVariables.pptHashs.Add(mHashString);
					db.InsertHash("pptinfo", "'"+mHashString.Replace("'", "''")+"'");
					File.WriteAllBytes(cachePath, uncompressed);
				}
			}
		}
}
