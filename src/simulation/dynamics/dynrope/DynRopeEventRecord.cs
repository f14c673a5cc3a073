/*
 * Holds one rope event: two times, a sign, a DOF and a swept point. The constructor starts both
 * times at 2.0, the sign at 0.0 and both references at null.
 */
using TestApp.math;
using TestApp.simulation.collision.sweptpolygon;
using TestApp.simulation.dynamics.dof;
using TestApp.simpleFramework;

namespace TestApp.simulation.dynamics.dynrope
{
    public class DynRopeEventRecord
    {
        public double time_N;
        public double time_S;
        public double sign_S;
        public DOF dof;
        public SweptPoint vert;
        public DynRopeEventRecord()
        {
            this.time_N = 2.0;
            this.time_S = 2.0;
            this.sign_S = 0.0;
            this.dof = null;
            this.vert = null;
        }
    }
}
