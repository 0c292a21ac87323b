// Stand-in for the multitouch device's touch server, the driver service that the multitouch library
// (RALNOLIO.Multitouch's MTSocketClient) connects to. This machine has no touch device: the server
// answers the library's requests in the XML protocol that MTSocketClient and MTSocketServer parse,
// each message ended by '\0', and sends the touch frames it is given. It invents no touches.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace TouchServer
{
    public class Server
    {
        public int ResolutionX = 1920, ResolutionY = 1080;
        public int DeviceWidth = 1920, DeviceHeight = 1080;
        public string DeviceName = "TouchServer";

        readonly TcpListener listener;
        readonly List<Connection> connections = new List<Connection>();
        readonly Queue<string> frames = new Queue<string>();
        readonly object gate = new object();
        Thread acceptThread, sendThread;
        bool running;
        int frameId, startTick;

        public Server(string address, int port)
        {
            listener = new TcpListener(IPAddress.Parse(address), port);
        }

        // The port listened on; a server made with port 0 takes a free one.
        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Start()
        {
            listener.Start();
            running = true;
            startTick = Environment.TickCount;
            acceptThread = new Thread(Accept) { IsBackground = true };
            acceptThread.Start();
            sendThread = new Thread(SendFrames) { IsBackground = true };
            sendThread.Start();
        }

        public void Stop()
        {
            lock (gate) {
                running = false;
                Monitor.PulseAll(gate);
            }
            listener.Stop();
            lock (connections)
                foreach (Connection c in connections) c.Close();
            acceptThread.Join();
            sendThread.Join();
        }

        // One frame: touches "id,action,x,y,w,h" (action 0 down, 1 move, 2 up) separated by ';'.
        // Frames wait until a client has sent its request, then go to every such client in order.
        public void SendFrame(string line)
        {
            lock (gate) {
                frames.Enqueue(line);
                Monitor.PulseAll(gate);
            }
        }

        void Accept()
        {
            while (running) {
                Socket socket;
                try {
                    socket = listener.AcceptSocket();
                } catch (SocketException) {
                    return;
                } catch (ObjectDisposedException) {
                    return;
                }
                Connection c = new Connection(this, socket);
                lock (connections) connections.Add(c);
                new Thread(c.Read) { IsBackground = true }.Start();
            }
        }

        void SendFrames()
        {
            while (true) {
                string line;
                List<Connection> targets;
                lock (gate) {
                    while (running && (frames.Count == 0 || Requested().Count == 0))
                        Monitor.Wait(gate);
                    if (!running) return;
                    line = frames.Dequeue();
                    targets = Requested();
                }
                string message = Frame(line);
                foreach (Connection c in targets) c.Write(message);
            }
        }

        List<Connection> Requested()
        {
            lock (connections)
                return connections.FindAll(c => c.Requested);
        }

        void Remove(Connection c)
        {
            lock (connections) connections.Remove(c);
        }

        void Answer(Connection c, string message)
        {
            XmlDocument xml = new XmlDocument();
            try {
                xml.LoadXml(message);
            } catch (XmlException) {
                return;
            }
            switch (xml.DocumentElement.GetAttribute("name")) {
                case "send_threshold":
                    c.Write(Message("version", w => {
                        foreach (string n in new[] { "1", "9", "0", "0" }) w.WriteElementString("number", n);
                        w.WriteElementString("string", "");
                    }));
                    break;
                case "send_request":
                    lock (gate) {
                        c.Requested = true;
                        Monitor.PulseAll(gate);
                    }
                    break;
                case "get_resolution":
                case "set_rawdata_resolution":
                    c.Write(Message("resolution", w => {
                        w.WriteStartElement("object");
                        Property(w, "x", ResolutionX.ToString());
                        Property(w, "y", ResolutionY.ToString());
                        w.WriteEndElement();
                    }));
                    c.Write(Message("information", w => {
                        w.WriteElementString("number", DeviceWidth.ToString());
                        w.WriteElementString("number", DeviceHeight.ToString());
                        w.WriteElementString("string", DeviceName);
                    }));
                    break;
            }
        }

        string Frame(string line)
        {
            string id = (++frameId).ToString(), time = (Environment.TickCount - startTick).ToString();
            return Message("frame", w => {
                w.WriteElementString("number", id);
                w.WriteElementString("number", time);
                w.WriteStartElement("object");
                foreach (string touch in line.Split(';')) {
                    if (touch.Trim().Length == 0) continue;
                    string[] values = touch.Split(',');
                    w.WriteStartElement("property");
                    w.WriteAttributeString("id", values[0].Trim());
                    w.WriteStartElement("array");
                    foreach (string v in values) w.WriteElementString("number", v.Trim());
                    w.WriteEndElement();
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            });
        }

        static void Property(XmlWriter w, string id, string number)
        {
            w.WriteStartElement("property");
            w.WriteAttributeString("id", id);
            w.WriteElementString("number", number);
            w.WriteEndElement();
        }

        static string Message(string name, Action<XmlWriter> arguments)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true };
            using (XmlWriter w = XmlWriter.Create(sb, settings)) {
                w.WriteStartElement("invoke");
                w.WriteAttributeString("name", name);
                w.WriteAttributeString("returntype", "xml");
                w.WriteStartElement("arguments");
                arguments(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return sb.ToString() + '\0';
        }

        class Connection
        {
            readonly Server server;
            readonly Socket socket;
            public bool Requested;

            public Connection(Server server, Socket socket)
            {
                this.server = server;
                this.socket = socket;
            }

            // Requests arrive as ASCII text, each ended by '\0', possibly over several reads.
            public void Read()
            {
                byte[] buffer = new byte[4096];
                string pending = "";
                try {
                    int read;
                    while ((read = socket.Receive(buffer)) > 0) {
                        pending += Encoding.ASCII.GetString(buffer, 0, read);
                        int end;
                        while ((end = pending.IndexOf('\0')) >= 0) {
                            string message = pending.Substring(0, end);
                            pending = pending.Substring(end + 1);
                            if (message.Length > 0) server.Answer(this, message);
                        }
                    }
                } catch (SocketException) {
                } catch (ObjectDisposedException) {
                }
                server.Remove(this);
                Close();
            }

            public void Write(string message)
            {
                byte[] bytes = Encoding.ASCII.GetBytes(message);
                lock (this) {
                    try {
                        socket.Send(bytes);
                    } catch (SocketException) {
                    } catch (ObjectDisposedException) {
                    }
                }
            }

            public void Close()
            {
                socket.Close();
            }
        }
    }
}
