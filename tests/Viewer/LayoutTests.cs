/*
 * These tests drive ChangeShape through the crystal menu's buttons and swipes on a 14-, 19- or
 * 26-page deck. Choose and Swipe run frames until CommonVariables.isChangingShape,
 * canTransmitTouch and ChangeShape.RotateFlag show that the change has settled. AssertWall and
 * AssertLayout then read the wall planes' parents, positions, visibility and page textures, so
 * each check follows a completed change. All waits are bounded, so a change that never finishes
 * fails its assertion instead of hanging.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests.Viewer
{
    // The crystal menu's layouts: ChangeShape gathers the ring into the wall grid, the random layout or the flower,
    // switches between them, brings the ring back, turns the wall, pages it by twelve and jumps its pages out.
    public class LayoutTests
    {
        // Button n of the crystal menu, then frames until ChangeShape's stages have run.
        internal static void Choose(int button)
        {
            CrystalMenuTests.Press(button);
            // The 600-frame cap bounds all of ChangeShape's stages, and the assertion fails if
            // they are still running after it.
            Assert.True(Host.RunUntil(() => !CommonVariables.isChangingShape, 600));
        }

        static GameObject Plane(string name)
        {
            // The texture and the renderer that is switched on and off sit on the child path
            // Plane_Group/plane, not on the named object.
            return GameObject.Find(name).transform.FindChild("Plane_Group").FindChild("plane").gameObject;
        }

        static int Page(string name)
        {
            // PageOf maps a plane's texture back to the page number it was loaded from.
            return ViewerFixture.PageOf(Plane(name).renderer.material.mainTexture);
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            // Positions match when the difference vector is shorter than 0.01, which absorbs float
            // drift from the animations.
            Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", was " + actual);
        }

        // Planes 1..shown on the wall with pages first.., the others (of planes in all) put aside unseen.
        static void AssertWall(int first, int shown, int planes)
        {
            Assert.Equal(first, CommonVariables.pictureNoOnFirstPlane);
            Assert.Equal(shown, CommonVariables.wallPlaneNumberNow);
            for (int i = 1; i <= planes; i++)
            {
                GameObject plane = GameObject.Find("Plane_Wall_" + i);
                // Planes beyond the shown count are moved under Plane_Wall_substitution. For
                // example, AssertWall(13, 7, 18) expects planes 1-7 on the wall with pages 13-19
                // and planes 8-18 aside.
                Assert.Equal(i <= shown ? "Plane_Set_Wall" : "Plane_Wall_substitution", plane.transform.parent.name);
                Assert.Equal(i <= shown, Plane("Plane_Wall_" + i).renderer.enabled);
                if (i <= shown)
                    Assert.Equal(first + i - 1, Page("Plane_Wall_" + i));
            }
        }

        // The twelve planes where the layout of button 2, 3 or 4 puts them (pages 4:3, so the grid's rows are
        // 0.64 * 16/9 * 3/4 apart).
        static void AssertLayout(int button)
        {
            Assert.Equal(showStatus.combineState, CommonVariables.PPTStatus);
            // The index button - 2 maps buttons 2, 3 and 4 to wallState, randomState and
            // flowerState.
            Assert.Equal(new[] { subShowStatus.wallState, subShowStatus.randomState, subShowStatus.flowerState }[button - 2], CommonVariables.SubPPTStatus);
            Assert.Equal(button, CommonVariables.pptPutNumber);
            // Only the flower enlarges the wall set, to 1.2.
            Assert.Equal(button == 4 ? 1.2f : 1f, GameObject.Find("Plane_Set_Wall").transform.localScale.x, 3);
            for (int i = 1; i <= 12; i++)
            {
                // Plane i sits at 30(i-1)+10 degrees, so twelve planes fill the circle; plane 4 is
                // at 100 degrees.
                float angle = (30 * (i - 1) + 10) * Mathf.PI / 180;
                // In the grid, column (i-1)%4 steps 1 left from x 1.549 and row (i-1)/4 steps
                // 0.8533 down from y 0.505. Plane 6 is column 1, row 1, at (0.549, -0.3483, 0).
                Vector3 place = button == 2 ? new Vector3(1.549f - (i - 1) % 4, 0.505f - 0.8533f * ((i - 1) / 4), 0)
                    : button == 3 ? CommonVariables.randomPlanePosition[i - 1]
                    : new Vector3(Mathf.Cos(angle), -0.5f, Mathf.Sin(angle));
                Near(place, GameObject.Find("Plane_Wall_" + i).transform.localPosition);
            }
            // With 14 pages, twelve fill the wall and planes 13 and 14 are put aside.
            AssertWall(1, 12, 14);
        }

        // From the ring each of buttons 3, 4, 2 and between layouts the others; button 1 brings the ring back.
        [Fact]
        public void CrystalButtonsLayThePagesOutAndBringTheRingBack()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("deck", 14).BId);
                // This order covers the ring to random, random to flower, flower to wall, and wall
                // to random.
                foreach (int button in new[] { 3, 4, 2, 3 })
                {
                    Choose(button);
                    AssertLayout(button);
                }

                Choose(1);
                Assert.Equal(showStatus.rotatingRibbon, CommonVariables.PPTStatus);
                Assert.Equal(1, CommonVariables.pptPutNumber);
                Assert.Null(GameObject.Find("Plane_Wall_1"));
                // Back in the ring the 14 pages split into five near planes and nine far planes,
                // holding pages 6-14.
                for (int n = 1; n <= 5; n++)
                {
                    Assert.Equal("Plane_Set_Near", GameObject.Find("Plane_Near_" + n).transform.parent.name);
                    Assert.Equal(n, Page("Plane_Near_" + n));
                }
                for (int n = 1; n <= 9; n++)
                {
                    Assert.Equal("Plane_Set_Far", GameObject.Find("Plane_Far_" + n).transform.parent.name);
                    Assert.Equal(5 + n, Page("Plane_Far_" + n));
                    Assert.True(Plane("Plane_Far_" + n).renderer.enabled);
                }
                // Near_1 must stand at this world position, the same front position a jumped-out
                // wall plane takes in a later test.
                Near(new Vector3(0, 0.35f, 5.05f), GameObject.Find("Plane_Near_1").transform.position);

                // A layout chosen after returning to the ring must come out the same as one chosen
                // from the start.
                Choose(4);
                AssertLayout(4);
                Assert.Empty(Host.Errors);
            }
        }

        // A tap on a button while a change runs, on the current layout's button, or on the ring's button in the
        // ring, starts nothing.
        [Fact]
        public void ButtonsWaitForTheRunningChangeAndSkipTheCurrentLayout()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("deck", 14).BId);
                CrystalMenuTests.Press(1);
                // Button 1 in the ring starts no change, so the flag is still false straight after
                // the tap.
                Assert.False(CommonVariables.isChangingShape);
                Assert.Equal(showStatus.rotatingRibbon, CommonVariables.PPTStatus);

                CrystalMenuTests.Press(3);
                Host.RunFrames(5);
                Assert.True(CommonVariables.isChangingShape);
                // This tap lands while the random layout is still being built, and the result
                // below shows it was ignored.
                CrystalMenuTests.Press(4);
                Assert.True(Host.RunUntil(() => !CommonVariables.isChangingShape, 600));
                AssertLayout(3);

                // A tap on the button of the current layout starts nothing, and the layout stays
                // as it was.
                CrystalMenuTests.Press(3);
                Assert.False(CommonVariables.isChangingShape);
                AssertLayout(3);
                Assert.Empty(Host.Errors);
            }
        }

        [Fact]
        public void ADragTurnsTheWallAndItCoasts()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("deck", 14).BId);
                Choose(2);
                Transform wall = GameObject.Find("Plane_Set_Wall").transform;
                Quaternion before = wall.rotation;
                // 10 px a frame to the left: 1.25 degrees a frame.
                ViewerFixture.Drag(new Vector2(1200, 500), new Vector2(900, 500), 30);
                Quaternion released = wall.rotation;
                // Thirty frames at 1.25 degrees give 37.5 degrees, inside the range.
                Assert.InRange(Angle(before, released), 30f, 40f);

                Host.Frame();
                float step = Angle(released, wall.rotation);
                // The first coasting step is just under the drag's rate, so the turn slows from
                // the speed it had when let go.
                Assert.InRange(step, 1.1f, 1.25f);
                Host.RunFrames(150);
                Quaternion later = wall.rotation;
                Assert.InRange(Angle(released, later), 20f, 25f);
                Host.Frame();
                // After 150 frames the coast has died away, and the wall no longer turns.
                Assert.True(Angle(later, wall.rotation) < 0.01f);
                Assert.Equal(showStatus.combineState, CommonVariables.PPTStatus);
            }
        }

        static float Angle(Quaternion a, Quaternion b)
        {
            // This gives the angle between two rotations as 2·acos(|dot|) in degrees. The Abs
            // treats q and -q as the same rotation, and the Min keeps rounding above 1 out of
            // acos.
            return (float)(2 * Math.Acos(Math.Min(1, Math.Abs(Quaternion.Dot(a, b)))) * 180 / Math.PI);
        }

        // 26 pages on 21 planes: up to 13-24, up to 25-26, no further; down to 13-24 (not at 400 px/s or less),
        // down to 1-12, no further.
        [Fact]
        public void SwipesPageTheWallByTwelve()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("deck", 26).BId);
                Choose(2);
                Vector2 low = new Vector2(960, 300), high = new Vector2(960, 700);
                // An upward stroke pages forward. From pages 25-26 the third stroke finds no
                // further page and leaves the wall at 25 with two shown.
                Swipe(low, high, 13, 12);
                Swipe(low, high, 25, 2);
                Swipe(low, high, 25, 2);
                Swipe(high, low, 13, 12);
                // 150 px in 26 frames: a swipe, but at 346 px/s.
                ViewerFixture.Drag(high, high - new Vector2(0, 150), 25);
                // A stroke too slow to page leaves touch enabled at once and the wall as it was.
                Assert.True(CommonVariables.canTransmitTouch);
                AssertWall(13, 12, 21);
                Swipe(high, low, 1, 12);
                // A second downward stroke from pages 1-12 leaves the wall unchanged.
                Swipe(high, low, 1, 12);
                Assert.Empty(Host.Errors);
            }
        }

        // A fast stroke (400 px in 11 frames), frames until the wall stands again, and the pages it shows.
        internal static void Swipe(Vector2 from, Vector2 to, int first, int shown, int planes = 21)
        {
            ViewerFixture.Drag(from, to, 10);
            ChangeShape shape = GameObject.Find("Plane_Assy").GetComponent<ChangeShape>();
            // Swipe waits for touch to be passed on again and for the wall to stop turning, so the
            // pages have been swapped before they are checked.
            Assert.True(Host.RunUntil(() => CommonVariables.canTransmitTouch && !shape.RotateFlag, 600));
            Assert.Equal(showStatus.combineState, CommonVariables.PPTStatus);
            AssertWall(first, shown, planes);
        }

        // 19 pages on 18 planes: the second wall page holds 7, which the flower spreads evenly round its circle.
        [Fact]
        public void TheFlowerSpreadsAShortWallPageEvenly()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("deck", 19).BId);
                Choose(2);
                // With 19 pages the second wall page shows pages 13-19, seven planes in all, on 18
                // wall planes.
                Swipe(new Vector2(960, 300), new Vector2(960, 700), 13, 7, 18);
                Choose(4);
                for (int i = 1; i <= 7; i++)
                {
                    // Seven planes are spaced 360/7 degrees apart instead of 30, so plane 2 stands
                    // at about 61.4 degrees.
                    float angle = (360f / 7 * (i - 1) + 10) * Mathf.PI / 180;
                    Near(new Vector3(Mathf.Cos(angle), -0.5f, Mathf.Sin(angle)), GameObject.Find("Plane_Wall_" + i).transform.localPosition);
                }
                Assert.Empty(Host.Errors);
            }
        }

        [Fact]
        public void ATapOnAWallPlaneJumpsItOutAndATapBesideSendsItBack()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("deck", 14).BId);
                Choose(2);
                ViewerFixture.Tap(ViewerFixture.On("Plane_Wall_6", "Main Camera"));
                // The tap starts the jump at once, and showingPlane follows when the animation
                // ends.
                Assert.Equal(showStatus.playingAnim, CommonVariables.PPTStatus);
                Assert.True(Host.RunUntil(() => CommonVariables.PPTStatus == showStatus.showingPlane, 200));
                Assert.Equal(6, CommonVariables.showingPlaneNum);
                // A separate Plane_Near_Anim object carries the tapped page to the front, and the
                // other wall planes are hidden meanwhile.
                Assert.Equal(6, Page("Plane_Near_Anim"));
                Near(new Vector3(0, 0.35f, 5.05f), GameObject.Find("Plane_Near_Anim").transform.position);
                Assert.False(Plane("Plane_Wall_1").renderer.enabled);

                ViewerFixture.Tap(new Vector2(200, 540));
                Assert.True(Host.RunUntil(() => CommonVariables.PPTStatus == showStatus.combineState, 200));
                // Plane_Near_Anim is removed one frame after combineState returns, so one more
                // frame runs before the checks.
                Host.Frame();
                Assert.Null(GameObject.Find("Plane_Near_Anim"));
                Assert.True(Plane("Plane_Wall_6").renderer.enabled);
                Assert.True(Plane("Plane_Wall_1").renderer.enabled);
                Assert.Empty(Host.Errors);
            }
        }
    }
}
