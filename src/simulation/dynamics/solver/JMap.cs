using TestApp.math;

namespace TestApp.simulation.dynamics.solver
{
    /// <summary>
    /// How a DOF answers the solver: linearMap scales a push along x and y into its motion, so
    /// it is zero for a DOF that cannot translate.
    /// </summary>
    public class JMap
    {
        public vec2 linearMap;

        public JMap(double linX, double linY)
        {
            linearMap = new vec2(linX, linY);
        }
    }
}
