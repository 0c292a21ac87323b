using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.Viewer
{
    // The paint menu's snapshot of a shown page. TakeScreenShots writes to the desktop's folder; the desktop is a
    // temporary folder here (XDG_DESKTOP_DIR, which Mono reads for it).
    public class SnapshotTests
    {
        [Fact]
        public void SnapshotHidesTheMenus_WritesThePagesAreaAsPng_ThenShowsThem()
        {
            string desktop = Path.Combine(Path.GetTempPath(), "desktop-" + Guid.NewGuid().ToString("N"));
            string before = Environment.GetEnvironmentVariable("XDG_DESKTOP_DIR");
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
            try
            {
                using (ViewerFixture viewer = new ViewerFixture())
                {
                    ShownPage.Show(viewer, 14, "Plane_Near_2");
                    ViewerFixture.Tap(ViewerFixture.On("StartPaint", "Paint_Menu_Camera"));
                    GameObject[] menus = { viewer.Initial.Paint_Menu, GameObject.Find("Layer003"), GameObject.Find("Plane004") };
                    string folder = Path.GetDirectoryName(TakeScreenShots.ScreenShotName());
                    Assert.StartsWith(desktop, folder);

                    ViewerFixture.Tap(ViewerFixture.On("Button_SnapShot", "Paint_Menu_Camera"));
                    Assert.All(menus, menu => Assert.False(menu.activeSelf));
                    Host.Frame();
                    string[] shots = Directory.GetFiles(folder, "screen_*.png");
                    Assert.Single(shots);
                    Assert.All(menus, menu => Assert.False(menu.activeSelf));
                    Host.Frame();
                    Assert.All(menus, menu => Assert.True(menu.activeSelf));

                    // The page's area, found to 4 px by hit tests from the screen's middle: its 0.64 x 0.48 units,
                    // 1.2 units before the fly-out camera, are 499 x 374 px.
                    Texture2D shot = new Texture2D(1, 1);
                    Assert.True(shot.LoadImage(File.ReadAllBytes(shots[0])));
                    Assert.InRange(shot.width, 495, 503);
                    Assert.InRange(shot.height, 370, 378);
                    Assert.Empty(Host.Errors);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", before);
                if (Directory.Exists(desktop))
                    Directory.Delete(desktop, true);
            }
        }
    }
}
