// Stand-in for the project's web service: the PHP pages under /rppt_n/webservice/ that the viewer,
// the converter and the upload tool call. Started with mono; it serves until it is stopped.
using System;
using System.Threading;

namespace WebService
{
    class Program
    {
        static int Main(string[] args)
        {
            Settings settings;
            try
            {
                settings = Settings.Parse(args);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(Settings.Usage);
                return 2;
            }
            Server server = new Server(settings);
            server.Start();
            Console.WriteLine("Web service on {0} (data prefix {1}, uploads in {2}, converter: {3})", server.Prefix,
                settings.DataPrefix, settings.UploadDir, settings.Converter ?? "none, uploads are not converted");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
