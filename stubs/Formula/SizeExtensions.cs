// Stand-in for the platform client library: a window size as a rectangle at the origin.
using System.Drawing;

namespace Formula
{
    public static class SizeExtensions
    {
        public static Rectangle ToRectangle(this Size size)
        {
            return new Rectangle(Point.Empty, size);
        }
    }
}
