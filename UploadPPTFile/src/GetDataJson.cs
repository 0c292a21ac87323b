/*
 * Fetches a JSON listing of entries from a server on port 21666 and parses it into static
 * collections that the rest of the program reads. connectToServer must run first: it stores the
 * host and credentials, downloads the listing into jsonContentDir, and creates UidOfUser,
 * lstBidAndName and PidAndHash. getUidOfUser and getDirTitleString then parse that cached text
 * again, each clearing its target collections before refilling them. getPidAndHash makes its own
 * request for one of_id and maps each p_id to its rgb_hash. Because all state is static, every
 * caller shares and replaces the same collections.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Pairs an entry's b_id with its file_title, as built by getDirTitleString.
/// </summary>
public class BidAndFileName
{
    public BidAndFileName(int bid, string fileName)
    {
        this.bid = bid;
        this.fileName = fileName;
    }

    public int bid { get; set; }
    public string fileName { get; set; }
}

public class GetDataJson
{
    public static string hostAddress;
    public static string userName;
    public static string password;

    private static string jsonContentDir;

    public static List<int> UidOfUser;
    // The viewer's lists: b_id and of_id per entry (getUidOfUser), title per entry (getDirTitleString).
    public static List<int> bidList = new List<int>();
    /// <summary>
    /// Alias for UidOfUser, so both names reach the same list; it is null until connectToServer
    /// runs.
    /// </summary>
    public static List<int> ofidList { get { return UidOfUser; } }
    public static List<string> dirTitleString = new List<string>();
    public static Dictionary<int, string> PidAndHash;

    public static List<BidAndFileName> lstBidAndName;

    public static int pictureNumber = 0;
    public static float showRatio;

    public static void connectToServer(string mHost, string mName, string mPassword)
    {
        hostAddress = mHost;
        userName = mName;
        password = mPassword;

        WebClient wc_dir = new WebClient();
        wc_dir.Proxy = null;
        // Setting Proxy to null makes WebClient connect directly, without the system proxy.
        byte[] rawDataDir = wc_dir.DownloadData("http://" + mHost + ":21666/rppt_n/webservice/get_all_entrys.php");
        jsonContentDir = Encoding.Default.GetString(rawDataDir);

        // New collections are created on each connect, so references taken before a reconnect keep
        // their old contents.
        UidOfUser = new List<int>();

        lstBidAndName = new List<BidAndFileName>();

        PidAndHash = new Dictionary<int, string>();
    }

    /// <summary>
    /// Replaces UidOfUser and bidList with one of_id and one b_id per entry under "dir_data"; a
    /// missing "dir_data" key makes the cast yield null and Count throws.
    /// </summary>
    public static void getUidOfUser()
    {
        // A top-level JSON array would make this cast throw; empty text gives null, which the
        // check below skips.
        JObject myObject = (JObject)JsonConvert.DeserializeObject(jsonContentDir);
        UidOfUser.Clear();
        bidList.Clear();
        if (myObject!=null)
        {
            JArray jsonArrDir =(JArray) myObject["dir_data"] ;
            if (jsonArrDir.Count > 0)
            {
                for (int i = 0; i < jsonArrDir.Count; i++)
                {
                    // Both lists are filled in the same pass, so index i in UidOfUser and in
                    // bidList belongs to the same entry, e.g. of_id "7" becomes 7.
                    UidOfUser.Add(Convert.ToInt32(jsonArrDir[i]["of_id"].ToString()));
                    bidList.Add(Convert.ToInt32(jsonArrDir[i]["b_id"].ToString()));
                }
            }
        }
    }

    /// <summary>
    /// Fills lstBidAndName and dirTitleString in one pass, so both hold one item per "dir_data"
    /// entry in the same order; a missing "dir_data" throws here as in getUidOfUser.
    /// </summary>
    public static void getDirTitleString()
    {
        JObject myObject = (JObject)JsonConvert.DeserializeObject(jsonContentDir);
        lstBidAndName.Clear();
        dirTitleString.Clear();
        if (myObject != null)
        {
            JArray jsonArrDir = (JArray)myObject["dir_data"];
            if (jsonArrDir.Count > 0)
            {
                for (int i = 0; i < jsonArrDir.Count; i++)
                {
                    // int.Parse throws FormatException if b_id is not numeric, and a missing key
                    // throws on ToString.
                    int bid = int.Parse(jsonArrDir[i]["b_id"].ToString());
                    BidAndFileName bidAndName = new BidAndFileName(bid, jsonArrDir[i]["file_title"].ToString());
                    lstBidAndName.Add(bidAndName);
                    dirTitleString.Add(bidAndName.fileName);
                }
            }
        }
    }

    /// <summary>
    /// Needs connectToServer first for hostAddress and PidAndHash. The map is cleared only after
    /// the download succeeds, so a failed request leaves the previous contents.
    /// </summary>
    public static void getPidAndHash(int of_id)
    {
        WebClient wc_pid_hash = new WebClient();
        byte[] rawData = wc_pid_hash.DownloadData("http://" + hostAddress + ":21666/rppt_n/webservice/get_pids.php?of_id=" + of_id);
        string jsonContent = Encoding.Default.GetString(rawData);
        PidAndHash.Clear();
        JObject myObject = (JObject)JsonConvert.DeserializeObject(jsonContent);
        if (myObject != null)
        {
            JArray jsonArr = (JArray)myObject["pids"];
            if (jsonArr.Count > 0)
            {
                for (int i = 0; i < jsonArr.Count; i++)
                {
                    // Dictionary.Add throws ArgumentException if the response repeats a p_id.
                    PidAndHash.Add(Convert.ToInt32(jsonArr[i]["p_id"].ToString()), jsonArr[i]["rgb_hash"].ToString());
                }
            }
        }
    }
}
