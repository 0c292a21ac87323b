/*
 * Client for the conversion web service on the local machine, where each method makes one HTTP
 * request on a shared WebClient. Each request is either a GET with query parameters or a form POST
 * for pages and entry records. Inst creates the single instance on first use.
 */
using System;
using System.Collections.Specialized;
using System.Net;

namespace LordeTra.TelnoNo
{
    
    class WebService
    {
        private const string url = "http://127.0.0.1:21666/rppt_n/webservice/";
        private WebClient wClient;
        
        private static WebService instance = null;
        private WebService()
        {
            wClient = new WebClient();
            // With no proxy, requests go straight to the local address.
            wClient.Proxy = null;
        }
        public static WebService Inst
        {
            get
            {
                if(instance == null)
                {
                    instance = new WebService();
                }
                return instance;
            }
        }
        public void DeleteByFileHash(string fileHash)
        {
            wClient.DownloadString(url + string.Format("delete_by_file_hash.php?hash={0}", fileHash));
        }
        /// <summary>
        /// Callers send 0 to 100 for progress, -2 for failure, and the entry id as b_id together
        /// with 100; otherwise b_id goes as -1.
        /// </summary>
        public void UpdatePercent(string guidSession, int percent, int b_id = -1)
        {
            wClient.DownloadString(url + string.Format("update_percent.php?guidSession={0}&percent={1}&b_id={2}", guidSession, percent, b_id));
        }
        /// <summary>
        /// Both byte arrays go Base64-encoded as form fields, and the response body is only printed
        /// to the console.
        /// </summary>
        public void AddNewPage(int of_id, string hashValue, byte[] pic_bytes, byte[] lz4_v3_bytes)
        {
            NameValueCollection formData = new NameValueCollection();
            formData.Add("of_id", Convert.ToString(of_id));
            formData.Add("hashValue", hashValue);
            formData.Add("pic", Convert.ToBase64String(pic_bytes));
            formData.Add("rgb", Convert.ToBase64String(lz4_v3_bytes));
            byte[] result = wClient.UploadValues(url+"add_new_page.php", "POST", formData);
            string ms = System.Text.Encoding.UTF8.GetString(result);
            Console.WriteLine(ms);
        }
        /// <summary>
        /// Expects a reply of the form id,flag: the id goes to of_id, and true is returned only
        /// when the flag is exactly "true". A reply without a comma throws
        /// IndexOutOfRangeException.
        /// </summary>
        public bool CreateNewOfId(string hashValue, out int of_id)
        {
            string result = wClient.DownloadString(url + "create_origin_file.php?filehash=" + hashValue);
            var ret= result.Split(',');
            of_id = Convert.ToInt32(ret[0]);
            //非true表示文件已存在舊的轉檔結果
            if (ret[1] == "true")
                return true;

            return false;
        }
        /// <summary>
        /// The response body must be the new entry id as a plain integer, or Convert.ToInt32 throws
        /// FormatException.
        /// </summary>
        public int CreateUserEntryRecord(string userName, string fileTitle, int of_id)
        {
            NameValueCollection formData = new NameValueCollection();
            formData.Add("USERNAME", userName);
            formData.Add("FILETITLE", fileTitle);
            formData.Add("OF_ID", of_id.ToString());
            byte[] result = wClient.UploadValues(url + "create_user_entry.php", "POST", formData);
            return Convert.ToInt32( System.Text.Encoding.UTF8.GetString(result) );
        }
    }
}
