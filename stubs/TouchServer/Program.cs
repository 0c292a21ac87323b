// Stand-in for the multitouch device's touch server: the command that starts it.
// TouchServer.exe [--address 127.0.0.1] [--port 21555] [--resolution 1920x1080] [--size 1920x1080] [frame ...]
// Frames come from the command line, or else from standard input, one frame a line; it runs until stopped.
using System;
using System.Collections.Generic;
using System.Threading;

namespace TouchServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            string address = "127.0.0.1";
            int port = 21555;
            string resolution = null, size = null;
            List<string> frames = new List<string>();
            for (int i = 0; i < args.Length; i++) {
                switch (args[i]) {
                    case "--address": address = args[++i]; break;
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--resolution": resolution = args[++i]; break;
                    case "--size": size = args[++i]; break;
                    default: frames.Add(args[i]); break;
                }
            }

            Server server = new Server(address, port);
            if (resolution != null) {
                string[] r = resolution.Split('x');
                server.ResolutionX = int.Parse(r[0]);
                server.ResolutionY = int.Parse(r[1]);
            }
            if (size != null) {
                string[] s = size.Split('x');
                server.DeviceWidth = int.Parse(s[0]);
                server.DeviceHeight = int.Parse(s[1]);
            }
            server.Start();
            Console.WriteLine("touch server on {0}:{1}", address, server.Port);

            foreach (string frame in frames) server.SendFrame(frame);
            if (frames.Count == 0) {
                string line;
                while ((line = Console.ReadLine()) != null)
                    if (line.Trim().Length > 0) server.SendFrame(line);
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
