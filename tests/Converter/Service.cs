using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using WebService;
using webservice_e;

// The web service stand-in, started in this process on 127.0.0.1 with its own upload folder and data
// prefix (or the one given); Dispose stops it. With convert set it starts the converter (its own process) per upload.
public sealed class Service : IDisposable
{
    public readonly string Dir;
    public readonly string Url;
    private readonly Server server;

    public Service(int port, bool convert, string dataPrefix = null)
    {
        Dir = Path.Combine(Path.GetTempPath(), "service-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Dir);
        Settings settings = Settings.Parse(new[] { "--port", port.ToString(), "--data-prefix", dataPrefix ?? Dir + "/", "--upload-dir", Path.Combine(Dir, "upload") });
        if (convert)
            settings.Converter = "mono " + ConverterExe;
        server = new Server(settings);
        server.Start();
        Url = server.Prefix;
    }

    public static string ConverterExe
    {
        get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LordeTraTelnoNo.exe"); }
    }

    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public string Get(string page)
    {
        using (WebClient client = new WebClient())
            return client.DownloadString(Url + page);
    }

    // Posts the file to save_file.php as the upload tool does; returns the reply's first line (the guid).
    public string Upload(string name, byte[] content)
    {
        WebServicePostData post = new WebServicePostData();
        post.AddUploadFile("file", name, content);
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url + "save_file.php");
        post.PostData(request);
        using (StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream()))
            return reader.ReadLine();
    }

    public static bool WaitFor(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.Elapsed > TimeSpan.FromSeconds(60))
                return false;
            Thread.Sleep(100);
        }
        return true;
    }

    public void Dispose()
    {
        server.Stop();
        Directory.Delete(Dir, true);
    }
}
