using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RALNOLIO.Multitouch;
using TouchServer;
using Xunit;

namespace Tests.Multitouch
{
    // Each test starts its own touch server on a free port and the library's client against it.
    public class TouchServerTests : ITouchManager, IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which server.Port then reports.
        /// </summary>
        readonly Server server = new Server("127.0.0.1", 0);
        readonly List<string> events = new List<string>();

        public float ResolutionX { get; set; }
        public float ResolutionY { get; set; }
        public float PhysicalScreenWidth { get; set; }
        public float PhysicalScreenHeight { get; set; }

        void ITouchManager.onTouchDown(TouchEventArgs e) { Add("down", e); }
        void ITouchManager.onTouchMove(TouchEventArgs e) { Add("move", e); }
        void ITouchManager.onTouchUp(TouchEventArgs e) { Add("up", e); }
        void ITouchManager.onTouchFrameEnd() { lock (events) events.Add("end"); }

        void Add(string action, TouchEventArgs e)
        {
            lock (events) events.Add(string.Join(" ", action, e.TouchID, e.X, e.Y, e.Width, e.Height));
        }

        public TouchServerTests()
        {
            server.Start();
            TouchOptions.Port = server.Port;
        }

        public void Dispose()
        {
            MultiTouch.currClient.Dispose();
            MultiTouch.currClient = null;
            server.Stop();
        }

        string[] WaitForFrames(int count)
        {
            // Polls up to 500 times at 20 ms, about 10 seconds, until enough "end" entries have
            // come and the physical size has been set, then waits 100 ms more for late events; on
            // timeout it returns what it has and the caller's assert fails.
            for (int i = 0; i < 500; i++) {
                lock (events)
                    if (events.Count(s => s == "end") >= count && PhysicalScreenHeight != 0) break;
                Thread.Sleep(20);
            }
            Thread.Sleep(100);
            lock (events) return events.ToArray();
        }

        [Fact]
        public void InitDeliversTouchesDownMoveUp()
        {
            server.ResolutionX = 1280;
            server.ResolutionY = 800;
            server.DeviceWidth = 930;
            server.DeviceHeight = 520;
            // Each frame is "id,phase,x,y,width,height" per touch joined by semicolons, and phases
            // 0, 1 and 2 come out as down, move and up.
            server.SendFrame("0,0,100,200,10,12;1,0,300,400,11,13");
            server.SendFrame("0,1,110,210,10,12;1,1,310,410,11,13");
            server.SendFrame("0,2,110,210,10,12;1,2,310,410,11,13");
            MultiTouch.Init(this);

            Assert.Equal(new[] {
                "down 0 100 200 10 12", "down 1 300 400 11 13", "end",
                "move 0 110 210 10 12", "move 1 310 410 11 13", "end",
                "up 0 110 210 10 12", "up 1 310 410 11 13", "end" }, WaitForFrames(3));
            Assert.Equal(1280, ResolutionX);
            Assert.Equal(800, ResolutionY);
            Assert.Equal(930, PhysicalScreenWidth);
            Assert.Equal(520, PhysicalScreenHeight);
        }

        [Fact]
        public void MessageOverTwoReadsIsJoined()
        {
            // 33 touches make a frame longer than the client's 4 KB read.
            server.SendFrame(string.Join(";", Enumerable.Range(0, 33).Select(id => id + ",0,1000," + (2000 + id) + ",10,10")));
            MultiTouch.Init(this);

            string[] got = WaitForFrames(1);
            // 33 downs plus one "end" make 34 entries; entry 32 is the last touch, whose y is 2000
            // + 32.
            Assert.Equal(34, got.Length);
            Assert.Equal("down 32 1000 2032 10 10", got[32]);
            Assert.Equal("end", got[33]);
        }

        [Fact]
        public void MalformedFrameIsDropped()
        {
            // The frame with a non-numeric x is dropped as a whole, and the next one still
            // arrives.
            server.SendFrame("0,0,abc,200,10,10");
            server.SendFrame("1,0,5,6,7,8");
            MultiTouch.Init(this);

            Assert.Equal(new[] { "down 1 5 6 7 8", "end" }, WaitForFrames(1));
        }

        const string Info = "<invoke name=\"information\"><arguments><number>930</number><number>520</number><string>p</string></arguments></invoke>\0";
        const string Frame = "<invoke name=\"frame\"><arguments><number>1</number><number>0</number><object><property id=\"0\"><array>"
            + "<number>0</number><number>0</number><number>5</number><number>6</number><number>7</number><number>8</number></array></property></object></arguments></invoke>\0";

        // For messages the stand-in does not send, a server of the test's own: it answers the first request with
        // version 1.8 (old) or 1.9, waits for a newer client's next request, then sends the messages as they are.
        string[] Serve(bool old, string messages)
        {
            // Init runs after Start, so the client's connection waits for AcceptSocket; the
            // 5-second timeout turns a silent client into a SocketException rather than a hang.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            TouchOptions.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            MultiTouch.Init(this);
            using (Socket s = listener.AcceptSocket()) {
                var buffer = new byte[4096];
                s.ReceiveTimeout = 5000;
                s.Receive(buffer);
                s.Send(Encoding.ASCII.GetBytes("<invoke name=\"version\"><arguments><number>1</number><number>" + (old ? 8 : 9)
                    + "</number><number>0</number><number>0</number><string /></arguments></invoke>\0"));
                // The old case does not wait for a second request and pauses 300 ms instead.
                if (old) Thread.Sleep(300); else s.Receive(buffer);
                s.Send(Encoding.ASCII.GetBytes(messages));
                string[] got = WaitForFrames(1);
                listener.Stop();
                return got;
            }
        }

        [Fact]
        public void EmptyDeclaredAndBareMessagesAreSkipped()
        {
            // Only the last message yields a touch: a lone NUL, a bare XML declaration and an
            // argument-less frame are passed over, while the width of 930 shows the information
            // message in between was read.
            Assert.Equal(new[] { "down 0 5 6 7 8", "end" }, Serve(false, "\0<?xml version=\"1.0\"?>" + Info + "<invoke name=\"frame\" />\0" + Frame));
            Assert.Equal(930, PhysicalScreenWidth);
        }

        [Fact]
        public void OldServerIsRead()
        {
            Assert.Equal(new[] { "down 0 5 6 7 8", "end" }, Serve(true, Info + Frame));
        }
    }
}
