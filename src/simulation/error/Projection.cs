using TestApp.math;

namespace TestApp.simulation.error
{
    /// <summary>
    /// The extent of a shape along an axis: min and max are the smallest and largest dot products
    /// with the axis, and minPoint and maxPoint are the points where they are reached.
    /// </summary>
    public class Projection
    {
        public vec2 minPoint;
        public vec2 maxPoint;
        public double min;
        public double max;

        public Projection(double minX, double minY, double maxX, double maxY, double _min, double _max)
        {
            minPoint = new vec2(minX, minY);
            maxPoint = new vec2(maxX, maxY);
            min = _min;
            max = _max;
        }
    }
}
