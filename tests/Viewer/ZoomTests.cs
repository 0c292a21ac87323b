using UnityEngine;
using Xunit;

namespace Tests.Viewer
{
    // Zooming and moving a shown page, fingers through the screen's touches.
    public class ZoomTests
    {
        static Vector3 Scale(ViewerFixture viewer)
        {
            return viewer.Create.GetPlaneChild(GameObject.Find("Plane_Near_Anim")).localScale;
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", was " + actual);
        }

        [Fact]
        public void APinchZoomsTheShownPage_ADragMovesIt_ATapOffGivesItBack()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                ShownPage.Show(viewer, 14, "Plane_Near_2");
                ShownPage.ScreenTouches();
                Vector3 place = GameObject.Find("Plane_Near_Anim").transform.position;

                // The pinch begins at 200 px apart and ends at 400: twice the page's size (1.6 x 1.2, pages are 4:3).
                ShownPage.Pinch(ShownPage.Middle, 100, 200, 400);
                Assert.Equal(showStatus.zoomingState, CommonVariables.PPTStatus);
                Assert.False(ShownPage.Shows("Arrow_1") || ShownPage.Shows("Arrow_2"));
                Host.RunFrames(31);
                Near(new Vector3(3.2f, 2.4f, 1), Scale(viewer));

                // A drag counts from where it began to drag (the first step here): 1000 px move it 1 unit, screen
                // right being the world's -x.
                ShownPage.Drag(ShownPage.Middle, ShownPage.Middle + new Vector2(250, 125), 5);
                Near(place + new Vector3(-0.2f, 0.1f, 0), GameObject.Find("Plane_Near_Anim").transform.position);

                ShownPage.Tap(ShownPage.Middle);
                Assert.Equal(showStatus.zoomingState, CommonVariables.PPTStatus);
                ShownPage.Tap(new Vector2(200, 900));
                Assert.Equal(showStatus.showingPlane, CommonVariables.PPTStatus);
                Near(place, GameObject.Find("Plane_Near_Anim").transform.position);
                Near(viewer.Create.PlaneScale, Scale(viewer));
                Assert.True(ShownPage.Shows("Arrow_1") && ShownPage.Shows("Arrow_2"));
                Assert.Empty(Host.Errors);
            }
        }

        // Bounds for a 4:3 page: 1.6 to 4 wide. A pinch may overshoot them; released, the page eases back.
        [Fact]
        public void AZoomOrAMovePastItsBoundsSpringsBackOnRelease()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                ShownPage.Show(viewer, 14, "Plane_Near_2");
                ShownPage.ScreenTouches();
                ShownPage.Pinch(ShownPage.Middle, 100, 200, 600);
                Assert.True(Scale(viewer).x > 4.5f);
                Host.RunFrames(120);
                Near(new Vector3(4, 3, 1), Scale(viewer));

                ShownPage.Pinch(ShownPage.Middle, 100, 500, 150);
                Assert.True(Scale(viewer).x < 1.3f);
                Host.RunFrames(120);
                Near(new Vector3(1.6f, 1.2f, 1), Scale(viewer));

                // Dragged up until its middle is past the screen's top, it comes back to the screen's middle.
                ShownPage.Pinch(ShownPage.Middle, 100, 200, 480);
                Host.RunFrames(31);
                ShownPage.Drag(new Vector2(960, 110), new Vector2(960, 1075), 5);
                Assert.True(ViewerFixture.On("Plane_Near_Anim", "Main Camera_for_Flyout plane").y > 1080);
                Host.RunFrames(180);
                Assert.InRange(Vector2.Distance(ShownPage.Middle, ViewerFixture.On("Plane_Near_Anim", "Main Camera_for_Flyout plane")), 0, 2);
                Assert.Empty(Host.Errors);
            }
        }
    }
}
