/*
 * The viewer's remote-control TCP server runs on its own thread, as
 * AsynchronousSocket.StartListening, and the Remote helper connects to it on loopback, writes
 * command packets to it and gathers the viewer's replies on a background reader thread. Because
 * the server and the reader run beside the test thread, Until steps frames with short sleeps
 * between them until the viewer's state or the gathered replies match. Remote puts
 * AsynchronousSocket.port on a free port before its server starts, and on disposal it stops the
 * server, waits for that thread to end and sets the port back to 10006. The UDP test runs
 * AsynchronousSocket.UdpThread against a local listener and afterwards restores the broadcast port
 * and interval.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests.Viewer
{
    // Remote control: the viewer's TCP server started as Awake's ServerConnect thread starts it, on a free port
    // (AsynchronousSocket.port is a setting), with a remote on 127.0.0.1; and the UDP announcement.
    public class RemoteTests
    {
        /// <summary>
        /// Owns the server thread and the client connection for a single test, so it must be
        /// disposed before the next Remote is created.
        /// </summary>
        sealed class Remote : IDisposable
        {
            readonly Thread server;
            readonly TcpClient client = new TcpClient();
            /// <summary>
            /// Filled by the reader thread and read by the test thread, so both lock on the list
            /// itself.
            /// </summary>
            readonly List<string> packets = new List<string>();

            public Remote(ViewerFixture viewer)
            {
                // The port is set before the server thread starts, so StartListening and Connect
                // both use the same free port.
                AsynchronousSocket.port = Service.FreePort();
                server = new Thread(() => AsynchronousSocket.StartListening(viewer.Create.Host));
                server.Start();
                // The listener may not be bound yet when the first Connect runs, so failures are
                // retried 20 ms apart. After roughly a hundred retries the SocketException is
                // rethrown.
                for (int i = 0; !client.Connected; i++)
                {
                    try { client.Connect(IPAddress.Loopback, AsynchronousSocket.port); }
                    catch (SocketException) { if (i > 100) throw; Thread.Sleep(20); }
                }
                // Without a timeout, the reader's blocking Read could wait forever. A timeout
                // throws instead, which ends the reader.
                client.ReceiveTimeout = 5000;
                // The thread runs in the background so it cannot keep the process alive after the
                // test ends.
                new Thread(Read) { IsBackground = true }.Start();
            }

            // [command][length][payload], as the upload tool and remotes send them.
            public void Send(int command, params int[] payload)
            {
                // The length field counts the whole packet, header included. For example,
                // COMMAND_UID with a single id makes 8 + 4 = 12 bytes, and its length field holds
                // 12.
                byte[] packet = new byte[8 + 4 * payload.Length];
                BitConverter.GetBytes(command).CopyTo(packet, 0);
                BitConverter.GetBytes(packet.Length).CopyTo(packet, 4);
                for (int i = 0; i < payload.Length; i++)
                    BitConverter.GetBytes(payload[i]).CopyTo(packet, 8 + 4 * i);
                client.GetStream().Write(packet, 0, packet.Length);
            }

            // The 12-byte packets the viewer sent, as "HEAD----value".
            public string[] Packets { get { lock (packets) return packets.ToArray(); } }

            /// <summary>
            /// A stream Read may return fewer bytes than asked for, so each 12-byte reply is filled
            /// in a loop. A return of 0 means the viewer closed the connection.
            /// </summary>
            void Read()
            {
                byte[] packet = new byte[12];
                try
                {
                    while (true)
                    {
                        for (int got = 0, n; got < 12; got += n)
                            if ((n = client.GetStream().Read(packet, got, 12 - got)) == 0) return;
                        // The first 8 bytes are an ASCII head and the last 4 an int, so "PPTPAGE-"
                        // followed by 3 is stored as "PPTPAGE-3".
                        lock (packets) packets.Add(Encoding.ASCII.GetString(packet, 0, 8) + BitConverter.ToInt32(packet, 8));
                    }
                }
                catch (Exception) { }
            }

            /// <summary>
            /// The client is closed first, then Stop and Join wait for StartListening to return on
            /// the server thread. Only then is the default port put back, for the tests that
            /// follow.
            /// </summary>
            public void Dispose()
            {
                client.Close();
                AsynchronousSocket.Stop();
                server.Join();
                AsynchronousSocket.port = 10006;
            }
        }

        // Frames, each after a short wait for the remote's threads, until the condition holds.
        static void Until(Func<bool> condition)
        {
            // Each frame is followed by a 2 ms sleep so the socket threads can run, and the loop
            // fails after 1000 rounds.
            for (int i = 0; !condition(); i++)
            {
                Assert.True(i < 1000, "timed out");
                Host.Frame();
                Thread.Sleep(2);
            }
        }

        [Fact]
        public void UploadToolPacketsShowThatPresentationAndTellTheRemote()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                ViewerFixture.Entry first = viewer.AddEntry("first", 3), second = viewer.AddEntry("second", 14);
                viewer.Start("uid=" + first.BId);
                Host.Frame();
                using (Remote remote = new Remote(viewer))
                {
                    // The id picks the second entry, and the separate reload command is what
                    // rebuilds the ring with it.
                    remote.Send(AsynchronousSocket.COMMAND_UID, second.BId);
                    remote.Send(AsynchronousSocket.COMMAND_RELOAD);
                    // Waiting for isReloading to clear ensures the rebuild has finished before the
                    // ring is inspected.
                    Until(() => viewer.Create.FirstUid == second.OfId && !CommonVariables.isReloading);
                    Assert.Equal(1, CommonVariables.selectedBar);
                    Assert.Equal(14, CommonVariables.picNumber);
                    Assert.Equal(2, ViewerFixture.PageOf(viewer.Create.GetPlaneChild(GameObject.Find("Plane_Near_2")).renderer.material.mainTexture));
                    Until(() => remote.Packets.Length > 0);
                    // The single reply announces the loaded presentation's OfId.
                    Assert.Equal(new[] { "PPTNUM--" + second.OfId }, remote.Packets);
                }
                Assert.Empty(Host.Errors);
            }
        }

        // Next and previous page slide the shown page; a second next sent during the slide waits for it. The remote
        // is told each page. Jump back returns to the ring, and jump out shows its front page again. A remote jump
        // out acts from the state of the last jump out (BeforeJumpOutStatus), so a tap makes the first one.
        [Fact]
        public void PageCommandsSlideThePagesAndJumpBackAndOut()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("pages", 14).BId);
                Host.Frame();
                RemoteControlActions actions = viewer.PlaneAssy.GetComponent<RemoteControlActions>();
                using (Remote remote = new Remote(viewer))
                {
                    // A tap makes the first jump out, which produces the first reply, PPTPAGE-1.
                    ViewerFixture.Tap(ViewerFixture.On("Plane_Near_1", "Main Camera"));
                    Until(() => CommonVariables.PPTStatus == showStatus.showingPlane);
                    Until(() => remote.Packets.Length == 1);

                    remote.Send(AsynchronousSocket.COMMAND_NEXT_PAGE);
                    Until(() => actions.IsMoveNext);
                    // The second next arrives while the first slide runs, and it is kept as
                    // isRemoteControlNextPage, still set a frame later while the page is still 2.
                    remote.Send(AsynchronousSocket.COMMAND_NEXT_PAGE);
                    Until(() => CommonVariables.isRemoteControlNextPage);
                    Host.Frame();
                    Assert.True(CommonVariables.isRemoteControlNextPage);
                    Assert.Equal(2, CommonVariables.showingPlaneNum);
                    // The queued next then runs, ending on page 3 with no slide running.
                    Until(() => CommonVariables.showingPlaneNum == 3 && !actions.IsMoveNext);
                    Assert.Equal(3, ViewerFixture.PageOf(Shown()));

                    remote.Send(AsynchronousSocket.COMMAND_PRE_PAGE);
                    Until(() => CommonVariables.showingPlaneNum == 2 && !actions.IsMovePre);
                    Assert.Equal(2, ViewerFixture.PageOf(Shown()));
                    Until(() => remote.Packets.Length == 4);
                    // The remote is told each page in order: the tap's 1, the two nexts, then the
                    // previous.
                    Assert.Equal(new[] { "PPTPAGE-1", "PPTPAGE-2", "PPTPAGE-3", "PPTPAGE-2" }, remote.Packets);

                    remote.Send(AsynchronousSocket.COMMAND_JUMP_BACK);
                    Until(() => CommonVariables.PPTStatus == showStatus.rotatingRibbon);
                    Assert.Null(GameObject.Find("Plane_Near_Anim"));
                    remote.Send(AsynchronousSocket.COMMAND_JUMP_OUT);
                    Until(() => CommonVariables.PPTStatus == showStatus.showingPlane);
                    // The remote jump out shows the same page the viewer counts as showing.
                    Assert.Equal(CommonVariables.showingPlaneNum, ViewerFixture.PageOf(Shown()));
                }
                Assert.Empty(Host.Errors);
            }
        }

        // On the wall's second twelve, a remote jump out with no page jumped out before shows the first of them.
        [Fact]
        public void JumpOutOnAPagedWallShowsItsFirstPage()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("pages", 26).BId);
                // The wall layout is chosen and swiped onto its second set of twelve pages, where
                // page 13 comes first.
                LayoutTests.Choose(2);
                LayoutTests.Swipe(new Vector2(960, 300), new Vector2(960, 700), 13, 12);
                using (Remote remote = new Remote(viewer))
                {
                    remote.Send(AsynchronousSocket.COMMAND_JUMP_OUT);
                    Until(() => CommonVariables.PPTStatus == showStatus.showingPlane);
                    // With no page jumped out before on this wall, the jump out shows that set's
                    // first page.
                    Assert.Equal(13, CommonVariables.showingPlaneNum);
                }
                Assert.Empty(Host.Errors);
            }
        }

        // Left and right turn the ring by 30°; a turn sent while the ring's tween runs waits for it. To the end
        // turns the last page to the front, to the beginning the first.
        [Fact]
        public void TurnCommandsWaitForTheRunningTween()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("pages", 14).BId);
                Host.Frame();
                Transform ring = viewer.PlaneAssy.transform;
                using (Remote remote = new Remote(viewer))
                {
                    remote.Send(AsynchronousSocket.COMMAND_ROTATE_LEFT);
                    // The second command is sent only once the left turn's tween is running.
                    Until(() => iTween.Count(viewer.PlaneAssy) > 0);
                    remote.Send(AsynchronousSocket.COMMAND_ROTATE_RIGHT);
                    // The right turn sent during the left turn's tween is held as
                    // isRemoteControlRotateRight, still set a frame later.
                    Until(() => CommonVariables.isRemoteControlRotateRight);
                    Host.Frame();
                    Assert.True(CommonVariables.isRemoteControlRotateRight);
                    Until(() => iTween.Count(viewer.PlaneAssy) == 0);
                    // After the left turn's tween alone the ring stands at 30 degrees, and the
                    // queued right turn then brings it back to 0.
                    Assert.Equal(30f, ring.eulerAngles.y, 2);
                    Until(() => !CommonVariables.isRemoteControlRotateRight && iTween.Count(viewer.PlaneAssy) == 0);
                    Assert.Equal(0f, Near0(ring.eulerAngles.y), 2);

                    remote.Send(AsynchronousSocket.COMMAND_TO_END);
                    Until(() => iTween.Count(viewer.PlaneAssy) > 0);
                    Until(() => iTween.Count(viewer.PlaneAssy) == 0);
                    // To the end turns the ring to upperAngleLimit, where Plane_Near_5 carries
                    // page 14 and sits at x 0.
                    Assert.Equal(CommonVariables.upperAngleLimit, ring.eulerAngles.y, 2);
                    Assert.Equal(14, ViewerFixture.PageOf(viewer.Create.GetPlaneChild(GameObject.Find("Plane_Near_5")).renderer.material.mainTexture));
                    Assert.Equal(0f, GameObject.Find("Plane_Near_5").transform.position.x, 2);
                    remote.Send(AsynchronousSocket.COMMAND_TO_BEGIN);
                    Until(() => iTween.Count(viewer.PlaneAssy) > 0);
                    Until(() => iTween.Count(viewer.PlaneAssy) == 0);
                    Assert.Equal(0f, Near0(ring.eulerAngles.y), 2);
                    // To the beginning returns the ring to 0, with page 1 on Plane_Near_1.
                    Assert.Equal(1, ViewerFixture.PageOf(viewer.Create.GetPlaneChild(GameObject.Find("Plane_Near_1")).renderer.material.mainTexture));
                }
                Assert.Empty(Host.Errors);
            }
        }

        // UdpThread, started as Awake starts it, announces "machine name,server address" to the address and port
        // the settings name (here a listener on loopback at a free port; a short interval, so Stop ends it soon).
        [Fact]
        public void UdpAnnouncementReachesTheListenerTheSettingNames()
        {
            // Binding to port 0 lets the system choose a free port, which is then read back for
            // the broadcast setting.
            using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // This address is both where the announcement is sent and the second part of the
                // announced text.
                CommonVariables.serverIpAddress = "127.0.0.1";
                AsynchronousSocket.broadcastPort = ((IPEndPoint)listener.Client.LocalEndPoint).Port;
                // A 50 ms interval lets the thread notice Stop quickly. The receive timeout makes
                // a missing announcement fail the test instead of hanging it.
                AsynchronousSocket.broadcastInterval = 50;
                listener.Client.ReceiveTimeout = 5000;
                Thread udp = new Thread(AsynchronousSocket.UdpThread);
                udp.Start();
                try
                {
                    IPEndPoint from = null;
                    // The text is decoded as UTF-8: the machine name, a comma and the address.
                    Assert.Equal(Environment.MachineName + ",127.0.0.1", Encoding.UTF8.GetString(listener.Receive(ref from)));
                    Assert.Equal(IPAddress.Loopback, from.Address);
                }
                finally
                {
                    // The thread is stopped and joined even on failure, and the broadcast port and
                    // interval are put back to their defaults, 10006 and 1000.
                    AsynchronousSocket.Stop();
                    udp.Join();
                    AsynchronousSocket.broadcastPort = 10006;
                    AsynchronousSocket.broadcastInterval = 1000;
                }
            }
        }

        /// <summary>
        /// eulerAngles are reported from 0 to 360, so an angle just below 360 is mapped to a small
        /// negative one. For example, 359.98 becomes -0.02, which passes a comparison with 0 at two
        /// decimals.
        /// </summary>
        static float Near0(float angle)
        {
            return angle > 180 ? angle - 360 : angle;
        }

        /// <summary>
        /// Returns the texture on the out-of-ring page's plane, which PageOf turns into a page
        /// number.
        /// </summary>
        static Texture Shown()
        {
            return GameObject.Find("Plane_Near_Anim").transform.FindChild("Plane_Group").FindChild("plane").renderer.material.mainTexture;
        }
    }
}
