/*
 * Base for scalar configurations over two DOFs, each with an attachment point in its own local
 * frame. The constructor creates one solver proxy per DOF. Subclasses compute the state and build
 * gradients, while Project and the gradient-length sum forward to both proxies. Constraints in
 * this program call CalcCurrentStateAndBuildGradients before using either.
 */
using TestApp.math;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.dof.dofsolverproxy;
using TestApp.simpleFramework;


namespace TestApp.simulation.dynamics.constraint.configurationofdof {
    /// <summary>
    /// Fully encapsulates a scalar function mapping1-or-2 DOFs to a scalar state, tests against a configuration target,
    /// and projects the state of the DOFs towards the configuration target.
    /// </summary>
    public abstract class ConfigurationOfDOF_Pair_Base : ConfigurationOfDOF {

        /// <summary>
        /// Stays -1 until SetUID is called.
        /// </summary>
        public int UID;

        protected DOF dof1;
        protected DOF dof2;

        protected vec2 r1;
        protected vec2 r2;

        protected DOFSolverProxy proxy1;
        protected DOFSolverProxy proxy2;

        public ConfigurationOfDOF_Pair_Base(
            DOF d1, DOF d2,
            double r1x, double r1y, double r2x, double r2y
           ) {

            this.UID = -1;

            this.r1 = new vec2(r1x, r1y);
            this.r2 = new vec2(r2x, r2y);

            this.dof1 = d1;
            this.dof2 = d2;

            proxy1 = dof1.GenerateSolverProxy();
            proxy2 = dof2.GenerateSolverProxy();
        }

        public void SetUID(int n) {
            this.UID = n;
        }

        public abstract double CalcCurrentState();
        public abstract double CalcCurrentStateAndBuildGradients();

        /// <summary>
        /// The same q goes to both proxies, so a caller computes a single lambda for the pair.
        /// </summary>
        public void Project(double q) {
            proxy1.Project(q);
            proxy2.Project(q);
        }

        /// <summary>
        /// Used as the denominator when constraints turn an error into lambda = -delta / sum. For
        /// example, a delta of 2 over a sum of 4 gives -0.5.
        /// </summary>
        public double CalcSumOfScaledSquaredGradientLengths() {
            double a = proxy1.GetScaledSquaredGradientLength();
            double b = proxy2.GetScaledSquaredGradientLength();
            return a + b;
        }

        /// <summary>
        /// Draws each attachment point as a cross, joined by a line to its DOF's position.
        /// </summary>
        public virtual void Draw(SimpleRenderer rend) {
            vec2 p1loc = dof1.GetPos();
            vec2 p2loc = dof2.GetPos();

            vec2 p1 = dof1.LocalToGlobal(r1.x, r1.y);
            vec2 p2 = dof2.LocalToGlobal(r2.x, r2.y);

            rend.SetStyle(0.0, 0x99, 0x99, 0x99, 1.0);
            rend.DrawLine(p1.x, p1.y, p1loc.x, p1loc.y);
            rend.DrawLine(p2.x, p2.y, p2loc.x, p2loc.y);

            rend.SetStyle(0.0, 0x88, 0x22, 0x22, 1.0);
            rend.DrawCross(p1.x, p1.y, 2.0);
            rend.DrawCross(p2.x, p2.y, 2.0);
        }

        public abstract void DrawLimit(SimpleRenderer rend, double limit, double dir);
    }
}
