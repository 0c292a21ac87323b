using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests.Viewer
{
    // Uploading a file: the viewer started with filePath= (Awake's branch after the gate) posts it to the web service
    // stand-in, which has no converter here; the test plays the converter's part through update_percent.php.
    public class UploadTests
    {
        static void Until(Func<bool> condition)
        {
            for (int i = 0; !condition(); i++)
            {
                Assert.True(i < 1500, "timed out");
                Host.Frame();
                Thread.Sleep(5);
            }
        }

        [Fact]
        public void UploadedFileShowsItsProgressThenThePresentation()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pptx");
            File.WriteAllText(file, "slides");
            try
            {
                using (ViewerFixture viewer = new ViewerFixture())
                using (WebClient web = new WebClient())
                {
                    ViewerFixture.Entry converted = viewer.AddEntry("converted", 3);
                    viewer.Start("filePath=\"" + file + "\"");
                    Assert.True(GameObject.Find("black_loading_plane").renderer.enabled);
                    string upload = viewer.Service.Dir + "/upload";
                    Until(() => Directory.Exists(upload) && Directory.GetDirectories(upload).Length == 1);
                    string guid = Path.GetFileName(Directory.GetDirectories(upload)[0]);
                    Assert.Equal("slides", File.ReadAllText(Path.Combine(upload, guid, Path.GetFileName(file))));

                    web.DownloadString(viewer.Service.Url + "update_percent.php?percent=40&b_id=-1&guidSession=" + guid);
                    Until(() => GameObject.Find("Upload_Progress_Bar") != null && GameObject.Find("Upload_Progress_Bar").transform.localScale.x == 0.4f);
                    web.DownloadString(viewer.Service.Url + "update_percent.php?percent=100&b_id=" + converted.BId + "&guidSession=" + guid);
                    Until(() => GameObject.Find("Upload_Progress_Bar") == null);
                    Assert.False(GameObject.Find("black_loading_plane").renderer.enabled);
                    // Three pages repeat up to twelve.
                    Until(() => viewer.Create.FirstUid == converted.OfId && CommonVariables.picNumber == 12);
                    Assert.Equal(converted.BId, CommonVariables.playingBid);
                    Assert.Equal(showStatus.rotatingRibbon, CommonVariables.PPTStatus);
                    Assert.Equal(1, ViewerFixture.PageOf(viewer.Create.GetPlaneChild(GameObject.Find("Plane_Near_1")).renderer.material.mainTexture));
                    Assert.Empty(Host.Errors);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        // A status reply without two fields (the service knows no such upload) is skipped: the bar and the event,
        // neither made yet, are not touched. The poll is private (GetUploadPercent), reached by reflection.
        [Fact]
        public void StatusWithoutTwoFieldsIsSkipped()
        {
            using (Service service = new Service(21666, false))
            {
                CommonVariables.serverIpAddress = "127.0.0.1";
                UploadFileToServer upload = new UploadFileToServer("none.ppt");
                typeof(UploadFileToServer).GetField("guidUploadFile", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(upload, "unknown");
                Assert.Equal("", service.Get("get_upload_status.php?guid=unknown"));
                typeof(UploadFileToServer).GetMethod("GetUploadPercent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(upload, new object[] { null, null });
            }
        }
    }
}
