/*
 * These tests drive the viewer's bottom GUI through ViewerFixture taps at points seen through the
 * "bottom ui Camera". They advance the player loop with Host.Frame, RunFrames and the bounded
 * RunUntil, then read the shared static state in CommonVariables and PQCameraSwitch.Brightness and
 * look up scene objects by name. Each test ends by checking that Host.Errors stayed empty.
 */
using UnityEngine;
using Xunit;

namespace Tests.Viewer
{
    // Clear_Button from slides or from a model (dim, tear down, brighten, emptyState), and the bottom GUI's
    // minimize, activate and quit buttons.
    public class ClearQuitTests
    {
        static Vector2 Clear
        {
            // The screen point is computed afresh on each read, so it follows the button's
            // placement at the time of the tap.
            get { return ViewerFixture.On("Clear_Button", "bottom ui Camera"); }
        }

        [Fact]
        public void ClearingSlidesEndsEmptyAndASecondTapDoesNothing()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("deck", 3).BId);
                // The crystal menu is opened first so that the clear can be shown to close it,
                // which the IsLongPressCrystal check below does.
                ViewerFixture.LongPress(CrystalMenuTests.Spot);
                ViewerFixture.Tap(Clear);
                // The flag is already set when the tap returns, before any frame of the dim has
                // run.
                Assert.True(CommonVariables.isClearing);
                Host.Frame();
                // Four frames into the dim, the second tap's two included: it started no second dim.
                ViewerFixture.Tap(Clear);
                // The dim falls by 1/switchFrames a frame; with switchFrames at 20, four frames
                // would leave 0.8. The last argument compares to three decimals.
                Assert.Equal(1f - 4f / PQCameraSwitch.switchFrames, PQCameraSwitch.Brightness, 3);
                // RunUntil allows at most 20 frames for full dark and reports whether it got
                // there.
                Assert.True(Host.RunUntil(() => PQCameraSwitch.Brightness == 0f, 20));
                Host.Frame();
                // The ring is torn down only a frame after the brightness reaches zero, hence the
                // extra frame before this check.
                Assert.Null(GameObject.Find("Plane_Set_Near"));
                Assert.False(CrystalMenuTests.Crystal.IsLongPressCrystal);

                // After the teardown the screen brightens again, and emptyState comes with the
                // flags reset.
                Assert.True(Host.RunUntil(() => CommonVariables.PPTStatus == showStatus.emptyState, 100));
                Assert.Equal(1f, PQCameraSwitch.Brightness);
                Assert.False(CommonVariables.isClearing);
                Assert.True(CommonVariables.canTransmitTouch);
                Assert.False(viewer.Initial.Main_Camera.activeSelf);
                Assert.Empty(Host.Errors);
            }
        }

        // From a model; then a tap in emptyState, which has nothing to clear.
        [Fact]
        public void ClearingAModelEndsEmpty()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.AddEntry("deck", 3);
                GameObject model = ModelTests.ToModels(viewer);
                ViewerFixture.Tap(Clear);
                Assert.True(CommonVariables.isClearing);
                Assert.True(Host.RunUntil(() => CommonVariables.PPTStatus == showStatus.emptyState, 100));
                Assert.False(CommonVariables.isClearing);
                // A destroyed Unity object converts to false, so this shows the model was
                // destroyed and not merely hidden.
                Assert.False(model);
                Assert.False(viewer.Initial.Model_Group.activeSelf);
                Assert.Equal(1f, PQCameraSwitch.Brightness);

                ViewerFixture.Tap(Clear);
                Assert.False(CommonVariables.isClearing);
                Host.RunFrames(3);
                // In emptyState the tap starts no dim, so the brightness stays at 1 through these
                // frames.
                Assert.Equal(1f, PQCameraSwitch.Brightness);
                Assert.Empty(Host.Errors);
            }
        }

        // MinimizePlane asks the window to minimize; Activate_button_mesh flashes white for 0.3 s; QuitPlane calls
        // Application.Quit, the scene goes and the player loop runs no more frames.
        [Fact]
        public void BottomButtonsMinimizeFlashAndQuit()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("deck", 3).BId);
                ViewerFixture.Tap(ViewerFixture.On("MinimizePlane", "bottom ui Camera"));
                Assert.Equal(1, NativeWindowHelper.minimizeCount);

                Material button = GameObject.Find("Activate_button_mesh").renderer.material;
                Color colour = button.GetColor("_Color");
                ViewerFixture.Tap(ViewerFixture.On("Activate_button_mesh", "bottom ui Camera"));
                Assert.Equal(Color.white, button.GetColor("_Color"));
                Host.RunFrames(20);
                Assert.Equal(colour, button.GetColor("_Color"));
                // This guards the check above, since a button that is white to begin with would
                // make the restore prove nothing.
                Assert.NotEqual(Color.white, colour);

                ViewerFixture.Tap(ViewerFixture.On("QuitPlane", "bottom ui Camera"));
                Assert.True(Host.HasQuit);
                Assert.Null(GameObject.Find("Plane_Assy"));
                int frame = Time.frameCount;
                Host.Frame();
                // The frame count stays the same after Application.Quit, which shows that
                // Host.Frame no longer runs the loop.
                Assert.Equal(frame, Time.frameCount);
                Assert.Empty(Host.Errors);
            }
        }
    }
}
