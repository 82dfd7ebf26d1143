namespace XSpliteS.Model
{
    public class Vec2
    {
        public double x;
        public double y;
    }

    /// <summary>
    /// An axis-aligned area from min to max.
    /// </summary>
    public class Rectangle
    {
        public Vec2 min;
        public Vec2 max;

        public Rectangle(double x1, double y1, double x2, double y2)
        {
            min = new Vec2();
            min.x = x1;
            min.y = y1;
            max = new Vec2();
            max.x = x2;
            max.y = y2;
        }

        /// <summary>
        /// True when the two areas overlap; areas that only touch at an edge do not.
        /// </summary>
        public bool overlaps(Rectangle other)
        {
            return min.x < other.max.x && other.min.x < max.x
                && min.y < other.max.y && other.min.y < max.y;
        }
    }
}
