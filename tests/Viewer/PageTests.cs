/*
 * Tests tap and drag the viewer through ViewerFixture and step it with Host frames, checking that
 * CommonVariables.PPTStatus goes from rotatingRibbon through playingAnim to showingPlane and back.
 * Turn converts a count of pages into the y angle in degrees the ring is expected to reach. The
 * ShownPage helpers read which page a plane carries and whether an arrow shows, and the tests
 * compare those readings with CommonVariables.showingPlaneNum. Each test ends by asserting that
 * Host.Errors is empty, so any error the viewer logs fails it.
 */
using UnityEngine;
using Xunit;

namespace Tests.Viewer
{
    // A page jumped out of the ring and back, and paging through the shown pages.
    public class PageTests
    {
        /// <summary>
        /// averageAngleNear is used as radians per page, and multiplying by 360 / 2π converts the
        /// total to degrees. So Turn(1) is one page's step in degrees, and Turn(13) is thirteen of
        /// those steps, the turn from page 1 to page 14.
        /// </summary>
        static float Turn(int pages)
        {
            return pages * CommonVariables.averageAngleNear * 360 / (2 * Mathf.PI);
        }

        [Fact]
        public void ANearPlaneJumpsItsPageOut_ATapBesideSendsItBack()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("talk", 14).BId);
                // Plane_Near_2 is looked up through the main camera, so the tap lands where that
                // ring plane appears on screen.
                ViewerFixture.Tap(ViewerFixture.On("Plane_Near_2", "Main Camera"));
                // The status switches to playingAnim on the tap itself, before any frame runs.
                Assert.Equal(showStatus.playingAnim, CommonVariables.PPTStatus);
                // RunUntil gives up after 90 frames, and the surrounding Assert.True turns a
                // timeout into a failure.
                Assert.True(Host.RunUntil(() => CommonVariables.PPTStatus == showStatus.showingPlane, 90));

                // The ring turned one page, as long as the clip played, so page 2 faces the front; its neighbours wait
                // beside it and both arrows show.
                Assert.Equal(Turn(1), viewer.PlaneAssy.transform.eulerAngles.y, 2);
                Assert.Equal(2, CommonVariables.showingPlaneNum);
                // Plane_Near_Anim is the page shown out of the ring, and it carries the tapped
                // page, 2.
                Assert.Equal(2, ShownPage.PageOn(viewer, "Plane_Near_Anim"));
                // The shown page is found through the flyout camera, and it must lie within a
                // pixel of ShownPage.Middle, the spot the later tap aims at.
                Assert.InRange(Vector2.Distance(ShownPage.Middle, ViewerFixture.On("Plane_Near_Anim", "Main Camera_for_Flyout plane")), 0, 1);
                // The neighbours carry the pages on either side of the shown one, 1 and 3.
                Assert.Equal(1, ShownPage.PageOn(viewer, "Plane_Near_Anim_Pre"));
                Assert.Equal(3, ShownPage.PageOn(viewer, "Plane_Near_Anim_Next"));
                Assert.True(ShownPage.Shows("Arrow_1") && ShownPage.Shows("Arrow_2"));
                Assert.False(viewer.Create.GetPlaneChild(GameObject.Find("Plane_Near_1")).renderer.enabled);

