// Stand-in for the project's web service: the /rppt_n/webservice/*.php pages with the request and
// reply formats their callers use (the converter's WebService, the upload tool, the viewer's
// GetDataJson and UploadFileToServer). Its tables live in memory for the server's lifetime.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace WebService
{
    public class Server
    {
        // The user the converter is started for; the upload callers send no user name.
        public const string UploadUser = "common";

        private class OriginFile
        {
            public int OfId;
            public string Hash;
            public List<Page> Pages = new List<Page>();
        }

        private class Page
        {
            public int PId;
            public string RgbHash;
            public byte[] Pic;
        }

        private class Entry
        {
            public int BId;
            public int OfId;
            public string Title;
            public string User;
        }

        private class Status
        {
            public int Percent;
            public int BId;
        }

        private readonly Settings settings;
        private readonly HttpListener listener = new HttpListener();
        private Thread thread;

        private readonly Dictionary<string, OriginFile> originByHash = new Dictionary<string, OriginFile>();
        private readonly Dictionary<int, OriginFile> originById = new Dictionary<int, OriginFile>();
        private readonly List<Entry> entries = new List<Entry>();
        private readonly Dictionary<string, Status> statuses = new Dictionary<string, Status>();
        private int lastOfId, lastPId, lastBId;

        public Server(Settings settings)
        {
            this.settings = settings;
        }

        public string Prefix
        {
            get { return string.Format("http://{0}:{1}/rppt_n/webservice/", settings.Address, settings.Port); }
        }

        public void Start()
        {
            listener.Prefixes.Add(Prefix);
            listener.Start();
            thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
            thread.Join();
        }

        // One request at a time, so the tables need no lock.
        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                HttpListenerRequest request = context.Request;
                MemoryStream body = new MemoryStream();
                request.InputStream.CopyTo(body);
                int code = 200;
                string reply;
                try
                {
                    reply = Answer(Path.GetFileName(request.Url.AbsolutePath), request, body.ToArray());
                    if (reply == null)
                    {
                        code = 404;
                        reply = "no such page";
                    }
                }
                catch (Exception e)
                {
                    code = 500;
                    reply = e.Message;
                }
                Console.WriteLine("{0} {1} {2}", request.HttpMethod, request.Url.PathAndQuery, code);
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.StatusCode = code;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Answer(string page, HttpListenerRequest request, byte[] body)
        {
            NameValueCollection query = request.QueryString;
            switch (page)
            {
                case "create_origin_file.php": return CreateOriginFile(query["filehash"]);
                case "update_percent.php": return UpdatePercent(query["guidSession"], Convert.ToInt32(query["percent"]), Convert.ToInt32(query["b_id"]));
                case "add_new_page.php": return AddNewPage(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)));
                case "create_user_entry.php": return CreateUserEntry(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)));
                case "delete_by_file_hash.php": return DeleteByFileHash(query["hash"]);
                case "save_file.php": return SaveFile(request.ContentType, body);
                case "get_upload_status.php": return GetUploadStatus(query["guid"]);
                case "get_all_entrys.php": return GetAllEntries();
                case "get_pids.php": return GetPids(Convert.ToInt32(query["of_id"]));
                case "delete_user_entry.php": return DeleteUserEntry(Convert.ToInt32(query["b_id"]));
            }
            return null;
        }

        // "of_id,true" for a new hash, "of_id,false" when the hash already has a result.
        private string CreateOriginFile(string hash)
        {
            if (string.IsNullOrEmpty(hash))
                throw new ArgumentException("no filehash");
            OriginFile origin;
            if (originByHash.TryGetValue(hash, out origin))
                return origin.OfId + ",false";
            origin = new OriginFile { OfId = ++lastOfId, Hash = hash };
            originByHash[hash] = origin;
            originById[origin.OfId] = origin;
            return origin.OfId + ",true";
        }

        private string UpdatePercent(string guid, int percent, int bId)
        {
            statuses[guid] = new Status { Percent = percent, BId = bId };
            return "true";
        }

        // Keeps the page and writes its LZ4 bytes where the viewer reads them.
        private string AddNewPage(NameValueCollection form)
        {
            OriginFile origin = originById[Convert.ToInt32(form["of_id"])];
            Page page = new Page { PId = ++lastPId, RgbHash = form["hashValue"], Pic = Convert.FromBase64String(form["pic"]) };
            File.WriteAllBytes(settings.DataPrefix + page.RgbHash + ".rgb", Convert.FromBase64String(form["rgb"]));
            origin.Pages.Add(page);
            return page.PId.ToString();
        }

        // The reply is the new b_id and nothing else.
        private string CreateUserEntry(NameValueCollection form)
        {
            Entry entry = new Entry { BId = ++lastBId, OfId = Convert.ToInt32(form["OF_ID"]), Title = form["FILETITLE"], User = form["USERNAME"] };
            entries.Add(entry);
            return entry.BId.ToString();
        }

        // Removes the origin file and its pages; a page file goes when no other page holds its hash.
        private string DeleteByFileHash(string hash)
        {
            OriginFile origin;
            if (!originByHash.TryGetValue(hash, out origin))
                return "false";
            originByHash.Remove(hash);
            originById.Remove(origin.OfId);
            foreach (Page page in origin.Pages)
            {
                if (!PageHashInUse(page.RgbHash))
                    File.Delete(settings.DataPrefix + page.RgbHash + ".rgb");
            }
            return "true";
        }

        private bool PageHashInUse(string rgbHash)
        {
            foreach (OriginFile origin in originById.Values)
                foreach (Page page in origin.Pages)
                    if (page.RgbHash == rgbHash)
                        return true;
            return false;
        }

        // Keeps the multipart field "file" as <upload dir>/<guid>/<its name>; the reply's first line
        // is the guid. The converter, if one is set, is started for it as the real server does.
        private string SaveFile(string contentType, byte[] body)
        {
            string boundary = contentType.Substring(contentType.IndexOf("boundary=") + "boundary=".Length);
            string fileName;
            byte[] content;
            ReadFilePart(body, boundary, "file", out fileName, out content);

            string guid = Guid.NewGuid().ToString();
            string dir = Path.Combine(settings.UploadDir, guid);
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, Path.GetFileName(fileName));
            File.WriteAllBytes(path, content);
            statuses[guid] = new Status { Percent = 0, BId = -1 };

            if (settings.Converter != null)
                StartConverter(guid, path, fileName);
            return guid + "\r\n";
        }

        // Runs "<converter command> FILE <guid> <path> <Base64 of the title's UTF-8> <user>" in the
        // upload folder, so its ERROR.LOG and work files sit beside the uploads.
        private void StartConverter(string guid, string path, string title)
        {
            string command = settings.Converter.Trim();
            int space = command.IndexOf(' ');
            ProcessStartInfo info = new ProcessStartInfo(space < 0 ? command : command.Substring(0, space));
            info.Arguments = (space < 0 ? "" : command.Substring(space + 1) + " ") + string.Format("FILE {0} \"{1}\" {2} {3}",
                guid, path, Convert.ToBase64String(Encoding.UTF8.GetBytes(title)), UploadUser);
            info.UseShellExecute = false;
            info.WorkingDirectory = settings.UploadDir;
            Process.Start(info).Dispose();
        }

        private static void ReadFilePart(byte[] body, string boundary, string field, out string fileName, out byte[] content)
        {
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int at = IndexOf(body, delimiter, 0);
            while (at >= 0)
            {
                int partStart = at + delimiter.Length;
                int next = IndexOf(body, delimiter, partStart);
                if (next < 0)
                    break;
                int headersEnd = IndexOf(body, headerEnd, partStart);
                if (headersEnd >= 0 && headersEnd < next)
                {
                    string headers = Encoding.UTF8.GetString(body, partStart, headersEnd - partStart);
                    Match match = Regex.Match(headers, "name=\"([^\"]*)\"; filename=\"([^\"]*)\"");
                    if (match.Success && match.Groups[1].Value == field)
                    {
                        // The CRLF before the next delimiter belongs to the delimiter.
                        int contentStart = headersEnd + headerEnd.Length;
                        content = new byte[next - 2 - contentStart];
                        Array.Copy(body, contentStart, content, 0, content.Length);
                        fileName = match.Groups[2].Value;
                        return;
                    }
                }
                at = next;
            }
            throw new InvalidDataException("no file part named " + field);
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }

        // "percent,b_id"; nothing for a session the server does not know.
        private string GetUploadStatus(string guid)
        {
            Status status;
            if (guid == null || !statuses.TryGetValue(guid, out status))
                return "";
            return status.Percent + "," + status.BId;
        }

        private string GetAllEntries()
        {
            JArray list = new JArray();
            foreach (Entry entry in entries)
                list.Add(new JObject { { "b_id", entry.BId }, { "of_id", entry.OfId }, { "file_title", entry.Title } });
            return new JObject { { "dir_data", list } }.ToString();
        }

        private string GetPids(int ofId)
        {
            JArray list = new JArray();
            OriginFile origin;
            if (originById.TryGetValue(ofId, out origin))
                foreach (Page page in origin.Pages)
                    list.Add(new JObject { { "p_id", page.PId }, { "rgb_hash", page.RgbHash } });
            return new JObject { { "pids", list } }.ToString();
        }

        private string DeleteUserEntry(int bId)
        {
            return entries.RemoveAll(e => e.BId == bId) > 0 ? "true" : "false";
        }
    }
}
