using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests.Viewer
{
    // USB files. The monitor is TestTheCode's (its Start runs in the viewer's first frame). Without a drive that
    // appears, a test does what CheckDrives does for a new drive, up to the file view: the monitor lists the drive
    // (ListFiles), the arrangement is made from that list (the monitor's private arrangeFileObjects and documentFiles,
    // by reflection) and the USB button shows.
    public class UsbTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "usb-" + Guid.NewGuid().ToString("N"));

        public UsbTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        string Make(params string[] files)
        {
            foreach (string file in files)
            {
                string path = Path.Combine(folder, file);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, file);
            }
            return folder;
        }

        static object Field(USBDeviceMonitor monitor, string name)
        {
            return typeof(USBDeviceMonitor).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(monitor);
        }

        static void AsADriveAppears(string drive)
        {
            USBDeviceMonitor monitor = CommonVariables.usbDeviceMonitor;
            monitor.ListFiles(new DirectoryInfo(drive), 0);
            typeof(USBDeviceMonitor).GetField("arrangeFileObjects", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(monitor, new ArrangeFileObjects((List<string>)Field(monitor, "documentFiles")));
            GameObject.Find("Initial_All").GetComponent<InitialScene>().Button_USB.SetActive(true);
        }

        // A tap on the USB button: the screen dims, the file cameras come on, it brightens. False if it never dimmed.
        static bool TapUsbButton()
        {
            ViewerFixture.Tap(ViewerFixture.On("usb_button_image", "bottom ui Camera"));
            return DimsAndBrightens();
        }

        static bool DimsAndBrightens()
        {
            bool dimmed = false;
            for (int i = 0; i < 200 && !(dimmed && PQCameraSwitch.Brightness == 1f); i++)
            {
                Host.Frame();
                dimmed |= PQCameraSwitch.Brightness == 0f;
                Thread.Sleep(1);
            }
            return dimmed && PQCameraSwitch.Brightness == 1f;
        }

        static Vector2 OnScreen(GameObject g)
        {
            return GameObject.Find("showing_file_camera").camera.WorldToScreenPoint(g.transform.position);
        }

        static Transform List(int n)
        {
            return GameObject.Find("file_list_" + n).transform;
        }

        // The detection loop (CheckDrives, over Directory.GetLogicalDrives, which under Mono lists mount points): a
        // folder bind-mounted while the viewer runs is a drive that appears, and unmounted one that goes. Mounting
        // needs root (or the right to mount); where a test may not, this is skipped.
        [MountFact]
        public void ADriveThatAppearsIsShownAndItsRemovalClosesTheView()
        {
            Make("talk.pptx", "d/sheet.xls");
            string drive = Directory.CreateDirectory(folder + "-drive").FullName;
            try
            {
                using (ViewerFixture viewer = new ViewerFixture())
                {
                    viewer.Start("uid=" + viewer.AddEntry("shown", 3).BId);
                    Host.Frame();
                    Assert.True(MountFact.Run("mount", "--bind " + folder + " " + drive));
                    try
                    {
                        Assert.True(DimsAndBrightens());
                        Assert.Equal(drive, CommonVariables.USBDriveName);
                        Assert.True(viewer.Initial.Button_USB.activeSelf);
                        Assert.True(CommonVariables.isUSBMenuOut);
                        Assert.Equal(Path.Combine(drive, "talk.pptx"), List(1).FindChild("file_titles/ppt_1").GetChild(0).name);
                        Assert.Equal(Path.Combine(drive, "d/sheet.xls"), List(3).FindChild("file_titles/xls_1").GetChild(0).name);
                    }
                    finally
                    {
                        MountFact.Run("umount", drive);
                    }
                    Assert.True(DimsAndBrightens());
                    Assert.False(viewer.Initial.Button_USB.activeSelf);
                    Assert.False(CommonVariables.isUSBDeviceExist);
                    Assert.Null(GameObject.Find("file_list_1"));
                    Assert.Empty(Host.Errors);
                }
            }
            finally
            {
                Directory.Delete(drive);
            }
        }

        public sealed class MountFact : FactAttribute
        {
            // Mounting takes CAP_SYS_ADMIN (bit 21 of the effective capabilities).
            static readonly Lazy<bool> canMount = new Lazy<bool>(() =>
            {
                if (!File.Exists("/proc/self/status"))
                    return false;
                string caps = File.ReadAllLines("/proc/self/status").FirstOrDefault(l => l.StartsWith("CapEff:"));
                return caps != null && (Convert.ToUInt64(caps.Substring(7).Trim(), 16) & (1UL << 21)) != 0;
            });

            public MountFact()
            {
                if (!canMount.Value)
                    Skip = "no right to mount a folder here";
            }

            public static bool Run(string program, string arguments)
            {
                using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardError = true }))
                {
                    process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
        }

        [Fact]
        public void ListFilesTakesOfficeFilesAndBundlesDownToThreeLevels()
        {
            Make("a.ppt", "b.PPTX", "c.txt", "d/e.doc", "d/f/g.xlsx", "d/f/h/i.assetbundle", "d/f/h/j.xls", "d/f/h/k/l.docx", "m");
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start();
                USBDeviceMonitor monitor = CommonVariables.usbDeviceMonitor;
                monitor.ListFiles(new DirectoryInfo(folder), 0);
                monitor.ListFiles(new FileInfo(Path.Combine(folder, "a.ppt")), 0);
                monitor.ListFiles(new DirectoryInfo(Path.Combine(folder, "none")), 0);
                string[] expected = { "a.ppt", "b.PPTX", "d/e.doc", "d/f/g.xlsx", "d/f/h/i.assetbundle", "d/f/h/j.xls" };
                Assert.Equal(expected.Select(f => Path.Combine(folder, f)).OrderBy(f => f),
                    ((List<string>)Field(monitor, "documentFiles")).OrderBy(f => f));
            }
        }

        // The USB button opens the file view: four lists side by side (office shows, documents, sheets, the rest),
        // each with its colour, its turning icon and a title per file.
        [Fact]
        public void UsbButtonShowsTheFilesInFourListsByType()
        {
            Make("talk.pptx", "notes.DOC", "old.ppt", "sheet.xlsx", "car.assetbundle", "sub/more.docx");
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("shown", 3).BId);
                AsADriveAppears(folder);
                Assert.True(TapUsbButton());
                Assert.True(CommonVariables.isUSBMenuOut);
                Assert.True(GameObject.Find("showing_file_camera") != null);
                Assert.False(viewer.Initial.Button_Clear.activeSelf);

                string[][] lists = { new[] { "old.ppt", "talk.pptx" }, new[] { "notes.DOC", "sub/more.docx" }, new[] { "sheet.xlsx" }, new[] { "car.assetbundle" } };
                string[] icons = { "ppt/PPT_Animation_1_", "doc/Word_Animation_1_", "xls/Excel_Animation_1_", "model/3D_logo_Animation_1_" };
                Color[] colours = { new Color(0.933f, 0.2f, 0, 1), new Color(0, 0.259f, 0.765f, 1), new Color(0.243f, 1, 0, 0.486f), new Color(1, 0.851f, 0.016f, 0.886f) };
                for (int n = 1; n <= 4; n++)
                {
                    Transform list = List(n);
                    Assert.Equal(1.1f * (n - 1), list.localPosition.x, 4);
                    Assert.Equal(colours[n - 1], list.FindChild("file_color_plane").renderer.material.GetColor("_Color"));
                    Assert.StartsWith(icons[n - 1], list.FindChild("file_icon_plane").renderer.material.mainTexture.name);
                    Transform titles = list.FindChild("file_titles");
                    Assert.Equal(lists[n - 1].Length, titles.childCount);
                    List<string> shown = new List<string>();
                    for (int i = 1; i <= titles.childCount; i++)
                    {
                        Transform title = titles.FindChild(icons[n - 1].Substring(0, 3) + "_" + i).GetChild(0);
                        Assert.Equal(0.637f - 0.19f * (i - 1), title.parent.localPosition.y, 4);
                        Assert.Equal(1700, title.renderer.material.mainTexture.width);
                        shown.Add(title.name);
                    }
                    Assert.Equal(lists[n - 1].Select(f => Path.Combine(folder, f)).OrderBy(f => f), shown.OrderBy(f => f));
                }
                // The icons turn: frame 1, 1, 2, 2, ... at two updates a frame (the model icon at one).
                string before = List(1).FindChild("file_icon_plane").renderer.material.mainTexture.name;
                Host.RunFrames(2);
                Assert.NotEqual(before, List(1).FindChild("file_icon_plane").renderer.material.mainTexture.name);

                // The USB button again closes the view.
                Assert.True(TapUsbButton());
                Assert.False(CommonVariables.isUSBMenuOut);
                Assert.True(GameObject.Find("showing_file_camera") == null);
                Assert.True(viewer.Initial.Button_Clear.activeSelf);
                Assert.Empty(Host.Errors);
            }
        }

        // A drag on a list moves its titles by 0.1 for each 60 px, up to the ends; let go past an end,
        // the list springs back: to the top (titles at -0.13), or for 12 titles to the end (-0.12 + 0.19 * 3).
        [Fact]
        public void DragScrollsALongListAndItSpringsBack()
        {
            Make(Enumerable.Range(1, 12).Select(i => "talk" + i + ".ppt").ToArray());
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("shown", 3).BId);
                AsADriveAppears(folder);
                Assert.True(TapUsbButton());
                Transform titles = List(1).FindChild("file_titles");
                Vector2 on = OnScreen(List(1).FindChild("backgroud_plane").gameObject);

                // The first 10 px step begins the drag; the five after it move the titles.
                ViewerFixture.Drag(on, on - new Vector2(0, 60), 6);
                Assert.Equal(-0.13f - 50 / 600f, titles.position.y, 3);
                Host.RunFrames(60);
                Assert.Equal(-0.13f, titles.position.y, 3);

                // 500 px up in 20 px steps would move them 0.8; they stop once the last title is past -0.808.
                ViewerFixture.Drag(on - new Vector2(0, 250), on + new Vector2(0, 250), 25);
                Assert.InRange(titles.FindChild("ppt_12").position.y, -0.808f, -0.808f + 20 / 600f);
                Host.RunFrames(60);
                Assert.Equal(-0.12f + 0.19f * 3, titles.position.y, 3);
                Assert.Empty(Host.Errors);
            }
        }

        // A tap on a title stops the file view (dim, lists gone, bright) and opens the file: an asset bundle as the
        // model, any other file by uploading it to the web service. The USB button opens the view again between.
        [Fact]
        public void TapOnATitleOpensABundleAsTheModelOrUploadsTheFile()
        {
            Make("car.assetbundle", "talk.pptx");
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("shown", 3).BId);
                AsADriveAppears(folder);
                Assert.True(TapUsbButton());
                ViewerFixture.Tap(OnScreen(List(4).FindChild("file_titles/mod_1").GetChild(0).gameObject));
                Assert.True(DimsAndBrightens());
                Assert.False(CommonVariables.isUSBMenuOut);
                Assert.Null(GameObject.Find("file_list_1"));
                Assert.Null(GameObject.Find("showing_file_camera"));
                Assert.True(Host.RunUntil(() => GameObject.Find("Showed_Model") != null, 200));
                Assert.Equal(showStatus.modelState, CommonVariables.PPTStatus);
                Assert.Equal(Path.Combine(folder, "car.assetbundle"), CommonVariables.USBModelFilePath);

                Assert.True(TapUsbButton());
                ViewerFixture.Tap(OnScreen(List(1).FindChild("file_titles/ppt_1").GetChild(0).gameObject));
                Assert.True(GameObject.Find("black_loading_plane").renderer.enabled);
                Assert.True(DimsAndBrightens());
                Assert.Null(GameObject.Find("file_list_1"));
                string[] uploads = null;
                Assert.True(Service.WaitFor(() => Directory.Exists(viewer.Service.Dir + "/upload") && (uploads = Directory.GetFiles(viewer.Service.Dir + "/upload", "*", SearchOption.AllDirectories)).Length == 1));
                Assert.Equal("talk.pptx", File.ReadAllText(uploads[0]));
                // The upload polls its status until 100: end it.
                using (WebClient web = new WebClient())
                    web.DownloadString(viewer.Service.Url + "update_percent.php?percent=100&b_id=1&guidSession=" + Path.GetFileName(Path.GetDirectoryName(uploads[0])));
                Assert.True(Service.WaitFor(() => CommonVariables.isRemoteControlReload));
                Assert.Empty(Host.Errors);
            }
        }
    }
}
