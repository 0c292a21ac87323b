/*
 * Registers shell context-menu entries, then acts on the mode App chose from the command line:
 * upload and show send the file to the conversion server, and remove hands off to a RemoveFile
 * window. UploadFile posts the file as multipart form data and stores the identifier the server
 * replies with. A one-second timer then calls GetUploadPercent, which polls with that identifier,
 * updates the progress display, and stops itself on completion or failure. In show mode,
 * completion passes the server's uid to a viewer program, either by launching it or, if it already
 * runs, over a local TCP socket. The server address comes from an XML config file beside the
 * executable and must be read before any upload.
 */
namespace UploadPPTFile
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using System.Xml;
    using webservice_e;
    using Microsoft.Win32;

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Ticks on the UI thread every second once enabled; each tick performs one status poll.
        /// </summary>
        private DispatcherTimer statusTimer = new DispatcherTimer();
        private const string relativeConfigPath = "\\Magic 3D PPT_Data\\Config\\3DPPTConfig.xml";
        /// <summary>
        /// Host part of every request URL; it is static and assigned once in the constructor.
        /// </summary>
        public static string hostIpAddress;
        private string currentWorkingDir;
        /// <summary>
        /// Null until an upload's reply has been read.
        /// </summary>
        private string guidUploadFile;
        /// <summary>
        /// Stays null when the executable path has no backslash, which makes GetIpAddress fall back
        /// to loopback.
        /// </summary>
        private string configFileName;

        public MainWindow()
        {
            this.InitializeComponent();
            try
            {
                string fileName = Process.GetCurrentProcess().MainModule.FileName;
                // The menu commands run this same executable; "%1" becomes the clicked file's
                // quoted path, and the trailing word selects the mode in App.Application_Startup.
                AddMenuItem("Convert to 3D", fileName + " \"%1\" upload");
                AddMenuItem("Show by Magic 3D PPT", fileName + " \"%1\" show");
                // The folder-background entry passes no arguments, so App leaves opeMode at
                // REMOVE_FILE, and a launch from it opens the removal window.
                AddMenuItemV2("Remove from Magic 3D PPT", fileName);
                // Example: C:\Tools\Up.exe gives currentWorkingDir C:\Tools and a config path
                // beneath it; the viewer executable is also looked for in that directory.
                int lastSlash = fileName.LastIndexOf('\\');
                if (lastSlash == -1)
                {
                    currentWorkingDir = "";
                }
                else
                {
                    currentWorkingDir = fileName.Substring(0, lastSlash);
                    configFileName = currentWorkingDir + relativeConfigPath;
                }
                // Must run before UploadFile, because every URL is built from hostIpAddress.
                hostIpAddress = GetIpAddress(configFileName);
                this.statusTimer.Interval = TimeSpan.FromMilliseconds(1000.0);
                // The handler is wired now but left off, since polling without an upload
                // identifier would have nothing to ask about.
                this.statusTimer.Tick += new EventHandler(this.GetUploadPercent);
                this.statusTimer.IsEnabled = false;
                // Upload and show transfer the file identically; they differ only in the labels
                // made visible and in whether GetUploadPercent launches the viewer at completion.
                if (App.opeMode == App.UPLOAD_FILE)
                {
                    loading.Visibility = Visibility.Visible;
                    dotAnimationUpload.Visibility = Visibility.Visible;
                    UploadFile(App.sendFilePath);
                }
                else if (App.opeMode == App.SHOW_FILE)
                {
                    converting.Visibility = Visibility.Visible;
                    dotAnimationConvert.Visibility = Visibility.Visible;
                    UploadFile(App.sendFilePath);
                }
                else if (App.opeMode == App.REMOVE_FILE)
                {
                    (new RemoveFile()).Show();
                    // This window closes immediately, so the RemoveFile window is all the user
                    // sees.
                    this.Close();
                }


            }
            catch (Exception ex)
            {
                // Any exception the called methods do not handle themselves is shown as its
                // message, and the window stays open.
                MessageBox.Show(ex.Message);
            }

        }

        // 添加菜单
        private void AddMenuItem(string name, string programPath)
        {
            // Writes HKEY_CLASSES_ROOT\*\shell\<name>\Command with programPath as its default
            // value, which puts the entry on the context menu of every file type; any failure is
            // swallowed, and startup continues without the menu.
            try
            {
                // 命令行只需添加到*下就可以了 
                RegistryKey starKey = Registry.ClassesRoot.OpenSubKey(@"*\shell", true);
                // The shell key is created when absent so the entry can still be added.
                if (starKey == null)
                {
                    starKey = Registry.ClassesRoot.CreateSubKey(@"*\shell");
                }
                // CreateSubKey opens an existing key, so running this on every start overwrites
                // the same entries rather than duplicating them.
                RegistryKey menuKey = starKey.CreateSubKey(name);
                RegistryKey commandKey = menuKey.CreateSubKey("Command");
                commandKey.SetValue(string.Empty, programPath);
                commandKey.Close();
                menuKey.Close();
                starKey.Close();
            }
            catch (Exception ex)
            {
            }
        }

        // 添加删除菜单
        private void AddMenuItemV2(string name, string programPath)
        {
            // Same registration under Directory\Background\shell, the context menu shown for the
            // empty area of a folder window.
            try
            {
                RegistryKey starKey = Registry.ClassesRoot.OpenSubKey(@"Directory\Background\shell", true);
                if (starKey == null)
                {
                    starKey = Registry.ClassesRoot.CreateSubKey(@"Directory\Background\shell");
                }
                RegistryKey menuKey = starKey.CreateSubKey(name);
                RegistryKey commandKey = menuKey.CreateSubKey("Command");
                commandKey.SetValue(string.Empty, programPath);
                commandKey.Close();
                menuKey.Close();
                starKey.Close();
            }
            catch (Exception ex)
            {
            }
        }

        private string GetIpAddress(string fileName)
        {
            string retIp = "";
            XmlElement xmlElem = null;
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the file are not fetched.
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.Load(fileName);
                xmlElem = xmlDoc.DocumentElement;
                XmlElement xe = (XmlElement)xmlElem.SelectSingleNode("/pq_3dppt/server_ip");
                retIp = xe.InnerText;
            }
            catch (Exception ex)
            {
                retIp = "127.0.0.1";
            }

            return retIp;
        }

        // 判断上传文件类型
        private bool IsValidFile(string fileNamePath)
        {
            // Returns false with no message when there is no dot; the extension check ignores
            // case, so "PPTX" passes.
            int lastPoint = fileNamePath.LastIndexOf('.');
            if (lastPoint == -1)
                return false;
            // Takes everything after the last dot. For "C:\a.b\report" the extension becomes
            // "b\report", which is rejected.
            string fileType = fileNamePath.Substring(lastPoint + 1, fileNamePath.Length - lastPoint - 1).ToLower();
            if (fileType != "ppt" && fileType != "pptx" && fileType != "doc" && fileType != "docx" &&
                fileType != "xls" && fileType != "xlsx" && fileType != "pdf")
            {
                MyMsgBox_Fail myMessageBox = new MyMsgBox_Fail("             Wrong file type, please check!");
                myMessageBox.Show();
                return false;
            }
            return true;
        }

        private void UploadFile(string fileNamePath)
        {
            // An invalid path closes this window at once, whether it came from the command line or
            // from a drop.
            if (!IsValidFile(fileNamePath))
            {
                this.Close();
                return;
            }
            string showFilePath = "";
            // Long paths are shortened for display: a 60-character path shows its first 40
            // characters plus "...", while paths of up to 45 characters are shown whole.
            if (fileNamePath.Length > 45)
            {
                showFilePath = fileNamePath.Substring(0, 40) + "...";
            }
            else
            {
                showFilePath = fileNamePath;
            }
            // 设置路径文本
            this.Dispatcher.Invoke(DispatcherPriority.Normal,new Action(delegate {  
                // Both callers run on the UI thread, so this delegate executes immediately inside
                // Invoke.
                this.tbCurrentFile.Text = showFilePath;
                this.tbCurrentFile.Foreground = Brushes.White;  
            }));

            try
            {
                // 读文件到内存
                FileInfo fi = new FileInfo(fileNamePath);
                long FileSize = fi.Length;
                FileStream fs = new FileStream(fileNamePath, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fs);
                // The whole file is held in memory and is copied again into the multipart buffer
                // before sending.
                byte[] FileContent = br.ReadBytes((int)FileSize);
                br.Close();
                fs.Close();
                fs.Dispose();
                
                // 上传文件到主程序
                WebServicePostData upd = new WebServicePostData();
                upd.AddUploadFile("file", Path.GetFileName(fileNamePath), FileContent);
                // Every request goes over plain HTTP to fixed port 21666 on hostIpAddress.
                string upFileUrl = string.Format("http://{0}:21666/rppt_n/webservice/save_file.php", hostIpAddress);
                HttpWebRequest wra = (HttpWebRequest)WebRequest.Create(upFileUrl);
                upd.PostData(wra);
                WebResponse webre = wra.GetResponse();
                Stream st = webre.GetResponseStream();
                StreamReader dsr = new StreamReader(st);
                // Only the first line of the reply is kept; it becomes the guid query value of
                // every status poll.
                guidUploadFile = dsr.ReadLine();
                webre.Close();
            }
            catch (Exception ex)
            {
                // A failed upload is reported and nothing is polled.
                MyMsgBox_Fail myMessageBox = new MyMsgBox_Fail("      Upload to Magic 3D PPT Fail");
                myMessageBox.Show();
                return;
            }
            // Polling and the animation start only after the upload went through.
            this.statusTimer.IsEnabled = true;
            this.StartAnimationProcess();
        }

        /// <summary>
        /// Each tick POSTs an empty multipart body, holding only the closing boundary, and expects
        /// "percent,uid" as text. For example, "57,12" shows 57% and keeps polling, while "100,12"
        /// stops the timer and the animations and, in show mode, hands uid 12 to the viewer.
        /// </summary>
        private void GetUploadPercent(object sender, EventArgs e)
        {
            try
            {
                WebServicePostData post = new WebServicePostData();
                string upFileUrl = string.Format("http://{0}:21666/rppt_n/webservice/get_upload_status.php?guid={1}", hostIpAddress, guidUploadFile);
                HttpWebRequest wra = (HttpWebRequest)WebRequest.Create(upFileUrl);
                post.PostData(wra);
                WebResponse webre = wra.GetResponse();
                Stream st = webre.GetResponseStream();
                StreamReader dsr = new StreamReader(st);
                string str = dsr.ReadToEnd();
                webre.Close();

                string[] strRet = str.Split(new char[] { ',' });
                // A reply without a comma leaves the display unchanged and the timer running, so
                // the next tick asks again.
                if (strRet.Length < 2)
                    return;

                int percent = 0;
                // An empty field counts as 0, so ",12" reads as 0 percent with uid 12.
                if (strRet[0] != "" )
                    percent = int.Parse(strRet[0]);
                int uid = 0;
                if (strRet[1] != "")
                    uid = int.Parse(strRet[1]);
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    this.tbUploadPercent.Text = string.Format("{0}%", percent);
                    this.tbUploadPercent.Foreground = Brushes.White;
                    this.pbUploadPercent.Value = percent;
                }));
            
                // Values above 100 also count as complete.
                if (percent >= 100)
                {
                    this.statusTimer.IsEnabled = false;
                    StopAnimationProcess();
                    if (App.opeMode == App.SHOW_FILE)
                    {
                        // In upload mode, completion only shows the finished state, and the window
                        // stays open.
                        this.ShowWith3dPPT(uid);
                    }
                }
                // The converter marks a failed conversion -2: polling stops and the user is told.
                else if (percent < 0)
                {
                    this.statusTimer.IsEnabled = false;
                    MyMsgBox_Fail myMessageBox = new MyMsgBox_Fail("      Convert to 3D Fail");
                    myMessageBox.Show();
                }
            }
            catch (Exception ex)
            {
                // An unreachable server or a non-numeric field skips this tick, as a short reply does.
            }
        }

        /// <summary>
        /// The viewer is expected in the same directory as this executable.
        /// </summary>
        private void ShowWith3dPPT(int uid)
        {
            string fileName = currentWorkingDir + "\\Magic 3D PPT.exe";
            Start3DPPT(fileName, uid);
        }

        private void Start3DPPT(string fileName, int uid)
        {
            // If a viewer process already runs, the uid goes to it over a socket, no second
            // instance starts, and this window stays open.
            if (CheckProgramExist())
            {
                SendUidWithSocket(uid);
                return;
            }
            // Otherwise the viewer starts with the uid on its command line and this window closes;
            // if starting fails, the error is ignored and the window stays open.
            try
            {
                ProcessStartInfo info = new ProcessStartInfo
                {
                    FileName = fileName,
                    Arguments = string.Format("-single-instance -popupwindow uid={0}", uid)
                };
                Process.Start(info);
                this.Close();
            }
            catch (Exception ex)
            {
            }
        }

        private void MyDragEnter(object sender, DragEventArgs e)
        {
            // Only file drops are accepted, and they show the Link cursor; any other data shows
            // the no-drop cursor.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effects = DragDropEffects.Link;
            else
                e.Effects = DragDropEffects.None;
        }

        private void MyDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;

            // Only the first of several dropped files is uploaded.
            string fileName = ((Array)e.Data.GetData(DataFormats.FileDrop)).GetValue(0).ToString();
            // A drop starts a new upload in whichever mode the program was launched with, so in
            // show mode the dropped file is also opened in the viewer on completion.
            UploadFile(fileName);
        }

        #region MouseDown_M
        private void Layout_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove requires the left button to be down, hence the check; it lets the user
                // move the window by dragging this element.
                this.DragMove();
            }
        }
        #endregion

        // 开始动画
        private void StartAnimationProcess()
        {
            // Both storyboards come from the window resources and loop until StopAnimationProcess
            // stops them.
            Storyboard sb = (this.Resources["dotAn"]) as Storyboard;
            sb.RepeatBehavior = RepeatBehavior.Forever;
            sb.Begin();
            sb = (this.Resources["arrowAn"]) as Storyboard;
            sb.RepeatBehavior = RepeatBehavior.Forever;
            sb.Begin();
        }

        // 停止动画
        private void StopAnimationProcess()
        {
            // Called only when the status reaches 100: the looping storyboards stop, completeAn
            // plays once, and the progress indicators are hidden.
            Storyboard sb = (this.Resources["dotAn"]) as Storyboard;
            sb.Stop();
            sb = (this.Resources["arrowAn"]) as Storyboard;
            sb.Stop();
            sb = (this.Resources["completeAn"]) as Storyboard;
            sb.Begin();
            loading.Text = "Converted to 3D Complete!";
            loading.Foreground = Brushes.White;
            arrowAnimation.Visibility = Visibility.Hidden;
            dotAnimationUpload.Visibility = Visibility.Hidden;
            dotAnimationConvert.Visibility = Visibility.Hidden;
        }

        private void MouseDown_Close(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void MouseDown_Min(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private bool CheckProgramExist()
        {
            // Any running process with exactly the viewer's name, compared without the .exe
            // extension and case-sensitively, counts as a match.
            Process[] ProcessList = Process.GetProcesses();
            foreach (Process t in ProcessList)
            {
                if (t.ProcessName == "Magic 3D PPT")
                    return true;
            }
            return false;
        }

        private void SendUidWithSocket(int uid)
        {
            // The viewer is reached on fixed port 10006 at the first IPv4 address of this host's
            // DNS entry, not necessarily at loopback.
            string localIp = GetLocalIp();

            IPAddress ip = IPAddress.Parse(localIp);
            Socket clientSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                // 服务器ip地址、端口
                clientSock.Connect(new IPEndPoint(ip, 10006));

                // The first packet is 12 bytes: a 4-byte header value, the packet length 12, then
                // the uid, each as BitConverter bytes in the machine's native byte order.
                int pLen = 12;
                byte[] packet = new byte[pLen];
                byte[] hdr = BitConverter.GetBytes(1347551234);
                // The copy happens in the for header itself, one byte per pass, until l reaches 4.
                for (int l = 0; l < 4; packet[l] = hdr[l], l++) ;
                hdr = BitConverter.GetBytes(pLen);
                for (int l = 0; l < 4; packet[l + 4] = hdr[l], l++) ;
                hdr = BitConverter.GetBytes(uid);
                for (int l = 0; l < 4; packet[l + 8] = hdr[l], l++) ;
                clientSock.Send(packet);

                // 第二个包
                pLen = 8;
                // The second packet reuses the buffer and overwrites only its first 8 bytes with
                // another header value and length 8; only those 8 bytes are sent, so the leftover
                // uid bytes are not transmitted.
                hdr = BitConverter.GetBytes(1347551235);
                for (int l = 0; l < 4; packet[l] = hdr[l], l++) ;
                hdr = BitConverter.GetBytes(pLen);
                for (int l = 0; l < 4; packet[l + 4] = hdr[l], l++) ;
                clientSock.Send(packet, pLen, SocketFlags.None);
            }
            catch (Exception ex)
            {

            }

            // Shutdown runs after the catch as well, only on a connected socket: if Connect failed,
            // it would throw.
            if (clientSock.Connected)
                clientSock.Shutdown(SocketShutdown.Both);
            // Close releases the socket in every case, whether or not it ever connected.
            clientSock.Close();
        }

        /// <summary>
        /// 获取本机Ip地址
        /// </summary>
        private string GetLocalIp()
        {
            // Returns the first IPv4 entry in the host's address list; if there is none, or the
            // DNS lookup throws, loopback is returned.
            try
            {
                string hn = Dns.GetHostName();
                IPHostEntry ipe = Dns.GetHostEntry(hn);
                for (int i = 0; i < ipe.AddressList.Length; i++)
                {
                    if (ipe.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                    {
                        return ipe.AddressList[i].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return "127.0.0.1";
        }
    }
}
