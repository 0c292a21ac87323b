using System;
using System.IO;
using UnityEngine;
using WashingMachine;
using Xunit;

namespace Tests.Viewer
{
    // The model state: the presentation menu's last entry switches to models and back, the crystal menu's buttons
    // load Model_1..4, and ControlCamera orbits and zooms the model's camera.
    public class ModelTests
    {
        // The bundles the viewer ships in its Data folder; here blank placeholders, of the given numbers.
        internal static void Bundles(ViewerFixture viewer, params int[] numbers)
        {
            foreach (int n in numbers)
                File.WriteAllBytes(viewer.DataPath + "/Data/Model_" + n + ".assetbundle", new byte[0]);
        }

        // Bar n of the presentation menu, the menu first opened by the select button if it is not out.
        internal static void Pick(ViewerFixture viewer, int bar)
        {
            if (!viewer.Gui.IsOut)
                ViewerFixture.Tap(ViewerFixture.On("Select_Button", "bottom ui Camera"));
            ViewerFixture.Tap(ViewerFixture.On("Select_PPT_bar" + bar, "bottom ui Camera"));
        }

        // From the empty start: the menu's model entry (EmptyToModelState) and then frames until a model shows.
        internal static GameObject ToModels(ViewerFixture viewer)
        {
            viewer.Start();
            Bundles(viewer, 1);
            Pick(viewer, CommonVariables.currentMenuItems);
            Assert.Equal(showStatus.modelState, CommonVariables.PPTStatus);
            return Shown();
        }

        // Frames until the model state is done coming and takes touches again; its model.
        static GameObject Shown()
        {
            Assert.True(Host.RunUntil(() => CommonVariables.PPTStatus == showStatus.modelState && CommonVariables.canTransmitTouch && GameObject.Find("Showed_Model") != null, 200));
            return GameObject.Find("Showed_Model");
        }

        static GameObject Model()
        {
            Host.RunFrames(2);
            return GameObject.Find("Showed_Model");
        }

        [Fact]
        public void TheMenusModelEntryShowsModelsAndCrystalButtonsLoadThem()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.AddEntry("deck", 3);
                GameObject first = ToModels(viewer);
                Assert.Same(viewer.Initial.Model_Group.transform, first.transform.parent);
                Assert.Equal(1, CommonVariables.modelNumber);
                Host.RunFrames(5);
                Assert.Equal(0f, GameObject.Find("Model_Display_Camera").GetComponent<CameraFadeOut>().Alpha);

