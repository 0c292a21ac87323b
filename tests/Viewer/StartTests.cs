/*
 * Starts the viewer through ViewerFixture and checks what reaches CommonVariables and the screen.
 * The first test starts with no config file so the viewer writes one with its defaults, checks
 * those defaults, edits the loaded XML, then starts a second viewer on the edited text to check
 * that each setting is read back. The second test adds two entries, starts on the second one by
 * its uid, and checks which pages land on the near and far planes.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

namespace Tests.Viewer
{
    // The viewer's start behind the licence gate: its config file, and a presentation picked on the command line.
    public class StartTests
    {
        [Fact]
        public void ConfigFileIsWrittenWithItsDefaultsThenRead()
        {
            XmlDocument config = new XmlDocument();
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start();
                // The file is loaded into memory here, so config can still be edited after the
                // first fixture is disposed.
                config.Load(viewer.ConfigPath);
                Assert.True(Directory.Exists(viewer.DataPath + "/Data"));
            }
            Dictionary<string, string> defaults = new Dictionary<string, string> {
                { "server_ip", "127.0.0.1" }, { "is_full_screen", "No" }, { "is_use_voice", "No" }, { "pen_wait_time", "45" },
                { "pen_max_width", "5" }, { "finger_min_height", "3" }, { "version", "stand-alone" }, { "reload_type", "custom" },
                { "is_set_resolution", "No" }, { "resolution_width", "1920" }, { "resolution_height", "1080" }, { "version_number", "3.2" } };
            foreach (KeyValuePair<string, string> setting in defaults)
                Assert.Equal(setting.Value, config.SelectSingleNode("pq_3dppt/" + setting.Key).InnerText);
            // The first run takes only the server's address from what it writes.
            Assert.Equal("127.0.0.1", CommonVariables.serverIpAddress);
            // The file just written says 45, yet the first run keeps penWaitTime at 0.
            Assert.Equal(0, CommonVariables.penWaitTime);

            // Each edited setting is written into the in-memory XML; server_ip is left unchanged.
            foreach (string[] setting in new[] { new[] { "is_set_resolution", "Yes" }, new[] { "resolution_width", "1280" },
                new[] { "resolution_height", "720" }, new[] { "pen_wait_time", "30" }, new[] { "pen_max_width", "7.5" },
                new[] { "finger_min_height", "4" }, new[] { "version", "network" }, new[] { "version_number", "3.3" } })
                config.SelectSingleNode("pq_3dppt/" + setting[0]).InnerText = setting[1];
            // The edited XML becomes the second fixture's config text.
            using (ViewerFixture viewer = new ViewerFixture(config.OuterXml))
            {
                viewer.Start();
                Assert.Equal("127.0.0.1", viewer.Create.Host);
                // "Yes" in the file is read back as lower-case "yes".
                Assert.Equal("yes", CommonVariables.isSetResolution);
                Assert.Equal(1280, Screen.width);
                Assert.Equal(720, Screen.height);
                Assert.Equal(30, CommonVariables.penWaitTime);
                Assert.Equal(7.5, CommonVariables.penMaxWidth);
                Assert.Equal(4.0, CommonVariables.fingerMinHeight);
                Assert.Equal("network", CommonVariables.networkVersion);
                Assert.Equal("3.3", CommonVariables.versionNumber);
            }
        }

        [Fact]
        public void UidShowsThatPresentationOnTheRing()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.AddEntry("first", 3);
                ViewerFixture.Entry second = viewer.AddEntry("second", 14);
                viewer.Start("uid=" + second.BId);

                // The second of the two entries added is bar 1.
                Assert.Equal(1, CommonVariables.selectedBar);
                Assert.Equal(second.OfId, viewer.Create.FirstUid);
                Assert.Equal(showStatus.rotatingRibbon, CommonVariables.PPTStatus);
                Assert.Equal(14, CommonVariables.picNumber);
                // Pages 1-5 on the near planes; with 14 pages no slots are left empty, so 6-14 go to the far ones.
                for (int n = 1; n <= 5; n++)
                    Assert.Equal(n, ViewerFixture.PageOf(PageOn("Plane_Near_" + n, viewer)));
                // 14 pages minus the 5 on the near planes leaves 9 for the far planes, and that is
                // how many far planes there are.
                Assert.Equal(9, CommonVariables.farPlaneNumber);
                for (int n = 1; n <= 9; n++)
                    Assert.Equal(5 + n, ViewerFixture.PageOf(PageOn("Plane_Far_" + n, viewer)));
                // Running two frames lets errors from the first updates show up in Host.Errors.
                Host.RunFrames(2);
                Assert.Empty(Host.Errors);
            }
        }

        /// <summary>
        /// Returns the texture on the plane's child, as GetPlaneChild finds it;
        /// ViewerFixture.PageOf turns it into a page number.
        /// </summary>
        static Texture PageOn(string plane, ViewerFixture viewer)
        {
            return viewer.Create.GetPlaneChild(GameObject.Find(plane)).renderer.material.mainTexture;
        }
    }
}
