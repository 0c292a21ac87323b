using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using RALNOLIO.Multitouch;
using UnityEngine;
using Xunit;

namespace Tests.Viewer
{
    // Touch classification: DealWithBigPoint, started by its Start through MultiTouch.Init, against the touch server
    // stand-in on a free port. Its screen is 1920 x 1080 px and 960 x 540 mm, so a blob of n px is n/2 mm wide.
    // The config gives the pen wait (500 ms), the pen's widest (5 mm) and a finger's narrowest (3 mm). The gesture
    // source is TUIOScreenGestures, which takes the sets DealWithBigPoint sends. DealWithBigPoint's own sets and
    // events are private: read by reflection.
    public class TouchClassTests : IDisposable
    {
        readonly TouchServer.Server server = new TouchServer.Server("127.0.0.1", 0) { DeviceWidth = 960, DeviceHeight = 540 };
        readonly ViewerFixture viewer = new ViewerFixture("<pq_3dppt><server_ip>127.0.0.1</server_ip><pen_wait_time>500</pen_wait_time>" +
            "<pen_max_width>5</pen_max_width><finger_min_height>3</finger_min_height></pq_3dppt>");
        readonly DealWithBigPoint classifier;
        readonly TUIOScreenGestures source;

        public TouchClassTests()
        {
            server.Start();
            TouchOptions.Port = server.Port;
            source = new GameObject("TUIO").AddComponent<TUIOScreenGestures>();
            viewer.Start("uid=" + viewer.AddEntry("shown", 3).BId);
            classifier = viewer.InitialAll.GetComponent<DealWithBigPoint>();
            Assert.Same(source, FingerGestures.Instance);
            Wait(() => classifier.PhysicalScreenHeight != 0);
        }

        public void Dispose()
        {
            viewer.Dispose();
            server.Stop();
        }

        static void Wait(Func<bool> condition)
        {
            for (int i = 0; !condition(); i++)
            {
                Assert.True(i < 250, "timed out");
                Thread.Sleep(20);
            }
        }

        T Field<T>(string name)
        {
            return (T)typeof(DealWithBigPoint).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(classifier);
        }

        HashSet<int> Set(string name)
        {
            return new HashSet<int>(Field<HashSet<int>>(name));
        }

        // The hold events queued: "begin 0 level 1", ...
        string[] Events()
        {
            List<string> events = new List<string>();
            foreach (object e in Field<ArrayList>("eventQueue").ToArray())
            {
                Type t = e.GetType();
                events.Add(string.Format("{0} {1} level {2}",
                    t.GetField("m_event").GetValue(e).ToString() == "CRYSTAL_HOLD_BEGIN" ? "begin" : "end",
                    ((TouchEventArgs)t.GetField("m_touch").GetValue(e)).TouchID, t.GetField("m_level").GetValue(e)));
            }
            return events.ToArray();
        }

        // A large blob held still for a second is a crystal hold: its begin and end events with its level by size,
        // and its finger filtered out for FingerGestures. A finger-sized blob is ready at once; a blob that stays
        // pen-sized past the pen wait is a pen. A touch up clears its state.
        [Fact]
        public void BlobsAreClassedAsCrystalHoldPenOrReady()
        {
            server.SendFrame("0,0,400,400,60,60;1,0,1000,400,20,20;2,0,1500,400,6,4");
            Wait(() => Set("m_readyBlobIDs").Count == 2);
            Assert.Equal(new[] { 0, 1 }, Set("m_readyBlobIDs").OrderBy(i => i));
            server.SendFrame("2,1,1501,400,6,4");
            Thread.Sleep(50);
            Assert.Empty(Set("m_penIDs"));
            Thread.Sleep(500);
            server.SendFrame("2,1,1502,400,6,4");
            Wait(() => Set("m_penIDs").Count == 1);
            Assert.Contains(2, Set("m_readyBlobIDs"));
            Assert.True(source.IsPen(2));
            Assert.Empty(Events());

            Thread.Sleep(500);
            server.SendFrame("0,1,402,401,60,60");
            Wait(() => Events().Length == 1);
            Assert.Equal(new[] { "begin 0 level 0" }, Events());
            // Finger 0 filtered: finger 1 is the first finger down for FingerGestures.
            Wait(() => source.GetDownIndex(1) == 0);

            server.SendFrame("0,2,402,401,60,60;1,2,1000,400,20,20;2,2,1502,400,6,4");
            Wait(() => Events().Length == 2);
            Assert.Equal("end 0 level 0", Events()[1]);
            Wait(() => Set("m_penIDs").Count == 0);
            Assert.Empty(Set("m_readyBlobIDs"));
            Assert.Empty(Field<Dictionary<int, int>>("m_crystalBlobLevels"));
            Assert.Empty(Field<Dictionary<int, long>>("m_blobDownTime"));
            Wait(() => source.GetDownIndex(1) == 1);
        }

        // A large blob is a hold only if it stays within half its size of where it went down; its level is the
        // largest size both its sides reach (28 mm: 0, else 1).
        [Fact]
        public void AHoldStaysPutAndItsLevelGoesBySize()
        {
            server.SendFrame("0,0,400,400,44,44;1,0,1000,400,60,60");
            Wait(() => Set("m_readyBlobIDs").Count == 2);
            Thread.Sleep(1050);
            server.SendFrame("0,1,420,410,44,44;1,1,1031,400,60,60");
            Wait(() => Events().Length == 1);
            Thread.Sleep(100);
            Assert.Equal(new[] { "begin 0 level 1" }, Events());
            server.SendFrame("0,2,420,410,44,44;1,2,1031,400,60,60");
            Wait(() => Events().Length == 2);
            Assert.Equal("end 0 level 1", Events()[1]);
        }
    }
}