                // A tap on the page keeps it; one beside it plays the clip back to the ring.
                ViewerFixture.Tap(ShownPage.Middle);
                Assert.Equal(showStatus.showingPlane, CommonVariables.PPTStatus);
                // The point (300, 800) is off the shown page, so this tap starts the clip that
                // takes the page back.
                ViewerFixture.Tap(new Vector2(300, 800));
                Assert.Equal(showStatus.playingAnim, CommonVariables.PPTStatus);
                Assert.True(Host.RunUntil(() => CommonVariables.PPTStatus == showStatus.rotatingRibbon, 90));
                // Once back on the ring, the out-of-ring copy is gone and both arrows are hidden
                // again.
                Assert.Null(GameObject.Find("Plane_Near_Anim"));
                Assert.False(ShownPage.Shows("Arrow_1") || ShownPage.Shows("Arrow_2"));
                Assert.True(viewer.Create.GetPlaneChild(GameObject.Find("Plane_Near_2")).renderer.enabled);
                Assert.Empty(Host.Errors);
            }
        }

        [Fact]
        public void AFarPlaneJumpsItsPageOut_PastTheLastPageNothingMoves()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                // Of 14 pages the far planes hold 6 to 14.
                ShownPage.Show(viewer, 14, "Plane_Far_9");
                // Bringing page 14 to the front from page 1 turns the ring by 13 pages.
                Assert.Equal(Turn(13), viewer.PlaneAssy.transform.eulerAngles.y, 2);
                Assert.Equal(14, ShownPage.PageOn(viewer, "Plane_Near_Anim"));
                // Tweens take it to the pose its neighbours wait in beside it (a near plane's page gets there by its
                // clip, which moves nothing in the engine stand-in).
                Transform shown = GameObject.Find("Plane_Near_Anim").transform;
                // The page must sit within 0.01 of the shared jump-out position.
                Assert.InRange((CommonVariables.jumpOutPosition - shown.position).magnitude, 0, 0.01f);
                Assert.InRange((new Vector3(0, 0.346f, 0.949f) - viewer.Create.GetPlaneChild(shown.gameObject).localPosition).magnitude, 0, 0.01f);
                // The last page has no next neighbour, and Arrow_1, the arrow that moves forward,
                // is hidden while Arrow_2 still shows.
                Assert.Null(GameObject.Find("Plane_Near_Anim_Next"));
                Assert.True(ShownPage.Shows("Arrow_2"));
                Assert.False(ShownPage.Shows("Arrow_1"));

                // A 500 px drag from right to left over five frames is a fast forward swipe, but
                // page 14 has nothing after it.
                ViewerFixture.Drag(new Vector2(1200, 540), new Vector2(700, 540), 5);
                Host.RunFrames(2);
                // The next-page flag stays clear and the status stays showingPlane, so no slide
                // was started.
                Assert.False(CommonVariables.isRemoteControlNextPage);
                Assert.Equal(14, CommonVariables.showingPlaneNum);
                Assert.Equal(14, ShownPage.PageOn(viewer, "Plane_Near_Anim"));
                Assert.Equal(showStatus.showingPlane, CommonVariables.PPTStatus);
                Assert.Empty(Host.Errors);
            }
        }

        [Fact]
        public void AtTheFirstPageNothingMovesBack()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                ShownPage.Show(viewer, 14, "Plane_Near_1");
                // Page 1 has no previous neighbour, so only Arrow_1 shows.
                Assert.Null(GameObject.Find("Plane_Near_Anim_Pre"));
                Assert.True(ShownPage.Shows("Arrow_1"));
                Assert.False(ShownPage.Shows("Arrow_2"));

                // A fast swipe from left to right asks for the previous page, and at page 1 it
                // changes nothing.
                ViewerFixture.Drag(new Vector2(700, 540), new Vector2(1200, 540), 5);
                Host.RunFrames(2);
                Assert.False(CommonVariables.isRemoteControlPrePage);
                Assert.Equal(1, CommonVariables.showingPlaneNum);
                Assert.Equal(1, ShownPage.PageOn(viewer, "Plane_Near_Anim"));
                Assert.Equal(showStatus.showingPlane, CommonVariables.PPTStatus);
                Assert.Empty(Host.Errors);
            }
        }

        // An arrow sends the page back to the ring, and its neighbour on the ring jumps out.
        [Fact]
        public void ArrowsShowTheNextAndThePreviousPage()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                ShownPage.Show(viewer, 14, "Plane_Near_2");
                // Arrow_1 first sends page 2 back to the ring through playingAnim and
                // rotatingRibbon, then page 3 jumps out, with the ring turned two pages from the
                // start.
                ViewerFixture.Tap(ViewerFixture.On("Arrow_1", "bottom ui Camera"));
                Assert.Equal(showStatus.playingAnim, CommonVariables.PPTStatus);
                Assert.True(Host.RunUntil(() => CommonVariables.PPTStatus == showStatus.rotatingRibbon, 60));
                Assert.True(Host.RunUntil(() => CommonVariables.PPTStatus == showStatus.showingPlane, 90));
                Assert.Equal(3, CommonVariables.showingPlaneNum);
                Assert.Equal(3, ShownPage.PageOn(viewer, "Plane_Near_Anim"));
                Assert.Equal(Turn(2), viewer.PlaneAssy.transform.eulerAngles.y, 2);

                // Arrow_2 goes the same way in reverse, back to page 2 and a one-page turn.
                ViewerFixture.Tap(ViewerFixture.On("Arrow_2", "bottom ui Camera"));
                Assert.True(Host.RunUntil(() => CommonVariables.PPTStatus == showStatus.rotatingRibbon, 60));
                Assert.True(Host.RunUntil(() => CommonVariables.PPTStatus == showStatus.showingPlane, 90));
                Assert.Equal(2, CommonVariables.showingPlaneNum);
                Assert.Equal(2, ShownPage.PageOn(viewer, "Plane_Near_Anim"));
                Assert.Equal(Turn(1), viewer.PlaneAssy.transform.eulerAngles.y, 2);
                Assert.Empty(Host.Errors);
            }
        }

        // A swipe faster than 400 px/s sweeps the neighbour in: the shown page's neighbours take the pages beside it,
        // and the ring turns along.
        [Fact]
        public void AFastSwipeSweepsToTheNextOrPreviousPage_ASlowOneDoesNot()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                ShownPage.Show(viewer, 14, "Plane_Near_2");
                // 60 px in 0.4 s: a swipe, at 150 px/s.
                ViewerFixture.Drag(new Vector2(1000, 540), new Vector2(940, 540), 23);
                Host.RunFrames(2);
                // The slow swipe leaves the shown page at 2.
                Assert.Equal(2, CommonVariables.showingPlaneNum);

                // 500 px in five frames is well over 400 px/s, so this swipe goes forward.
                ViewerFixture.Drag(new Vector2(1200, 540), new Vector2(700, 540), 5);
                Host.Frame();
                // The page number is already 3 after a single frame, while the slide is still
                // running.
                Assert.Equal(3, CommonVariables.showingPlaneNum);
                Assert.Equal(3, ShownPage.PageOn(viewer, "Plane_Near_Anim"));
                // IsMoveNext clears when the slide ends; the neighbours and the ring angle are
                // checked only after that.
                Assert.True(Host.RunUntil(() => !viewer.PlaneAssy.GetComponent<RemoteControlActions>().IsMoveNext, 90));
                Assert.Equal(2, ShownPage.PageOn(viewer, "Plane_Near_Anim_Pre"));
                Assert.Equal(4, ShownPage.PageOn(viewer, "Plane_Near_Anim_Next"));
                Assert.Equal(Turn(2), viewer.PlaneAssy.transform.eulerAngles.y, 2);
                Assert.True(ShownPage.Shows("Arrow_1") && ShownPage.Shows("Arrow_2"));

                // The fast swipe back goes the other way: IsMovePre marks the slide, and
                // afterwards the neighbours are 1 and 3 and the ring is one page round.
                ViewerFixture.Drag(new Vector2(700, 540), new Vector2(1200, 540), 5);
                Host.Frame();
                Assert.Equal(2, CommonVariables.showingPlaneNum);
                Assert.True(Host.RunUntil(() => !viewer.PlaneAssy.GetComponent<RemoteControlActions>().IsMovePre, 90));
                Assert.Equal(2, ShownPage.PageOn(viewer, "Plane_Near_Anim"));
                Assert.Equal(1, ShownPage.PageOn(viewer, "Plane_Near_Anim_Pre"));
                Assert.Equal(3, ShownPage.PageOn(viewer, "Plane_Near_Anim_Next"));
                Assert.Equal(Turn(1), viewer.PlaneAssy.transform.eulerAngles.y, 2);
                Assert.Empty(Host.Errors);
            }
        }
    }
}
