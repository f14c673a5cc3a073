/*
 * Static friction along one tangent configuration. The target value is captured first, and Solve
 * pushes the state back toward it, with the total correction per step clamped to ±motorlimit.
 * Reaching 90% of that limit marks the contact as slipping, after which UpdateController moves the
 * target to where the state now is. PreSolve must run before a step's Solve calls so that the
 * total and the slip flag are cleared.
 */
using System;
using System.Linq;
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.constraint.configurationofdof;

namespace TestApp.simulation.dynamics.constraint.frictionconstraint
{
    public class FrictionConstraint_Stationary : FrictionConstraint
    {
        private Constraint_PairDOF_Motor constraint;

        private ConfigurationOfDOF_Distance_Directed tangent_dofs;

        private Boolean isSlipping;
        private double motorlimit;
        private double d_total;
        private double motor_targ;

        public FrictionConstraint_Stationary(ConfigurationOfDOF_Distance_Directed tdofs)
        {
            this.tangent_dofs = tdofs;

            isSlipping = false;
            motor_targ = 0;
            d_total = 0;
            motorlimit = 1;
        }

        public void CalculateTargetState()
        {
            motor_targ = tangent_dofs.CalcCurrentState_Solver();
        }

        public void UpdateController()
        {
            if (isSlipping)
            {
                motor_targ = tangent_dofs.CalcCurrentState();
            }
        }

        public void PreSolve()
        {
            d_total = 0;
            isSlipping = false;
        }

        public void Solve()
        {
            double state = tangent_dofs.CalcCurrentStateAndBuildGradients();
            double error_sgn = state - motor_targ;

            if (error_sgn == 0) { return; } //at target

            double motor_epsilon = 0.0000001;
            double motor_invmass = 1.0;

            double scale = 1 / (tangent_dofs.CalcSumOfScaledSquaredGradientLengths() + motor_epsilon);
            double delta_d = (-error_sgn) * motor_invmass * scale;

            double d_prev = d_total;
            // Clamps the running total, not the single correction. For example, with limit 1,
            // total 0.8 and delta_d 0.5, the total becomes 1 and only 0.2 is applied.
            d_total = Math.Min(motorlimit, Math.Max(-motorlimit, d_total + delta_d));
            double delta_d_clamped = d_total - d_prev;


            // Slip is flagged when the total comes near the limit, before it reaches it.
            if (Math.Abs(d_total) >= motorlimit * 0.90) { isSlipping = true; }

            tangent_dofs.Project(delta_d_clamped);
        }

        public void Draw(SimpleRenderer rend)
        {
            tangent_dofs.Draw(rend);
        }
    }
}
