/*
 * Defines a mutable 2D point with double coordinates, its Euclidean length and subtraction of a
 * Point or a Size. The same file also declares FlickEventArgs, which fixes its Direction from the
 * total vector when it is built.
 */
using System;

namespace RALNOLIO.Multitouch
{
    public class Point
    {
        public Double X { get; set; }

        public Double Y { get; set; }

        public Point()
        {
        }

        public Point(Double x, Double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// A Size's Width and Height act as an x and y offset here, e.g. (10, 5) minus Size(3, 2)
        /// gives (7, 3).
        /// </summary>
        public static Point Subtract(Point p1, Size s)
        {
            return new Point(
                p1.X - s.Width,
                p1.Y - s.Height);
        }

        public static Point Subtract(Point p1, Point p2)
        {
            return new Point(
                p1.X - p2.X,
                p1.Y - p2.Y);
        }

        public double Length
        {
            get
            {
                // Distance from the origin, e.g. (3, 4) gives 5.
                return Math.Sqrt(X * X + Y * Y);
            }
        }
    }

    public sealed partial class FlickEventArgs : BaseGestureEventArgs
    {

        public Vector TotalVector { get; private set; }

        public Direction Direction { get; private set; }

        public FlickEventArgs(String gn, double centerx, double centery, Vector totalVector)
            : base(gn, centerx, centery)
        {
            TotalVector = totalVector;

            // Direction is computed once here from TotalVector and has a private setter, so it
            // does not change after construction.
            Direction = TouchUtil.Cal8Direction(TotalVector);
        }

        public override string ToString()
        {
            return string.Format("FlickEventArgs: FrameID:{0}  Event:{1}  X:{2}  Y:{3}  TotalVector:{4}   Direction:{5}   GestureState:{6}",
                FrameID, GestureName, X, Y, TotalVector, Direction, GestureState);
        }
    }
}
