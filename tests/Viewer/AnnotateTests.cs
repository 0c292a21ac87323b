/*
 * Each test opens a ViewerFixture, shows page 14 on Plane_Near_2, drives taps and drags, and ends
 * by checking that Host.Errors stayed empty. Paint state is read from CommonVariables flags and
 * from the ControlComment on the plane assembly, and drawn lines are found as scene objects named
 * Draw_Line_1, Draw_Line_2 and so on.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Viewer
{
    // Drawing on a shown page through the paint menu, and a pen that paints by itself.
    public class AnnotateTests
    {
        /// <summary>
        /// The button is hit as the Paint_Menu_Camera sees it.
        /// </summary>
        static void TapPaint(string button)
        {
            ViewerFixture.Tap(ViewerFixture.On(button, "Paint_Menu_Camera"));
        }

        /// <summary>
        /// Returns null once the line's object is gone, which the removal asserts rely on.
        /// </summary>
        static LineRenderer Line(int n)
        {
            GameObject line = GameObject.Find("Draw_Line_" + n);
            return line == null ? null : line.GetComponent<LineRenderer>();
        }

        // The drag's points as the line keeps them: 15 units in front of the bottom GUI's camera, from the point where
        // it began to drag (its first step) on.
        static List<Vector3> Points(Vector2 from, Vector2 to, int steps)
        {
            Camera camera = GameObject.Find("bottom ui Camera").camera;
            List<Vector3> points = new List<Vector3>();
            // Starting at i = 2 skips the drag's first step; with 5 steps the fractions are 0.4,
            // 0.6, 0.8 and 1, so (860, 500) to (1060, 600) gives (940, 540), (980, 560), (1020,
            // 580) and (1060, 600).
            for (int i = 2; i <= steps; i++)
            {
                Vector2 p = from + (to - from) * (i / (float)steps);
                // z = 15 is the distance in front of the camera at which ScreenToWorldPoint places
                // the point.
                points.Add(camera.ScreenToWorldPoint(new Vector3(p.x, p.y, 15)));
            }
            return points;
        }

        [Fact]
        public void ThePaintButtonOpensTheMenu_ADragOnThePageDrawsALine_ClosingRemovesIt()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                ShownPage.Show(viewer, 14, "Plane_Near_2");
                TapPaint("StartPaint");
                Assert.True(CommonVariables.isComment);
                ControlComment comment = viewer.PlaneAssy.GetComponent<ControlComment>();
                Assert.True(comment.Button_Circle_Copy.activeSelf && comment.Button_Undo.activeSelf && comment.Button_CleanAll.activeSelf
                    && comment.Button_SnapShot.activeSelf);

                // Fast enough to swipe; while painting it only draws.
                Vector2 from = new Vector2(860, 500), to = new Vector2(1060, 600);
                ViewerFixture.Drag(from, to, 5);
                Host.Frame();
                // The drag did not turn the page: plane 2 is still shown.
                Assert.Equal(2, CommonVariables.showingPlaneNum);
                LineRenderer line = Line(1);
                // The line holds exactly the four points Points computes, in red at width 0.01,
                // under Draw_Line_Set.
                Assert.Equal(Points(from, to, 5).ToArray(), new[] { line.GetPosition(0), line.GetPosition(1), line.GetPosition(2), line.GetPosition(3) });
                Assert.Equal(4, line.positionCount);
                Assert.Equal(Color.red, line.startColor);
                Assert.Equal(0.01f, line.startWidth);
                Assert.Same(viewer.Initial.Draw_Line_Set.transform, line.transform.parent);

                // A second tap on StartPaint ends painting: the flags drop, the line is destroyed,
                // the buttons hide and the status returns to showingPlane.
                TapPaint("StartPaint");
                Assert.False(CommonVariables.isComment || comment.IsStartPaintOut);
                Assert.Null(Line(1));
                Assert.False(comment.Button_Circle_Copy.activeSelf || comment.Button_Undo.activeSelf || comment.Button_CleanAll.activeSelf);
                Assert.Equal(showStatus.showingPlane, CommonVariables.PPTStatus);
                Assert.Empty(Host.Errors);
            }
        }

        [Fact]
        public void ASwatchAndACircleSetTheNextLinesColourAndWidth()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                ShownPage.Show(viewer, 14, "Plane_Near_2");
                TapPaint("StartPaint");
                // A line is drawn before the colour and width change, so the asserts below can
                // show it keeps red and 0.01.
                ViewerFixture.Drag(new Vector2(860, 500), new Vector2(1060, 500), 5);
                TapPaint("Button_Circle_Copy");
                // Button_Circle_Copy opens the colour selector; the swatch pPlane3 gives blue and
                // Circle3 a width, both shown on Button_Circle.
                Assert.True(viewer.PlaneAssy.GetComponent<ControlComment>().IsSelectColorOut);
                TapPaint("pPlane3");
                TapPaint("Circle3");
                Assert.Equal(Color.blue, GameObject.Find("Button_Circle").renderer.material.color);
                Assert.Equal(23.77f, GameObject.Find("Button_Circle").transform.localScale.x);

                ViewerFixture.Drag(new Vector2(860, 600), new Vector2(1060, 600), 5);
                Host.Frame();
                Assert.Equal(Color.blue, Line(2).startColor);
                // The new line takes blue at 0.03, compared to five decimals.
                Assert.Equal(0.03f, Line(2).startWidth, 5);
                Assert.Equal(Color.red, Line(1).startColor);
                Assert.Equal(0.01f, Line(1).startWidth);
                Assert.Empty(Host.Errors);
            }
        }

        [Fact]
        public void UndoRemovesTheLastLine_ClearRemovesThemAll()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                ShownPage.Show(viewer, 14, "Plane_Near_2");
                TapPaint("StartPaint");
                for (int y = 450; y <= 650; y += 100)
                    ViewerFixture.Drag(new Vector2(860, y), new Vector2(1060, y), 5);
                // Undo removes only the newest line and lowers the count to 2.
                TapPaint("Button_Undo");
                Assert.Null(Line(3));
                Assert.NotNull(Line(2));
                Assert.Equal(2, CommonVariables.drawLineObjectNumber);
                // The next line takes the freed name.
                ViewerFixture.Drag(new Vector2(860, 700), new Vector2(1060, 700), 5);
                Assert.NotNull(Line(3));

                // Clearing removes every line and resets the count to 0, but painting stays on.
                TapPaint("Button_CleanAll");
                Assert.Null(Line(1));
                Assert.Null(Line(2));
                Assert.Null(Line(3));
                Assert.Equal(0, CommonVariables.drawLineObjectNumber);
                Assert.True(CommonVariables.isComment);
                Assert.Empty(Host.Errors);
            }
        }

        // A touch that the touch device takes for a pen (DealWithBigPoint puts it in the gesture source's pen set)
        // opens the paint menu and draws; once it is lifted, the next finger's drag ends the painting.
        [Fact]
        public void APenPaintsByItself_AfterItLiftsAFingersDragEndsThePainting()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                ShownPage.Show(viewer, 14, "Plane_Near_2");
                NativeScreenGestures screen = ShownPage.ScreenTouches();
                // The first touch comes before touch 0 is marked as a pen and a ready finger; the
                // second, now a pen, turns painting on with the pen flag and opens the paint menu.
                ShownPage.Touch(new Vector2(860, 500));
                screen.UpdatePenIndex(new HashSet<int> { 0 });
                screen.UpdateReadyFingerIndex(new HashSet<int> { 0 });
                ShownPage.Touch(new Vector2(860, 500));
                Assert.True(CommonVariables.isComment && CommonVariables.isPenComment);
                Assert.True(viewer.PlaneAssy.GetComponent<ControlComment>().IsStartPaintOut);
                // Five moves, x from 900 to 1060 in steps of 40, then a Touch call with no point
                // ends the touch; the line gets more than four points and painting stays on.
                for (int x = 900; x <= 1060; x += 40)
                    ShownPage.Touch(new Vector2(x, 500));
                ShownPage.Touch();
                Host.Frame();
                Assert.True(Line(1).positionCount > 4);
                Assert.True(CommonVariables.isComment);

                // A finger drag through ShownPage, after the pen has lifted, ends painting and
                // removes the pen's line.
                ShownPage.Drag(new Vector2(860, 650), new Vector2(1060, 650), 5);
                Assert.False(CommonVariables.isComment);
                Assert.Null(Line(1));
                Assert.False(viewer.PlaneAssy.GetComponent<ControlComment>().IsStartPaintOut);
                Assert.Empty(Host.Errors);
            }
        }
    }
}
