using TestApp.simpleFramework;
using TestApp.math;

//D. axis aligned bounding box, an (xmin,ymin), (xmax,ymax) rectangle aligned with the x and y axis. Standard broad phase shortcut
namespace TestApp.simulation.collision.aabb
{
    /// <summary>
    /// Boxes are assumed to satisfy min &lt;= max. Nothing here checks or swaps the values.
    /// </summary>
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

        public void Inflate(double r)
        {
            xmin -= r;
            ymin -= r;
            xmax += r;
            ymax += r;
        }

        /// <summary>
        /// The bounds are strict, so a point lying exactly on an edge counts as outside.
        /// </summary>
        public bool TestPoint(vec2 p)
        {
            return p.x < xmax && p.x > xmin && p.y < ymax && p.y > ymin;
        }

        //true if self overlaps box
        public bool TestAABB(AABB box)
        {
            // The comparisons are non-strict, so boxes that only touch along an edge count as
            // overlapping. This differs from TestPoint.
            bool ret = true;
            ret = ret && !(xmax < box.xmin || xmin > box.xmax);
            if (!ret) { return false; }
            ret = ret && !(ymax < box.ymin || ymin > box.ymax);
            if (!ret) { return false; }
            return true;
        }

        /// <summary>
        /// Same test as TestAABB, but the other box is given as raw bounds, so no AABB object is
        /// needed.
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

        public void Draw(SimpleRenderer rend)
        {
            rend.DrawAABB(xmin, xmax, ymin, ymax);
        }

        /// <summary>
        /// Draws the box grown by r without changing it.
        /// </summary>
        public void Draw_Inflated(SimpleRenderer rend, double r)
        {
            rend.DrawAABB(xmin - r, xmax + r, ymin - r, ymax + r);
        }
    }
}
