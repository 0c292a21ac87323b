/*
 * Connects to a TCP touch server and turns its replies into touch updates. Init resets the shared
 * raw-blob buffer and starts a thread that runs Connect. Once connected, a threshold string is
 * sent, and finishing that send arms a receive. The first reply is parsed as server info, and the
 * data handler is then switched to the touch handler. Later replies are buffered, split on '\0',
 * loaded as XML, and each "frame" node becomes a set of six-int arrays (id, action, x, y, w, h).
 * Those arrays are written into RawTouchBlobs and passed to TouchEntry before
 * TouchEntry.OnTouchEnterFrame runs. Each receive is re-armed by a handler, not by the socket
 * layer, so reading stops if no handler calls Receive.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Xml;

using RALNOLIO.Multitouch;

namespace RALNOLIO.Multitouch.Client {

    /// <summary>
    /// Pairs a receive buffer with its socket and travels as the async state of BeginReceive;
    /// Receive makes a new one for each read, so reads never share a buffer.
    /// </summary>
    internal class StateObject {
        public const int BufferSize = 1024*4;

        public System.Net.Sockets.Socket workSocket = null;

        public byte[] buffer = new byte[BufferSize];
    }



    /// <summary>
    /// Socket
    /// </summary>
    class SocketClient {
        /// <summary>
        /// Raised by ConnectOrNotCallback once EndConnect succeeds.
        /// </summary>
        ConnectEventHandler onConnectEventHandler;
        /// <summary>
        /// Occurs when onConnectEventHandler is Invoked.
        /// </summary>
        public event ConnectEventHandler OnConnect {
            // Lock-free add: Combine builds a new delegate, and CompareExchange stores it only if
            // the field still holds the value it was built from. If another thread changed the
            // field, the returned value differs and the loop retries with it. The same pattern is
            // used by every event accessor below.
            add {
                ConnectEventHandler handler = onConnectEventHandler;
                ConnectEventHandler comparand;
                do {
                    comparand = handler;
                    var newHandler = (ConnectEventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<ConnectEventHandler>(ref onConnectEventHandler, newHandler, comparand);
                } while (handler != comparand);
            }
            // Remove uses the same retry loop; removing a handler that is not subscribed leaves
            // the field unchanged.
            remove {
                ConnectEventHandler handler = onConnectEventHandler;
                ConnectEventHandler comparand;
                do {
                    comparand = handler;
                    var newHandler = (ConnectEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<ConnectEventHandler>(ref onConnectEventHandler, newHandler, comparand);
                } while (handler != comparand);
            }
        }

        /// <summary>
        /// Raised when Connect throws while setting up, and when EndConnect fails in
        /// ConnectOrNotCallback.
        /// </summary>
        ConnectErrorEventHandler onConnectErrorEventHandler;
        /// <summary>
        /// Occurs when onConnectErrorEventHandler is Invoked.
        /// </summary>
        public event ConnectErrorEventHandler OnConnectError {
            add {
                ConnectErrorEventHandler handler = onConnectErrorEventHandler;
                ConnectErrorEventHandler comparand;
                do {
                    comparand = handler;
                    var newHandler = (ConnectErrorEventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<ConnectErrorEventHandler>(ref onConnectErrorEventHandler, newHandler, comparand);
                } while (handler != comparand);
            }
            remove {
                ConnectErrorEventHandler handler = onConnectErrorEventHandler;
                ConnectErrorEventHandler comparand;
                do {
                    comparand = handler;
                    var newHandler = (ConnectErrorEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<ConnectErrorEventHandler>(ref onConnectErrorEventHandler, newHandler, comparand);
                } while (handler != comparand);
            }
        }

        CloseEventHandler onCloseEventHandler;
        /// <summary>
        /// Occurs when onCloseEventHandler is Invoked.
        /// </summary>
        public event CloseEventHandler OnClose {
            add {
                CloseEventHandler handler = onCloseEventHandler;
                CloseEventHandler comparand;
                do {
                    comparand = handler;
                    var newHandler = (CloseEventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<CloseEventHandler>(ref onCloseEventHandler, newHandler, comparand);
                } while (handler != comparand);
            }
            remove {
                CloseEventHandler handler = onCloseEventHandler;
                CloseEventHandler comparand;
                do {
                    comparand = handler;
                    var newHandler = (CloseEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<CloseEventHandler>(ref onCloseEventHandler, newHandler, comparand);
                } while (handler != comparand);
            }
        }

        /// <summary>
        /// Raised by ReceiveCallback with the ASCII text of each non-empty read.
        /// </summary>
        DataReceivedEventHandler onDataReceivedEventHandler;
        /// <summary>
        /// Occurs when onDataReceivedEventHandler is Invoked.
        /// </summary>
        public event DataReceivedEventHandler OnDataReceived {
            add {
                DataReceivedEventHandler handler = onDataReceivedEventHandler;
                DataReceivedEventHandler comparand;
                do {
                    comparand = handler;
                    var newHandler = (DataReceivedEventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<DataReceivedEventHandler>(ref onDataReceivedEventHandler, newHandler, comparand);
                } while (handler != comparand);
            }
            remove {
                DataReceivedEventHandler handler = onDataReceivedEventHandler;
                DataReceivedEventHandler comparand;
                do {
                    comparand = handler;
                    var newHandler = (DataReceivedEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<DataReceivedEventHandler>(ref onDataReceivedEventHandler, newHandler, comparand);
                } while (handler != comparand);
            }
        }

        /// <summary>
        /// Raised by SendCallback only after EndSend succeeds; a failed send raises nothing.
        /// </summary>
        DataSendEventHandler onDataSendEventHandler;
        /// <summary>
        /// Occurs when onDataSendEventHandler is Invoked.
        /// </summary>
        public event DataSendEventHandler OnDataSended {
            add {
                DataSendEventHandler handler = onDataSendEventHandler;
                DataSendEventHandler comparand;
                do {
                    comparand = handler;
                    var newHandler = (DataSendEventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<DataSendEventHandler>(ref onDataSendEventHandler, newHandler, comparand);
                } while (handler != comparand);
            }
            remove {
                DataSendEventHandler handler = onDataSendEventHandler;
                DataSendEventHandler comparand;
                do {
                    comparand = handler;
                    var newHandler = (DataSendEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<DataSendEventHandler>(ref onDataSendEventHandler, newHandler, comparand);
                } while (handler != comparand);
            }
        }

        /// <summary>
        /// False after Close, because Close sets Sock to null; ReceiveCallback relies on this to
        /// stop re-arming.
        /// </summary>
        public bool IsConnected { get { return this.Sock != null && Sock.Connected; } }

        private System.Net.Sockets.Socket Sock;

        public SocketClient() {
            Sock = null;
        }

        public void Connect(String address, int port) {
            try {
                System.Net.IPAddress ipAdd = System.Net.IPAddress.Parse(TouchOptions.IP_Address);
                
                System.Net.IPEndPoint ep = new System.Net.IPEndPoint(ipAdd, TouchOptions.Port);

                Sock = new System.Net.Sockets.Socket(
                    System.Net.Sockets.AddressFamily.InterNetwork,
                    System.Net.Sockets.SocketType.Stream,
                    System.Net.Sockets.ProtocolType.Tcp);

                // The connect is asynchronous: this returns at once, and success or failure is
                // reported later through ConnectOrNotCallback.
                Sock.BeginConnect(
                    ep, new AsyncCallback(ConnectOrNotCallback), Sock);
            } catch (Exception) {
                // Errors thrown before the async connect starts, such as an address that does not
                // parse, are reported as a connect error rather than rethrown.
                if (onConnectErrorEventHandler != null)
                    onConnectErrorEventHandler(this, new SocketEventArgs(Sock));
            }
        }

        void ConnectOrNotCallback(IAsyncResult ar) {
            try {
                System.Net.Sockets.Socket cli = (System.Net.Sockets.Socket)ar.AsyncState;
                // EndConnect throws if the connection failed, which routes the failure to the
                // catch block and the connect-error event.
                cli.EndConnect(ar);
                if (onConnectEventHandler != null)
                    onConnectEventHandler(this, new SocketEventArgs(Sock));
            }
            catch (Exception) {
                if (onConnectErrorEventHandler != null)
                    onConnectErrorEventHandler(this, new SocketEventArgs(Sock));
            }
        }

        /// <summary>
        /// Arms one read of up to BufferSize bytes. Errors are swallowed, so calling this on a
        /// closed or null socket just leaves nothing armed.
        /// </summary>
        public void Receive() {
            try {
                StateObject state = new StateObject();
                state.workSocket = Sock;
                Sock.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. On success it does not arm the next read itself; that is
        /// left to the data-received handler, which must call Receive.
        /// </summary>
        void ReceiveCallback(IAsyncResult ar) {
            StateObject state = (StateObject)ar.AsyncState;
            System.Net.Sockets.Socket handle = state.workSocket;
            try {
                String text = "";
                // A result of 0 means the peer closed the stream: no event is raised and no
                // further read is armed.
                int read = handle.EndReceive(ar);
                if (read > 0) {
                    // Each read is decoded alone, so one message can arrive split across several
                    // events; the touch handler rebuilds messages by buffering.
                    text += System.Text.Encoding.ASCII.GetString(state.buffer, 0, read);
                    if (onDataReceivedEventHandler != null)
                        onDataReceivedEventHandler(this, new DataReceivedEventArgs(text, Sock));
                }
            } catch (Exception) {
                // A handler that threw has not armed the next receive; a broken socket is left.
                if (IsConnected)
                    Receive();
            }
        }

        /// <summary>
        /// Returns true once the send is queued, not when it finishes; completion is reported
        /// through SendCallback and the data-sent event.
        /// </summary>
        public bool Send(String str) {
            if (Sock != null) {
                try {
                    byte[] byteData = System.Text.Encoding.ASCII.GetBytes(str);
                    Sock.BeginSend(byteData, 0, byteData.Length, 0, new AsyncCallback(SendCallback), Sock);
                } catch (Exception) {
                    return false;
                }
                return true;
            }
            return false;
        }
        void SendCallback(IAsyncResult ar) {
            try {
                ((System.Net.Sockets.Socket)ar.AsyncState).EndSend(ar);
            } catch (Exception) {
                return;
            }
            if (onDataSendEventHandler != null)
                onDataSendEventHandler(this, new SocketEventArgs(Sock));
        }

        /// <summary>
        /// Close errors are ignored. Sock is set to null in every case, which makes IsConnected
        /// false and Send return false afterwards.
        /// </summary>
        public void Close() {
            if (Sock != null) {
                try {
                    Sock.Close();
                } catch (Exception) {
                }
            }
            Sock = null;
        }
    }

	#region EventHandler
	internal partial class SocketEventArgs : System.EventArgs {
        System.Net.Sockets.Socket socket;
        public SocketEventArgs(System.Net.Sockets.Socket socket) {
			this.socket = socket;
		}

        public System.Net.Sockets.Socket Socket {
			get {
				return socket;
			}
		}
	}

	internal partial class DataReceivedEventArgs : SocketEventArgs {
        private String text;

        public DataReceivedEventArgs(String text, System.Net.Sockets.Socket socket)
            : base(socket) {
			this.text = text;
		}
		public String Text {
			get {
				return text;
			}
		}
	}
	#endregion EventHandler


	/// <summary>
	/// Base client that holds the raw touch buffer and forwards per-touch updates to TouchEntry.
	/// </summary>
	internal class MTDataClient {

		public const string TOUCH_DATA_PREFIX = "MultiTouch_FrameID=";

        int activeDataTimeStamp;
        public int ActiveDataTimeStamp { get { return activeDataTimeStamp; } }

        public RawBlob[] RawTouchBlobs { get; private set; }

		public MTDataClient() {
		}

        /// <summary>
        /// Must run before any frame data arrives: it rebuilds the shared RawBlob buffer that
        /// UpdateFrameTouchData indexes by touch id.
        /// </summary>
        public virtual void Init() {
            activeDataTimeStamp = 0;

            RawBlob.InitRawBlobBuffer();

            // This is a reference to the same array as RawBlob.rawTouchBlobs, so updates made here
            // are visible through RawBlob too.
            RawTouchBlobs = RawBlob.rawTouchBlobs;
        }

        public virtual void Dispose() {
        }

		void TraceFrameTouchData(Collection<int[]> touchDatas) {
			int count = touchDatas.Count;
			String debug = TOUCH_DATA_PREFIX + TouchEntry.CurrFrameID.ToString();
			for(int i = 0; i < count; i++) {
                int[] raw = touchDatas[i];
				int id = raw[0];
				int action = raw[1];				
				int x = raw[2];				
				int y = raw[3];				
				int w = raw[4];				
				int h = raw[5];
                
				debug += "##";
				debug += "ID="+id.ToString()+";";
				debug += "action=" + action.ToString() + ";";
				debug += "x=" + x.ToString() + ";";
				debug += "y="+y.ToString()+";";
				debug += "w="+w.ToString()+";";
				debug += "h="+h.ToString();
			}
		}

		/// <summary>
		/// Each entry is an int[6] laid out as id, action, x, y, w, h. For example, {3, 1, 120,
		/// 340, 10, 12} writes action 1, position (120, 340) and size 10x12 into RawTouchBlobs[3],
		/// then calls TouchEntry.UpdateTouchEntry for touch 3.
		/// </summary>
		public void UpdateFrameTouchData(long frameID, long timeStamp, Collection<int[]> touchDatas) {
			try {
                // Stamped on every update, before the entries are processed, so it marks when data
                // last arrived even if later steps throw.
                activeDataTimeStamp = Environment.TickCount;

				RawBlob rawBlob;
				int touchCount = touchDatas.Count;
				for(int i = 0; i < touchCount; i++) {
                    int[] raw = touchDatas[i];
					int id = raw[0];
                    if (IsBeyondMaxTouchCount(id))
						continue;

                    int action = raw[1];				
					int x = raw[2];				
					int y = raw[3];				

					rawBlob = RawTouchBlobs[id];
					rawBlob.action = action;
					rawBlob.x = x;
					rawBlob.y = y;
                    rawBlob.w = raw[4];
                    rawBlob.h = raw[5];
					rawBlob.isNewAction = true;

                    // Each touch is passed to TouchEntry before the single OnTouchEnterFrame call
                    // below, so the frame sees all of this batch's touches.
                    TouchEntry.UpdateTouchEntry(rawBlob.id, (TouchAction)rawBlob.action, rawBlob.x, rawBlob.y, rawBlob.w, rawBlob.h);

					rawBlob.lastAction = action;
				}

				// Any exception in the loop skips the remaining entries and this frame
				// notification, because the catch block below swallows it.
				TouchEntry.OnTouchEnterFrame();
			} catch(Exception) {
			}
		}

		internal void UpdateFrame(Collection<int> comeIDs) {
            CheckIsTouchAlive(comeIDs);

            TouchEntry.OnTouchEnterFrame();
		}

		void CheckIsTouchAlive(Collection<int> comeIDs) {
            var f = TouchEntry.CurrFrameID % 200;
        }

        bool IsBeyondMaxTouchCount(int id) {
            return false;
        }

	}

	/// <summary>
	/// Socket-backed client. It speaks a handshake first, then streams touch frames as
	/// '\0'-terminated XML messages.
	/// </summary>
	internal class MTSocketClient : MTDataClient {
        SocketClient SOCKET;

        XmlDocument XmlData;

		String DataStr = "";

        Collection<int[]> TouchCollections;

		public MTSocketClient() {
            SOCKET = null;

			XmlData = new XmlDocument();
            // With no resolver, XmlDocument does not fetch external DTDs or entities while loading
            // server messages.
            XmlData.XmlResolver = null;

            TouchCollections = new Collection<int[]>();
		}

        public override void Init() {
            // The buffer is reset before the connect thread starts, so the first incoming frame
            // finds the raw blobs ready.
            base.Init();

            try {
                XmlData.RemoveAll();

                // Connect runs on its own thread, so Init returns without waiting for socket
                // setup.
                Thread socketThread = new Thread(new ThreadStart(Connect));
                socketThread.Name = "SocketThread";
                socketThread.Start();
            }
            catch (Exception) {
            }
        }

        public override void Dispose() {
            Close();

            base.Dispose();
        }

        void Connect() {
            try {
                // The SocketClient and its subscriptions are created only once, so a repeated
                // Connect call does not subscribe the handlers twice.
                if (SOCKET == null) {
                    SOCKET = new SocketClient();
                    SOCKET.OnDataReceived += new DataReceivedEventHandler(SOCKET_OnServerInfoDataReceived);
                    SOCKET.OnDataSended += new DataSendEventHandler(SOCKET_OnDataSended);
                    SOCKET.OnConnect += new ConnectEventHandler(SOCKET_OnConnect);
                    SOCKET.OnConnectError += new ConnectErrorEventHandler(SOCKET_OnConnectError);
                    SOCKET.OnClose += new CloseEventHandler(SOCKET_OnClose);
                }

                SOCKET.Connect(TouchOptions.IP_Address, TouchOptions.Port);
            } catch (Exception e) {
                Console.WriteLine(e.Message);
            }
        }
        void SOCKET_OnConnect(object sender, SocketEventArgs e) {
            // The first message sent once connected; when that send completes, SOCKET_OnDataSended
            // arms the first read.
            SOCKET.Send(MTSocketServer.Instance.GetMoveThresholdString());
        }
        void SOCKET_OnDataSended(object sender, SocketEventArgs e) {
			// Every completed send arms a read for as long as this handler is subscribed;
			// OnServerInfoDataReceived unsubscribes it for newer servers.
			SOCKET.Receive();
		}
		bool ConvertStringToXML(String text) {
			// The document is cleared first, so after a failed load it is left empty rather than
			// holding the previous message.
			XmlData.RemoveAll();
			try {
				XmlData.LoadXml(text);
			} catch(Exception) {
				return false;
			}
			return true;
		}

        /// <summary>
        /// Handles only the first reply. It switches OnDataReceived to the touch handler whether or
        /// not the reply parsed as XML.
        /// </summary>
        void SOCKET_OnServerInfoDataReceived(object sender, DataReceivedEventArgs e) {
            if (ConvertStringToXML(e.Text))
            {
                MTSocketServer.Instance.ParserXml2ServerInfor(XmlData);
            }

            // Removing with a new delegate works because delegates compare equal when they have
            // the same target and method.
            SOCKET.OnDataReceived -= new DataReceivedEventHandler(SOCKET_OnServerInfoDataReceived);
            SOCKET.OnDataReceived += new DataReceivedEventHandler(SOCKET_OnTouchDataReceived);

            if (!MTSocketServer.Instance.isOldVersion)
            {
                // Unsubscribed first so that the two sends below do not each arm another read; the
                // single Receive call after them arms the next one.
                SOCKET.OnDataSended -= new DataSendEventHandler(SOCKET_OnDataSended);
                SOCKET.Send(MTSocketServer.Instance.GetRequestString());

                // Whichever branch runs decides how resolution messages are used later:
                // ParseTouchDatas applies server "resolution" replies only when
                // TO_SET_RAWDATA_RESOLUTION is false.
                if (TouchOptions.TO_SET_RAWDATA_RESOLUTION)
                    SOCKET.Send(MTSocketServer.Instance.SetRawDataResolutionString());
                else
                    SOCKET.Send(MTSocketServer.Instance.GetServerResolutionString());

                SOCKET.Receive();
            }
            else // Older servers are sent nothing more; their data needs a receive too.
                SOCKET.Receive();
        }

        /// <summary>
        /// DataStr keeps any partial message between reads. For example,
        /// "&lt;a/&gt;\0&lt;b/&gt;\0&lt;c" handles "&lt;a/&gt;" and then "&lt;b/&gt;", and keeps
        /// "&lt;c" until a later read completes it.
        /// </summary>
        void SOCKET_OnTouchDataReceived(object sender, DataReceivedEventArgs e) {
            DataStr += e.Text;

            if (!String.IsNullOrEmpty(DataStr)) {
                var index = DataStr.IndexOf('\0');
                // An empty message at the front (index 0) is removed like any other.
                while (index >= 0) {
                    var str = DataStr.Substring(0, index);

                    // A chunk that is not well-formed XML is dropped, but it is still removed from
                    // DataStr below.
                    if (ConvertStringToXML(str)) {
                        ParseTouchDatas();
                    }

                    try {
                        // Removes the message and its '\0' terminator, index + 1 characters in
                        // all.
                        if (index + 1 <= DataStr.Length)
                            DataStr = DataStr.Remove(0, index + 1);
                        else
                            DataStr = "";
                    } catch {
                        DataStr = "";
                    }

                    index = DataStr.IndexOf('\0');
                }
            }

            // The touch stream continues only because this handler re-arms the read after every
            // event.
            SOCKET.Receive();
		}

        /// <summary>
        /// Reads the top-level nodes of XmlData and dispatches on their "name" attribute. Nodes
        /// named "frame" carry touches, "resolution" carries the server resolution, and
        /// "information" carries device info.
        /// </summary>
        void ParseTouchDatas() {
            TouchCollections.Clear();

            XmlNodeList nodeList = XmlData.ChildNodes;
            for (int i = 0; i < nodeList.Count; i++) {

                XmlNode node = nodeList.Item(i);
                if (node.Attributes != null && node.Attributes["name"] != null) {
                    String name = node.Attributes["name"].Value;
                    if (name == "frame") {
                        try {
                            // Touches sit in the third child of the first "arguments" element.
                            // Each "property" there holds an "array" whose first six children are
                            // id, action, x, y, w, h.
                            XmlNodeList argumentNodeList = node.SelectNodes("arguments")[0].ChildNodes;

                            XmlNode touchesNode = argumentNodeList.Item(2);

                            XmlNodeList propertyNodeList = touchesNode.SelectNodes("property");
                            for (int j = 0; j < propertyNodeList.Count; j++) {
                                XmlNode pNode = propertyNodeList.Item(j);
                                XmlNodeList vectorList = pNode.SelectNodes("array")[0].ChildNodes;

                                int id = Int32.Parse(vectorList[0].InnerText);
                                // Ids outside 0 to INPUT_COUNT_UPPERLIMIT - 1 are skipped here, so
                                // UpdateFrameTouchData only sees ids within that range.
                                if (id < 0 || id >= TouchOptions.INPUT_COUNT_UPPERLIMIT)
                                    continue;

                                int[] datas = new int[6];
                                datas[0] = id;
                                for (int m = 1; m < 6; m++) {
                                    datas[m] = Int32.Parse(vectorList[m].InnerText);
                                }

                                TouchCollections.Add(datas);
                            }

                        } catch (Exception) {
                            // Any missing element or non-numeric value abandons this frame node
                            // entirely: UpdateFrameTouchData is not called, so touches already
                            // parsed from it are not delivered.
                            continue;
                        }

                        // The frame id and time arguments are passed as 0.
                        UpdateFrameTouchData(0, 0, TouchCollections);
                    } else if (name == "resolution") {
                        if (!TouchOptions.TO_SET_RAWDATA_RESOLUTION) {
                            int width = 0, height = 0;
                            if (MTSocketServer.Instance.ParserXml2Resolution(XmlData, ref width, ref height))
                                TouchEntry.OnResolutionUpdate(width, height);
                        }
                    } else if (name == "information") {
                        int screenWidth = 0, screenHeight = 0;
                        if (MTSocketServer.Instance.ParserXml2DeviceInfo(XmlData, ref screenWidth, ref screenHeight))
                            TouchEntry.OnDeviceInfoUpdate(screenWidth, screenHeight);
                    }
                }
            }
        }

		void SOCKET_OnConnectError(object sender, SocketEventArgs e) {
		}
		void SOCKET_OnClose(object sender, SocketEventArgs e) {
		}

		/// <summary>
		/// Handlers are unsubscribed before the socket closes, so any callback still pending finds
		/// no handler to run and therefore no code path that re-arms a read.
		/// </summary>
		public void Close() {
			if(SOCKET != null) {
                SOCKET.OnDataReceived -= new DataReceivedEventHandler(SOCKET_OnServerInfoDataReceived);
                SOCKET.OnDataReceived -= new DataReceivedEventHandler(SOCKET_OnTouchDataReceived);
                SOCKET.OnDataSended -= new DataSendEventHandler(SOCKET_OnDataSended);
                SOCKET.OnConnect -= new ConnectEventHandler(SOCKET_OnConnect);
                SOCKET.OnConnectError -= new ConnectErrorEventHandler(SOCKET_OnConnectError);
                SOCKET.OnClose -= new CloseEventHandler(SOCKET_OnClose);

                SOCKET.Close();
			}
			SOCKET = null;
		}
	}
}
