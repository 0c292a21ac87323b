using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Viewer
{
    // Turning the ring of a 14-page presentation, shown as uid= shows it, by drags through MouseGestures.
    public class RingTests
    {
        [Fact]
        public void DragTurnsItCoastingSlowsItPlanesAreRecycledAndItSpringsBackAtBothEnds()
        {
            using (ViewerFixture viewer = new ViewerFixture())
            {
                viewer.Start("uid=" + viewer.AddEntry("ring", 14).BId);
                Vector2 left = new Vector2(360, 432), right = new Vector2(1560, 432);

                // At the first page a drag to the right turns it back only until page 1 is 0.55 left of centre (-6.3
                // degrees); let go, it springs back.
                ViewerFixture.Drag(left, right, 8);
                Assert.InRange(Turn(), -7f, -5.5f);
                Host.RunFrames(120);
                Assert.InRange(Turn(), -0.05f, 0.05f);

                // A drag to the left turns it on; let go, it coasts, slower each frame, past the last page (133.7
                // degrees brings page 14 to the front) and springs back to it. The near planes were recycled with the
                // next pages as they left; the far ones that came round are gone.
                ViewerFixture.Drag(right, left, 6);
                float released = Turn();
                List<float> turns = Frames(250);
                Assert.InRange(released, 10f, 30f);
                Assert.True(turns[0] - released > turns[1] - turns[0] && turns[1] - turns[0] > 0);
                Assert.True(turns.Max() > CommonVariables.upperAngleLimit + 2);
                Assert.Equal(CommonVariables.upperAngleLimit, turns.Last(), 1);
                Assert.Equal(new[] { 10, 11, 12, 13, 14 }, LoadingTests.Pages("Plane_Near_", 5));
                Assert.Equal(new[] { 13, 14 }, LoadingTests.Pages("Plane_Far_", CommonVariables.farPlaneNumber));

                // Dragged back to the right it coasts round to the first page, the planes recycled with the pages before,
                // the far ones made again, and springs back there.
                ViewerFixture.Drag(left, right, 6);
                released = Turn();
                List<float> back = Frames(250);
                Assert.True(back[0] - released < back[1] - back[0] && back[1] - back[0] < 0);
                Assert.True(back.Min() < -2);
                Assert.InRange(back.Last(), -0.05f, 0.05f);
                Assert.Equal(new[] { 1, 2, 3, 4, 5 }, LoadingTests.Pages("Plane_Near_", 5));
                Assert.Equal(Enumerable.Range(6, 9), LoadingTests.Pages("Plane_Far_", CommonVariables.farPlaneNumber));
                Assert.Empty(Host.Errors);
            }
        }

        // Plane_Assy's turn about y, in degrees from -180 to 180.
        static float Turn()
        {
            float y = GameObject.Find("Plane_Assy").transform.rotation.eulerAngles.y;
            return y > 180 ? y - 360 : y;
        }

        static List<float> Frames(int count)
        {
            List<float> turns = new List<float>();
            for (int i = 0; i < count; i++)
            {
                Host.Frame();
                turns.Add(Turn());
            }
            return turns;
        }
    }
}