                // Models: the models' texts, the model's button lit.
                ViewerFixture.LongPress(CrystalMenuTests.Spot);
                CrystalMenuTests.AssertButtons(viewer.Initial.ModelTexture, 1);
                // The Data folder now holds Model_3 alone. Model_2 is not there: the old model goes and none comes.
                File.Delete(viewer.DataPath + "/Data/Model_1.assetbundle");
                Bundles(viewer, 3);
                CrystalMenuTests.Press(2);
                Assert.Null(Model());
                Assert.False(first);
                Assert.Equal(2, CommonVariables.modelNumber);
                Assert.True(CommonVariables.canContinueTap);
                CrystalMenuTests.Press(3);
                GameObject third = Model();
                Assert.NotNull(third);
                Assert.Equal(3, CommonVariables.modelNumber);
                // The shown model's button loads nothing.
                CrystalMenuTests.Press(3);
                Assert.Same(third, Model());
                CrystalMenuTests.AssertButtons(viewer.Initial.ModelTexture, 3);
                Assert.Empty(Host.Errors);
            }
        }

        // From the ring to models (PPTToModelState) and back to the same presentation (ModelToPPTState without a
        // reload), then to models and to another presentation (with a reload).
        [Fact]
        public void PickingAPresentationLeavesTheModels()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                ViewerFixture.Entry first = viewer.AddEntry("first", 3), second = viewer.AddEntry("second", 7);
                viewer.Start("uid=" + first.BId);
                Bundles(viewer, 1);
                GameObject near = GameObject.Find("Plane_Near_1");
                Material page = near.transform.FindChild("Plane_Group").FindChild("plane").renderer.material;
                Pick(viewer, 3);
                GameObject model = Shown();
                Assert.Equal(0f, page.GetColor("_Color").a);

                Pick(viewer, 1);
                Assert.True(Host.RunUntil(() => CommonVariables.PPTStatus == showStatus.rotatingRibbon && !viewer.Initial.Model_Group.activeSelf, 200));
                // The pages fade back in over five seconds.
                Host.RunFrames(340);
                Assert.Equal(1f, page.GetColor("_Color").a);
                Assert.Same(near, GameObject.Find("Plane_Near_1"));
                Assert.True(viewer.Initial.Main_Camera.activeSelf);

                // Model_1 stays loaded meanwhile.
                Pick(viewer, 3);
                Assert.Same(model, Shown());
                Pick(viewer, 2);
                // The ring is built anew for it.
                Assert.True(Host.RunUntil(() => !near && GameObject.Find("Plane_Near_1") != null && !CommonVariables.isReloading, 300));
                Assert.Equal(showStatus.rotatingRibbon, CommonVariables.PPTStatus);
                Assert.Equal(second.BId, CommonVariables.playingBid);
                Assert.Equal(second.OfId, viewer.Create.FirstUid);
                Assert.False(viewer.Initial.Model_Group.activeSelf);
                Assert.Empty(Host.Errors);
            }
        }

        // A drag orbits the camera about the model, its pitch held near 12 degrees either way, and it coasts
        // sideways; a pinch (two touches through NativeScreenGestures) zooms within 3 to 10 of the model.
        [Fact]
        public void TheModelsCameraOrbitsAndZoomsWithinItsBounds()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.AddEntry("deck", 3);
                ToModels(viewer);
                Transform camera = GameObject.Find("Model_Display_Camera").transform;
                Vector3 centre = viewer.Initial.Model_Group.transform.position;
                Func<float> pitch = () => (float)(Math.Asin((camera.position.y - centre.y) / (camera.position - centre).magnitude) * 180 / Math.PI);
                Func<float> distance = () => (camera.position - centre).magnitude;

                // 20 px a frame up: a degree a frame, downwards.
                ViewerFixture.Drag(new Vector2(900, 200), new Vector2(900, 800), 30);
                Assert.InRange(pitch(), -13.5f, -11f);
                ViewerFixture.Drag(new Vector2(900, 200), new Vector2(900, 800), 30);
                Assert.InRange(pitch(), -13.5f, -11f);
                ViewerFixture.Drag(new Vector2(900, 900), new Vector2(900, 100), 40);
                Assert.InRange(pitch(), 11f, 13.5f);

                Vector3 before = camera.position;
                ViewerFixture.Drag(new Vector2(600, 500), new Vector2(900, 500), 30);
                Vector3 released = camera.position;
                Host.RunFrames(100);
                Assert.True((camera.position - released).magnitude > 0.5f);
                Assert.True((released - before).magnitude > 1f);
                Assert.Equal(6f, distance(), 3);

                new GameObject("Screen").AddComponent<NativeScreenGestures>();
                try
                {
                    Pinch(100, 300, 40);
                    Assert.InRange(distance(), 3f, 3.3f);
                    Pinch(400, 20, 40);
                    Pinch(400, 20, 40);
                    Assert.InRange(distance(), 9f, 10f);
                }
                finally
                {
                    AntiTouchWM_Input.touches = new Touch[0];
                }
                Assert.Empty(Host.Errors);
            }
        }

        // Two touches apart by from, moved in steps to apart by to, then lifted.
        static void Pinch(float from, float to, int steps)
        {
            for (int i = 0; i <= steps + 1; i++)
            {
                float half = (from + (to - from) * Math.Min(i, steps) / steps) / 2;
                TouchPhase phase = i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : TouchPhase.Moved;
                AntiTouchWM_Input.touches = new[] {
                    new Touch { fingerId = 0, position = new Vector2(960 - half, 540), phase = phase },
                    new Touch { fingerId = 1, position = new Vector2(960 + half, 540), phase = phase } };
                Host.Frame();
            }
            AntiTouchWM_Input.touches = new Touch[0];
            Host.Frame();
        }
    }
}
