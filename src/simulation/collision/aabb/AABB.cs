/*
 * Axis-aligned rectangle stored as four public bounds that callers can read and change directly.
 * It is resized in place and tested against points, other boxes and segments. It is drawn through
 * the renderer, which takes the bounds in x-min, x-max, y-min, y-max order rather than the
 * constructor's order.
 */
using TestApp.simpleFramework;
using TestApp.math;

//axis aligned bounding box, an (xmin,ymin), (xmax,ymax) rectangle aligned with the x and y axis. Standard broad phase shortcut
namespace TestApp.simulation.collision.aabb
{
    public class AABB
    {
        public double xmin;
        public double ymin;
        public double xmax;
        public double ymax;

        public AABB(double in_xmin, double in_ymin, double in_xmax, double in_ymax)
        {
            xmin = in_xmin;
            ymin = in_ymin;
            xmax = in_xmax;
            ymax = in_ymax;
        }

        public void Set_MinMax(double in_xmin, double in_ymin, double in_xmax, double in_ymax)
        {
            xmin = in_xmin;
            ymin = in_ymin;
            xmax = in_xmax;
            ymax = in_ymax;
        }

        /// <summary>
        /// Grows every side outward by r, so a box spanning 0..10 on both axes becomes -2..12 with
        /// r = 2. A negative r shrinks it, and once the shrink passes half the width the min ends
        /// up above the max.
        /// </summary>
        public void Inflate(double r)
        {
            xmin -= r;
            ymin -= r;
            xmax += r;
            ymax += r;
        }

        /// <summary>
        /// Comparisons are strict, so a point lying exactly on an edge counts as outside.
        /// </summary>
        public bool TestPoint(vec2 p)
        {
            return p.x < xmax && p.x > xmin && p.y < ymax && p.y > ymin;
        }

        //true if self overlaps box
        public bool TestAABB(AABB box)
        {
            // Separating-axis test done one axis at a time. The comparisons are strict, so boxes
            // that only share an edge still count as overlapping. The y axis is looked at only
            // after x overlaps.
            bool ret = true;
            ret = ret && !(xmax < box.xmin || xmin > box.xmax);
            if (!ret) { return false; }
            ret = ret && !(ymax < box.ymin || ymin > box.ymax);
            if (!ret) { return false; }
            return true;
        }

        /// <summary>
        /// Same test as TestAABB, but against bounds passed as four numbers instead of a box.
        /// </summary>
        public bool TestAABB_S(double in_xmin, double in_ymin, double in_xmax, double in_ymax)
        {
            bool ret = true;
            ret = ret && !(xmax < in_xmin || xmin > in_xmax);
            if (!ret) { return false; }
            ret = ret && !(ymax < in_ymin || ymin > in_ymax);
            if (!ret) { return false; }
            return true;
        }

        /// <summary>
        /// True if the segment p0-p1 touches the box. The segment is clipped against the x and y
        /// slabs in turn; it misses when nothing of it is left.
        /// </summary>
        public bool IntersectSegment(double p0x, double p0y, double p1x, double p1y)
        {
            // t is the position along the segment, 0 at p0 and 1 at p1. [tmin, tmax] is the part
            // of the segment still inside every slab clipped so far.
            double tmin = 0;
            double tmax = 1;
            double dx = p1x - p0x;
            double dy = p1y - p0y;

            // A segment parallel to the x slab has no crossing parameter, so it lies inside the
            // slab for every t or for none. Checking this first also avoids dividing by zero.
            if (dx == 0)
            {
                if (p0x < xmin || p0x > xmax) { return false; }
            }
            else
            {
                double ta = (xmin - p0x) / dx;
                double tb = (xmax - p0x) / dx;
                // Orders the pair so ta is the entry and tb the exit; the order flips when dx is
                // negative.
                if (ta > tb) { double tt = ta; ta = tb; tb = tt; }
                if (ta > tmin) { tmin = ta; }
                if (tb < tmax) { tmax = tb; }
                if (tmin > tmax) { return false; }
            }

            // Example with the box 0..10 on both axes and a segment from (-5,5) to (5,5): the x
            // slab gives ta 0.5 and tb 1.5, leaving [0.5, 1]. Here dy is 0 and y = 5 lies inside,
            // so the result is true.
            if (dy == 0)
            {
                if (p0y < ymin || p0y > ymax) { return false; }
            }
            else
            {
                double ta = (ymin - p0y) / dy;
                double tb = (ymax - p0y) / dy;
                if (ta > tb) { double tt = ta; ta = tb; tb = tt; }
                if (ta > tmin) { tmin = ta; }
                if (tb < tmax) { tmax = tb; }
                if (tmin > tmax) { return false; }
            }
            return true;
        }

        public void Draw(SimpleRenderer rend)
        {
            rend.DrawAABB(xmin, xmax, ymin, ymax);
        }

        public void Draw_Inflated(SimpleRenderer rend, double r)
        {
            // Draws the box grown by r on every side without changing the stored bounds.
            rend.DrawAABB(xmin - r, xmax + r, ymin - r, ymax + r);
        }
    }
}
