using TestApp.math;

namespace TestApp.simulation.error
{
    /// <summary>
    /// A point where a shape reaches into a region, such as the extreme point found by a
    /// support query.
    /// </summary>
    public class Overlap
    {
        public vec2 point;

        public Overlap(vec2 p)
        {
            point = p;
        }
    }
}
