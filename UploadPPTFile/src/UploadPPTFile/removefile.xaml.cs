/*
 * Window that lists the server's entries and deletes the checked ones. On construction it
 * reconnects through GetDataJson and turns each b_id and title into a ServerFileData row. Each row
 * is stored in two collections that hold the same objects in the same order. Clicking a title
 * toggles that row's check mark. The Remove button calls the delete endpoint for each checked row,
 * stops at the first failure, and then drops the checked rows from both collections.
 */
using webservice_e;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UploadPPTFile
{
    /// <summary>
    /// One row of the list: check state, full name, shortened display name and the server's b_id.
    /// </summary>
    public class ServerFileData
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ServerFileData(bool bChecked, string fileName)
        {
            this.bChecked = bChecked;
            this.fileName = fileName;
            // Names over 45 characters show their first 45 plus "...", so a 50-character name
            // displays as 48 characters; fileName keeps the full text.
            if (fileName.Length>45)
            {
                displayFileName = fileName.Substring(0, 45)+"...";
            }
            else
            {
                displayFileName = fileName;
            }
        }

        /// <summary>
        /// 复选框是否被选
        /// </summary>
        public bool bChecked
        {
            get;
            set;
        }

        /// <summary>
        /// 文件名
        /// </summary>
        public string fileName
        {
            get;
            set;
        }

        public string displayFileName
        {
            get;
            set;
        }

        /// <summary>
        /// 服务器上的条目id
        /// </summary>
        public int bid
        {
            get;
            set;
        }
    }

    /// <summary>
    /// RemoveFile.xaml 的交互逻辑
    /// </summary>
    public partial class RemoveFile : Window
    {
        /// <summary>
        /// lstServerFileData is the list's item source; lstServerFileDataBak holds the same objects
        /// in the same order and is what the list is rebuilt from.
        /// </summary>
        public ObservableCollection<ServerFileData> lstServerFileData = new ObservableCollection<ServerFileData>();
        public ObservableCollection<ServerFileData> lstServerFileDataBak = new ObservableCollection<ServerFileData>();

        public RemoveFile()
        {
            InitializeComponent();
            GetFileDataFromServer();
        }

        private void GetFileDataFromServer()
        {
            // Passes user "common" with an empty password; this re-downloads the listing and
            // resets GetDataJson's shared collections before the titles are read.
            GetDataJson.connectToServer(MainWindow.hostIpAddress, "common", "");
            GetDataJson.getDirTitleString();

            foreach (BidAndFileName bidAndName in GetDataJson.lstBidAndName)
            {
                ServerFileData fileData = new ServerFileData(false, bidAndName.fileName);
                fileData.bid = bidAndName.bid;
                lstServerFileData.Add(fileData);
                // The same object goes into both collections, so a change to bChecked through
                // either one shows in the other.
                lstServerFileDataBak.Add(fileData);
            }
        }

        private void RemoveFile_Load(object sender, RoutedEventArgs e)
        {
            lstServerFile.ItemsSource = lstServerFileData;
        }

        private void ButtonClick_Remove(object sender, RoutedEventArgs e)
        {
            foreach (ServerFileData data in lstServerFileData)
            {
                if (data.bChecked)
                {
                    if (!RemoveFileFromServer(data.bid))
                    {
                        // RemoveFileFromServer has already shown the error and closed this window,
                        // so no further deletes are tried.
                        break;
                    }
                }
            }

            RefreshFileDisplayAfterRemove();
        }

        /// <summary>
        /// 删除服务器上选中的文件后，更新显示
        /// </summary>
        private void RefreshFileDisplayAfterRemove()
        {
            // Removing by the same index from both collections depends on their matching order;
            // stepping i back re-checks the row that moved into the freed slot. With A and B
            // checked and C not: A goes at i=0, B moves to 0 and goes next, then C stays.
            for (int i = 0; i < lstServerFileData.Count; i++)
            {
                if (lstServerFileData[i].bChecked)
                {
                    lstServerFileDataBak.RemoveAt(i);
                    lstServerFileData.RemoveAt(i);
                    i = i - 1;
                }
            }
        }

        /// <summary>
        /// 从服务器删除文件
        /// </summary>
        private bool RemoveFileFromServer(int bid)
        {
            // The entry is chosen only by the b_id in the query string.
            string strUrl = string.Format("http://{0}:21666/rppt_n/webservice/delete_user_entry.php?b_id={1}",
                                            MainWindow.hostIpAddress, bid);
            try
            {
                WebServicePostData mySvc = new WebServicePostData();
                HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(strUrl);

                mySvc.PostData(req);

                // The response is read to the end before closing; an error while creating, sending
                // or reading the request ends up in the catch.
                WebResponse response = req.GetResponse();
                Stream resultStream = response.GetResponseStream();

                StreamReader sr = new StreamReader(resultStream);
                string responseData = sr.ReadToEnd();
                response.Close();
            }
            catch (Exception)
            {
                // Returning false makes ButtonClick_Remove stop its loop.
                MyMsgBox_Fail mb = new MyMsgBox_Fail("      Remove from Magic 3D PPT Fail");
                mb.Show();
                this.Close();
                return false;
            }
            return true;
        }

        private void ButtonClick_Min(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void ButtonClick_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Layout_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Clicking a title toggles the entry it shows, even when other truncated names share its
        /// first 45 characters; the list is rebuilt so the check boxes redraw.
        /// </summary>
        private void MouseLeftButtonDown_SelectItem(object sender, MouseButtonEventArgs e)
        {
            lstServerFileData.Clear();
            TextBlock tb = (sender as TextBlock);
            // The row is matched by the object bound to the clicked TextBlock, not by its name.
            for (int i = 0; i < lstServerFileDataBak.Count; i++)
            {
                if (tb.DataContext == lstServerFileDataBak[i])
                {
                    lstServerFileDataBak[i].bChecked = !lstServerFileDataBak[i].bChecked;
                }
                
                lstServerFileData.Add(lstServerFileDataBak[i]);
            }
            lstServerFile.ItemsSource = lstServerFileData;
        }
    }

}
