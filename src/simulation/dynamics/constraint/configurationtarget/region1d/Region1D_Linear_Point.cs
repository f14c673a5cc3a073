/*
 * Target region that is a single value. The signed delta is the current value minus the target,
 * and drawing marks the target from both directions.
 */
using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.constraint.configurationofdof;

namespace TestApp.simulation.dynamics.constraint.configurationtarget.region1d
{
    public class Region1D_Linear_Point : Region1D
    {
        private double targ;

        public Region1D_Linear_Point(double val)
        {
            targ = val;
        }

        public double GetDeltaTo(double cur) { return cur - targ; }

        public void Draw(SimpleRenderer rend, ConfigurationOfDOF bodies)
        {
            // A zero target draws nothing.
            if (targ != 0)
            {
                bodies.DrawLimit(rend, targ, -1);
                bodies.DrawLimit(rend, targ, +1);
            }
        }
    }
}
