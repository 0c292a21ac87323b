/*
 * Tests the gesture side of the multitouch library: TouchManager's pan, zoom and turn velocities,
 * TouchUtil's direction and segment-crossing helpers, BlobInfo.Clone and the range of
 * TouchOptions.SetMaxTouchCount. Touches are fed through Blob's static table by id, and velocities
 * are read from TouchManager's private fields by reflection.
 */
using System;
using System.Reflection;
using RALNOLIO.Multitouch;
using UnityEngine;
using Xunit;
using Vector = RALNOLIO.Multitouch.Vector;

namespace Tests.Multitouch
{
    public class GestureTests : IDisposable
    {
        readonly GameObject cam = new GameObject("Main Camera");

        /// <summary>
        /// Each test gets a camera tagged MainCamera, and blob ids 0 to 2 are removed first because
        /// Blob's table is static and outlives a test.
        /// </summary>
        public GestureTests()
        {
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            foreach (int id in new[] { 0, 1, 2 }) Blob.RemoveTouchBlob(id);
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(cam);
        }

        /// <summary>
        /// GetField returns null for a name that does not exist, so a renamed field shows up here
        /// as a NullReferenceException.
        /// </summary>
        static T Field<T>(TouchManager m, string name)
        {
            return (T)typeof(TouchManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m);
        }

        [Fact]
        public void OneTouchPans()
        {
            var m = new TouchManager();
            // One step from (100, 50) to (110, 45) gives a translate velocity of (10, -5).
            Blob.UpdateTouchBlob(2, 100, 50, 10, 10, 0);
            m.AddTouchPoint(2);
            m.Calculate();
            Blob.UpdateTouchBlob(2, 110, 45, 10, 10, 1);
            m.Calculate();

            Vector v = Field<Vector>(m, "_translateVelocity");
            Assert.Equal(10, v.X, 6);
            Assert.Equal(-5, v.Y, 6);
        }

        [Fact]
        public void TwoTouchesZoomAndTurn()
        {
            var m = new TouchManager();
            Blob.UpdateTouchBlob(0, 90, 50, 10, 10, 0);
            Blob.UpdateTouchBlob(1, 110, 50, 10, 10, 0);
            m.AddTouchPoint(0);
            m.AddTouchPoint(1);
            m.Calculate();
            // Both fingers spread from 10 to about 12 from the centre and turn by about 9.5 degrees.
            Blob.UpdateTouchBlob(0, 88, 48, 10, 10, 1);
            Blob.UpdateTouchBlob(1, 112, 52, 10, 10, 1);
            m.Calculate();

            // The centre stays at (100, 50), so translation is zero; each finger's offset grows
            // from (10, 0) to (12, 2), length √148 ≈ 12.17, giving a scale velocity of 12.17 / 10
            // − 1 ≈ 0.217 and an angle velocity of atan2(2, 12) ≈ 0.165 radians.
            Assert.Equal(Math.Sqrt(148) / 10 - 1, Field<double>(m, "_scaleVelocity"), 6);
            Assert.Equal(Math.Atan2(2, 12), Field<double>(m, "_angleVelocity"), 6);
            Vector v = Field<Vector>(m, "_translateVelocity");
            Assert.Equal(0, v.X, 6);
            Assert.Equal(0, v.Y, 6);
        }

        [Fact]
        public void DirectionsFollowScreenAxes()
        {
            // Screen y grows downward, so (0, -1) is UP and (1, 1) DOWNRIGHT; the four-way version
            // takes the larger axis, so (1, 3) is DOWN and (-3, 1) LEFT.
            Assert.Equal(Direction.DOWNRIGHT, TouchUtil.Cal8Direction(new Vector(1, 1)));
            Assert.Equal(Direction.UP, TouchUtil.Cal8Direction(new Vector(0, -1)));
            Assert.Equal(Direction.LEFT, TouchUtil.Cal8Direction(new Vector(-5, 1)));
            Assert.Equal(Direction.DOWN, TouchUtil.Cal4Direction(new Vector(1, 3)));
            Assert.Equal(Direction.LEFT, TouchUtil.Cal4Direction(new Vector(-3, 1)));
        }

        [Fact]
        public void VectorCrossing()
        {
            // Segments from (0, 0) along (2, 2) and from (0, 2) along (2, -2) meet halfway, at (1,
            // 1); parallel segments give null.
            Point p = TouchUtil.vectorCrossing(new Point(0, 0), new Vector(2, 2), new Point(0, 2), new Vector(2, -2));
            Assert.Equal(1, p.X, 6);
            Assert.Equal(1, p.Y, 6);

            Assert.Null(TouchUtil.vectorCrossing(new Point(0, 0), new Vector(1, 1), new Point(0, 1), new Vector(2, 2)));

            // The first segment is vertical: x = 1 from y = -1 to y = 1.
            p = TouchUtil.vectorCrossing(new Point(1, -1), new Vector(0, 2), new Point(0, 0), new Vector(2, 2));
            // The crossing is the vertical segment's end point, so an end counts as on the
            // segment.
            Assert.Equal(1, p.X, 6);
            Assert.Equal(1, p.Y, 6);

            // The second segment is vertical, x = 1 from y = -1 to y = 1; y = 2x meets its line at y = 2.
            Assert.Null(TouchUtil.vectorCrossing(new Point(0, 0), new Vector(2, 4), new Point(1, -1), new Vector(0, 2)));
        }

        [Fact]
        public void CloneKeepsDownAndLastWorldPoints()
        {
            cam.GetComponent<Camera>().orthographic = true;
            Blob.UpdateTouchBlob(2, 100, 50, 10, 10, 0);
            Blob.UpdateTouchBlob(2, 110, 45, 10, 10, 1);
            Blob.UpdateTouchBlob(2, 130, 40, 10, 10, 2);
            BlobInfo b = Blob.blobs[2], c = b.Clone();
            Assert.Equal(b.DownUP, c.DownUP);
            Assert.Equal(b.LastUP, c.LastUP);
        }

        [Fact]
        public void MaxTouchCountRange()
        {
            // Only 1 through 33 are taken and 0 and 34 throw a plain Exception; the static count
            // stays at 33 after this test.
            Assert.Throws<Exception>(() => TouchOptions.SetMaxTouchCount(0));
            Assert.Throws<Exception>(() => TouchOptions.SetMaxTouchCount(34));
            TouchOptions.SetMaxTouchCount(1);
            Assert.Equal(1u, TouchOptions.MaxTouchCount);
            TouchOptions.SetMaxTouchCount(33);
            Assert.Equal(33u, TouchOptions.MaxTouchCount);
        }
    }
}
