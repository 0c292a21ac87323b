/*
 * Holds a width and height as doubles, built either from a Point's X and Y or from two integers.
 */
using System;

namespace RALNOLIO.Multitouch
{
    public class Size
    {
        public Double Width { get; set; }

        public Double Height { get; set; }

        public Size(Point pt)
        {
            Width = pt.X;
            Height = pt.Y;
        }

        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
