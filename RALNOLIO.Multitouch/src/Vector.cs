/*
 * A mutable 2D vector of doubles; Normalize scales it to unit length in place and throws on a zero
 * vector.
 */
using System;

namespace RALNOLIO.Multitouch
{
    public class Vector
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Vector()
        {
            this.X = this.Y = 0;
        }

        public Vector(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        public void Normalize()
        {
            double mag = Math.Sqrt(this.X * this.X + this.Y * this.Y);
            if (mag == 0)
            {
                throw new Exception("Vector Normalize divide 0");
            }
            // For example, (3, 4) has magnitude 5 and becomes (0.6, 0.8).
            this.X = this.X / mag;
            this.Y = this.Y / mag;

            return;
        }
    }
}
