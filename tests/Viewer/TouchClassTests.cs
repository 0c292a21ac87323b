using System;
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

        // The crystal holds begun and not ended: touch id and level.
        Dictionary<int, int> Holds()
        {
            return new Dictionary<int, int>(Field<Dictionary<int, int>>("m_crystalBlobLevels"));
        }

        // A large blob held still for a second is a crystal hold, with its level by size until its touch up,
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
            Assert.Empty(Holds());

            Thread.Sleep(500);
            server.SendFrame("0,1,402,401,60,60");
            Wait(() => Holds().Count == 1);
            Assert.Equal(0, Holds()[0]);
            // Finger 0 filtered: finger 1 is the first finger down for FingerGestures.
            Wait(() => source.GetDownIndex(1) == 0);

            // Lifting the first touch moves the others down an index: the pen is finger 1 now.
            server.SendFrame("0,2,402,401,60,60");
            Wait(() => Holds().Count == 0);
            Wait(() => source.IsPen(1));
            Assert.False(source.IsPen(2));

            server.SendFrame("1,2,1000,400,20,20;2,2,1502,400,6,4");
            Wait(() => Set("m_penIDs").Count == 0);
            Assert.Empty(Set("m_readyBlobIDs"));
            Assert.Empty(Holds());
            Assert.Empty(Field<Dictionary<int, long>>("m_blobDownTime"));
            Wait(() => source.GetDownIndex(1) == 1);
        }

        // A large blob is a hold only if it stays within half its size of where it went down, either way; its level
        // is the largest size both its sides reach (28 mm: 0, else 1).
        [Fact]
        public void AHoldStaysPutAndItsLevelGoesBySize()
        {
            server.SendFrame("0,0,400,400,44,44;1,0,1000,400,60,60");
            Wait(() => Set("m_readyBlobIDs").Count == 2);
            Thread.Sleep(1050);
            server.SendFrame("0,1,420,410,44,44;1,1,969,400,60,60");
            Wait(() => Holds().Count == 1);
            Thread.Sleep(100);
            Assert.Equal(new Dictionary<int, int> { { 0, 1 } }, Holds());
            server.SendFrame("0,2,420,410,44,44;1,2,969,400,60,60");
            Wait(() => Holds().Count == 0);
        }

        // Down, and after a second a move in place: a crystal hold.
        void Hold(int id, int size)
        {
            server.SendFrame(string.Format("{0},0,1500,300,{1},{1}", id, size));
            Wait(() => Set("m_readyBlobIDs").Contains(id));
            Thread.Sleep(1050);
            server.SendFrame(string.Format("{0},1,1500,300,{1},{1}", id, size));
            Wait(() => Holds().ContainsKey(id));
        }

        // On the player's frames, a crystal held brings what its level stands for, with the crystal menu switched on
        // where the crystal is: level 0 the slides, level 1 the models. Lifting it wipes the menu off.
        [Fact]
        public void AHeldCrystalBringsTheMenuAndLiftingItWipesItOff()
        {
            ModelTests.Bundles(viewer, 1);
            AnimationState opening = GameObject.Find("Circle_Mesh").animation["Circle_Menu_Start"];
            Hold(0, 60);
            Assert.True(Host.RunUntil(() => CommonVariables.isSmartCrystalOn, 100));
            Vector3 centre = GameObject.Find("SmartCrystal").camera.WorldToScreenPoint(GameObject.Find("GUI_Circle_Menu").transform.position);
            Assert.Equal(1500f, centre.x, 1);
            Assert.Equal(780f, centre.y, 1);
            Assert.Equal(1f, opening.speed);
            Assert.Equal(showStatus.rotatingRibbon, CommonVariables.PPTStatus);

            server.SendFrame("0,2,1500,300,60,60");
            Wait(() => Holds().Count == 0);
            Assert.True(Host.RunUntil(() => !CommonVariables.isSmartCrystalOn, 100));
            Assert.Equal(-1f, opening.speed);
            Host.RunFrames(40);
            Assert.False(opening.enabled);

            Hold(1, 44);
            Assert.True(Host.RunUntil(() => CommonVariables.PPTStatus == showStatus.modelState && CommonVariables.isSmartCrystalOn, 300));
            Assert.True(Host.RunUntil(() => GameObject.Find("Showed_Model") != null, 100));
            Assert.Empty(Host.Errors);
        }
    }
}
