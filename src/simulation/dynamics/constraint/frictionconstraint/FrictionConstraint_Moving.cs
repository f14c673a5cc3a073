using System;

using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.constraintgeometry.pathdof;

namespace TestApp.simulation.dynamics.constraint.frictionconstraint {

    //a constraint on a pair of bodies, that applies the configuration of their DOFs
    //  to a Configuration Target, like a motor or limit
    public class FrictionConstraint_Moving : FrictionConstraint { //(for a motor or a friction limit, or whatever)

        //--private members--
        //belt stuff
        private ConfigurationOfDOF_Distance_Directed tangent_dofs; //generates DOF constraint from body to belt
        private PathDOF beltA;
        private PathDOF beltB;
        private double motor_state;

        //velocity stuff
        private double d_total; //total impuluses added so far to the target

        private double frictionlimit; //the maximum applied impulse
        
        //--public methods--
        //constructor
        public FrictionConstraint_Moving( ConfigurationOfDOF_Distance_Directed tdofs, PathDOF pathA, PathDOF pathB ) {
            //belt stuff
            tangent_dofs = tdofs;
            beltA = pathA;
            beltB = pathB;
            frictionlimit = 1.0;

            //init state to 0
            motor_state = 0.0;

            //accum
            d_total = 0.0;
        }

        public void CalculateTargetState() {
            motor_state = tangent_dofs.CalcCurrentState_Solver();
        }

        public void UpdateController() {
            motor_state = tangent_dofs.CalcCurrentState();
        }

        //--solver stuff--
        //solver functions
        public void PreSolve() {
            //reset the accumulator
            d_total = 0.0;
        }

        public void Solve() {
            //cur is built in terms of Deltas, belt moving is a Delta, so no need for curState_delta
            double cur = tangent_dofs.CalcCurrentStateAndBuildGradients() + beltA.GetMovement() + beltB.GetMovement();

            // C is the slip since CalculateTargetState or UpdateController stored motor_state.
            // Zero slip returns early and leaves the accumulator untouched.
            double C = cur - motor_state; //if dC is zero...
            if ( C == 0.0 ) {
                return; //do nothing
            }

            //solve it
            double minlen = 0.0000001;
            double mass = 1.0;
            // minlen keeps the denominator above zero when every gradient is empty. For example, a
            // sum of 4 gives lambda of about 0.25, and C = 2 then gives d = -0.5.
            double sumWeightedGradLens = tangent_dofs.CalcSumOfScaledSquaredGradientLengths() + 
                beltA.CalcSumOfScaledSquaredGradientLengths() + 
                beltB.CalcSumOfScaledSquaredGradientLengths() + minlen;
            double lambda = 1.0 / sumWeightedGradLens;

            double d = -C * mass * lambda;

            double dlast = d_total;
            // The accumulated total, not each step, is clamped to [-frictionlimit, frictionlimit].
            // For example, with d_total 0.8 and d 0.5, d_total becomes 1.0 and only 0.2 is
            // applied.
            d_total = Math.Min(frictionlimit, Math.Max(-frictionlimit, d_total + d));
            double ddelta = d_total - dlast;

            //project
            tangent_dofs.Project(ddelta);
            // The belts receive the opposite of what the tangent DOFs get, so the correction is
            // shared between body and belt.
            beltA.Project(-ddelta);
            beltB.Project(-ddelta);
        }

        //--debug draw--
        public void Draw(SimpleRenderer rend) {

        }
    }
}
