using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

// The converter's FILE jobs as they run here: the service stand-in on the converter's fixed port
// 21666 starts it (its own process) for each upload, as the real server does.
public class ConverterTests
{
    private const int ConverterPort = 21666;

    [Fact]
    public void FileOfATypeItDoesNotConvert_MakesTheEntryReports100AndDeletesTheUpload()
    {
        using (Service service = new Service(ConverterPort, true))
        {
            string guid = service.Upload("notes.txt", Encoding.UTF8.GetBytes("meeting notes"));

            // "100,1" is percent 100 with b_id 1, the first entry a fresh service makes.
            Assert.True(Service.WaitFor(() => service.Get("get_upload_status.php?guid=" + guid) == "100,1"));
            Assert.Equal("notes.txt", (string)Entries(service)[0]["file_title"]);
            // Polled, because the upload may still be on disk when the status already reads 100.
            Assert.True(Service.WaitFor(() => !File.Exists(Path.Combine(service.Dir, "upload", guid, "notes.txt"))));
        }
    }

    [Fact]
    public void FileWhoseHashHasAResult_ConvertsNothingAndMakesTheEntry()
    {
        using (Service service = new Service(ConverterPort, true))
        {
            byte[] content = Encoding.UTF8.GetBytes("same bytes twice");
            string first = service.Upload("deck.txt", content);
            Assert.True(Service.WaitFor(() => service.Get("get_upload_status.php?guid=" + first) == "100,1"));

            // A .pptx would go to PowerPoint, which is absent here (-2); its hash already has a result.
            string second = service.Upload("deck.pptx", content);
            // The second entry gets b_id 2 and, as checked below, the same of_id as the first,
            // since both uploads have the same bytes.
            Assert.True(Service.WaitFor(() => service.Get("get_upload_status.php?guid=" + second) == "100,2"));
            JArray entries = Entries(service);
            Assert.Equal(2, entries.Count);
            Assert.Equal((int)entries[0]["of_id"], (int)entries[1]["of_id"]);
            // With no ERROR.LOG, the .pptx never reached the failing PowerPoint step.
            Assert.False(File.Exists(Path.Combine(service.Dir, "upload", "ERROR.LOG")));
        }
    }

    [Fact]
    public void PdfFile_Reports_Minus2_RemovesTheOriginFileAndWritesErrorLog()
    {
        using (Service service = new Service(ConverterPort, true))
        {
            byte[] content = Encoding.UTF8.GetBytes("%PDF-1.4 a report");
            string guid = service.Upload("report.pdf", content);

            // b_id stays -1, so no entry was made; the empty entry list below confirms this.
            Assert.True(Service.WaitFor(() => service.Get("get_upload_status.php?guid=" + guid) == "-2,-1"));
            string log = Path.Combine(service.Dir, "upload", "ERROR.LOG");
            Assert.True(Service.WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("Not Support PDF now")));
            // The origin file of that hash is gone, so the hash is new again.
            Assert.Equal("2,true", service.Get("create_origin_file.php?filehash=" + Sha1(content)));
            Assert.Empty(Entries(service));
        }
    }

    [Fact]
    public void MissingArguments_WriteErrorLogInTheWorkingFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "converter-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            // "FILE" with none of its arguments still has to end with exit code 0, which
            // RunConverter asserts, and the failure goes only to ERROR.LOG in the working folder.
            RunConverter(dir, "FILE");
            Assert.Contains("IndexOutOfRangeException", File.ReadAllText(Path.Combine(dir, "ERROR.LOG")));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void ReusedResult_EntryFails_LeavesTheResult()
    {
        // A service where every hash has a result and making an entry fails.
        List<string> pages = new List<string>();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + ConverterPort + "/rppt_n/webservice/");
        listener.Start();
        // This thread answers "1,false" to create_origin_file.php, so the hash looks as if it
        // already has a result. It answers status 500 to create_user_entry.php and "true" to every
        // other page. When the listener is closed, GetContext throws, which ends the loop.
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    string page = Path.GetFileName(context.Request.Url.AbsolutePath);
                    // The list is locked because this thread fills it while the test thread reads
                    // it.
                    lock (pages)
                        pages.Add(page);
                    context.Response.StatusCode = page == "create_user_entry.php" ? 500 : 200;
                    byte[] reply = Encoding.UTF8.GetBytes(page == "create_origin_file.php" ? "1,false" : "true");
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
            }
        }) { IsBackground = true }.Start();
        string dir = Path.Combine(Path.GetTempPath(), "converter-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            File.WriteAllText(Path.Combine(dir, "deck.pptx"), "same bytes");
            // The arguments follow the service's form: FILE, guid, quoted path, Base64 of the
            // title's UTF-8 bytes, user.
            RunConverter(dir, "FILE g1 \"" + Path.Combine(dir, "deck.pptx") + "\" " + Convert.ToBase64String(Encoding.UTF8.GetBytes("deck.pptx")) + " common");
            // Each page is recorded before its reply is sent, so once the converter has exited,
            // every request it made is in the list.
            lock (pages)
            {
                Assert.Contains("create_user_entry.php", pages);
                Assert.DoesNotContain("delete_by_file_hash.php", pages);
            }
        }
        finally
        {
            listener.Close();
            Directory.Delete(dir, true);
        }
    }

    private static void RunConverter(string dir, string arguments)
    {
        ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Service.ConverterExe + "\" " + arguments);
        info.UseShellExecute = false;
        info.WorkingDirectory = dir;
        using (Process converter = Process.Start(info))
        {
            // A run may take up to 60 seconds, and it must exit with 0 even when the job itself
            // fails.
            Assert.True(converter.WaitForExit(60000));
            Assert.Equal(0, converter.ExitCode);
        }
    }

    private static JArray Entries(Service service)
    {
        // The reply has the form {"dir_data": [{"b_id", "of_id", "file_title"}, ...]}, and entries
        // appear in the order they were made.
        return (JArray)JObject.Parse(service.Get("get_all_entrys.php"))["dir_data"];
    }

    private static string Sha1(byte[] content)
    {
        StringBuilder hex = new StringBuilder();
        foreach (byte b in new SHA1CryptoServiceProvider().ComputeHash(content))
            hex.AppendFormat("{0:x2}", b);
        return hex.ToString();
    }
}
