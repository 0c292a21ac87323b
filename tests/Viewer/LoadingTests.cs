using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Viewer
{
    // Loading a presentation onto the ring: CreateObjects.Init, with CommonVariables.loadTexture2D, as a reload calls it.
    public class LoadingTests
    {
        [Fact]
        public void PagesRepeatToTwelveStopAtFiftyComeFromTheCacheAndNoneLeaveTheRingEmpty()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start();
                ViewerFixture.Entry few = viewer.AddEntry("few", 5), many = viewer.AddEntry("many", 52), none = viewer.AddEntry("none", 0);
                string data = viewer.DataPath + "/Data/";

                // 5 pages repeat in order up to 12 slots: slots 1-5 on the near planes, 6-12 on the far ones.
                Load(viewer, few);
                Assert.Equal(12, CommonVariables.picNumber);
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 1, 2, 3, 4, 5, 1, 2 }, CommonVariables.LoadedTexture.Skip(1).Select(ViewerFixture.PageOf));
                Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Pages("Plane_Near_", 5));
                Assert.Equal(7, CommonVariables.farPlaneNumber);
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 1, 2 }, Pages("Plane_Far_", 7));
                // Each page is kept decompressed in the Data folder under its hash.
                foreach (string hash in few.Hashes)
                    Assert.Equal(22019, BitConverter.ToInt32(File.ReadAllBytes(data + hash + ".rgb"), 0));
                Assert.Equal(5, Directory.GetFiles(data).Length);

                // The next load reads the SQLite table's hashes and takes those pages from the Data folder: the
                // server's page files are gone.
                foreach (string hash in few.Hashes)
                    File.Delete(viewer.PagePrefix + hash + ".rgb");
                Load(viewer, few);
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 1, 2, 3, 4, 5, 1, 2 }, CommonVariables.LoadedTexture.Skip(1).Select(ViewerFixture.PageOf));
                Assert.Equal(5, Directory.GetFiles(data).Length);

                // Of 52 pages the first 50 load.
                Load(viewer, many);
                Assert.Equal(50, CommonVariables.picNumber);
                // The ring turns no further than the last page loaded.
                Assert.Equal(360f / 35 * 49, CommonVariables.upperAngleLimit, 3);
                Assert.Equal(50, ViewerFixture.PageOf(CommonVariables.LoadedTexture[50]));
                Assert.Null(CommonVariables.LoadedTexture[51]);
                Assert.Equal(55, Directory.GetFiles(data).Length);

                // A page that does not load ends the presentation before it.
                ViewerFixture.Entry broken = viewer.AddEntry("broken", 14);
                File.Delete(viewer.PagePrefix + broken.Hashes[13] + ".rgb");
                Load(viewer, broken);
                Assert.Equal(13, CommonVariables.picNumber);
                Assert.Equal(360f / 35 * 12, CommonVariables.upperAngleLimit, 3);

                // No pages: no planes.
                Load(viewer, none);
                Assert.Equal(0, CommonVariables.picNumber);
                Assert.Equal(0, GameObject.Find("Plane_Set_Near").transform.childCount);
                Assert.Equal(0, GameObject.Find("Plane_Set_Far").transform.childCount);
                Assert.Empty(Host.Errors);
            }
        }

        // A reload's steps around Init: the shown ring goes (GUITouch.DestoryDuringReloading, at the frame's end), then
        // Init(1) for the entry's of_id.
        static void Load(ViewerFixture viewer, ViewerFixture.Entry entry)
        {
            if (GameObject.Find("Plane_Set_Near") != null)
            {
                viewer.Gui.DestoryDuringReloading();
                Host.Frame();
            }
            viewer.Create.FirstUid = entry.OfId;
            viewer.Create.Init(1);
        }

        // The pages shown on the planes named prefix1..prefixN.
        public static int[] Pages(string prefix, int count)
        {
            return Enumerable.Range(1, count).Select(i => ViewerFixture.PageOf(
                GameObject.Find(prefix + i).transform.FindChild("Plane_Group").FindChild("plane").renderer.material.mainTexture)).ToArray();
        }
    }
}
