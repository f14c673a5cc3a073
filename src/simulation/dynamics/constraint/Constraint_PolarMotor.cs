using TestApp.simpleFramework;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.constraint.configurationtarget;
using TestApp.simulation.dynamics.constraint.configurationofdof;

//a constraint of 2 degrees of freedom, treating their total state as a polar equilibrium as opposed to a cartesian one
namespace TestApp.simulation.dynamics.constraint
{
    public class Constraint_PolarMotor : Constraint
    {
        public int UID;

        private Constraint_PairDOF linear;
        private Constraint_PairDOF angular;
        private ConfigurationOfDOF_Distance_Undirected dist;
        private ConfigurationTarget_Motor motor;

        /// <summary>
        /// Both sub-constraints share the same anchors. The linear part keeps the distance, and the
        /// angular motor holds the angle about the second anchor.
        /// </summary>
        public Constraint_PolarMotor(DOF dof1, DOF dof2, double r1x, double r1y, double r2x, double r2y, ConfigurationTarget linTarget, ConfigurationTarget_Motor angTarget)
        {
            ConfigurationOfDOF_Angle a = new ConfigurationOfDOF_Angle(dof1, dof2, r1x, r1y, r2x, r2y);
            dist = new ConfigurationOfDOF_Distance_Undirected(dof1, dof2, r1x, r1y, r2x, r2y);

            motor = angTarget;

            linear = new Constraint_PairDOF(dist, linTarget);
            angular = new Constraint_PairDOF(a, motor);
        }

        public void SetUID(int n) { UID = n; }

        public void Solve()
        {
            //linear motor first so that we can easily acquire its current state
            linear.Solve();

            ///use linear state to update angular invmass
            double l = dist.CalcCurrentState_Solver();
            // The angular motor's inverse mass depends on the current arm length, so the linear
            // solve must run first.
            motor.BuildInvmass(l);

            //angular motor second since its solver step is dependent on the linear state
            angular.Solve();
        }

        public void Draw(SimpleRenderer rend)
        {
            linear.Draw(rend);
            angular.Draw(rend);
        }
        
    }
}
