/*
 * A target region made of one angle. The angle is kept wrapped to [0,TAU), the wrapped shortest
 * offset is measured from a current angle, and the angle is drawn as two limits.
 */
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simpleFramework;
using TestApp.math;

namespace TestApp.simulation.dynamics.constraint.configurationtarget.region1d
{
    public class Region1D_Angular_Point : Region1D
    {
        private double targ; // in [0,TAU)

        public Region1D_Angular_Point(double val)
        {
            // Wrapping once here keeps targ in its stated range whatever angle is passed in.
            this.targ = mathutils.WrapAngle_Pos(val);
        }

        public double GetDeltaTo(double cur)
        {
            return mathutils.WrapAngle_Shortest(cur - this.targ);
        }

        public void Draw(SimpleRenderer rend, ConfigurationOfDOF bodies)
        {
            bodies.DrawLimit(rend, this.targ, -1.0);
            bodies.DrawLimit(rend, this.targ, 1.0);
        }
    }
}
