/*
 * Drives a motor toward a desired value. SetTarget and MoveTarget update the desired state,
 * wrapping it for angular targets and projecting it through the limit when one is set, and each
 * Tick moves the motor's current state a fraction of the way toward it.
 */
using TestApp.math;
using TestApp.simulation.dynamics;
using TestApp.simulation.dynamics.constraint.configurationtarget;

namespace TestApp.temp
{
    public class TestController
    {
        private bool isAngular;
        private ConfigurationTarget_Motor motor;
        private ConfigurationTarget_Limit limit;
        private double desired_state;    

        public TestController(ConfigurationTarget_Motor mot, ConfigurationTarget_Limit lim, double targ, bool isAng)
        {
            motor = mot;
            limit = lim;
            desired_state = targ;
            isAngular = isAng;
        }

        public void SetTarget(double n)
        {
            if (isAngular)
                desired_state = mathutils.WrapAngle_Pos(n);
            else
                desired_state = n;

            ProjectStateToValidRegion();
        }

        public void MoveTarget(double d)
        {
            desired_state += d;
            if (isAngular)
                desired_state = mathutils.WrapAngle_Pos(desired_state);

            ProjectStateToValidRegion();
        }

        private void ProjectStateToValidRegion()
        {
            //project desired state to constraint's valid region
            if (limit != null)
            { 
                // Subtracting the limit's CalcC value shifts the desired state by the amount CalcC
                // reports for it; with no limit the state is left unchanged.
                desired_state -= limit.CalcC(desired_state);
            }
        }

        public void Tick()
        {
            //read the current position
            double cur_state = motor.CalcCurrentState();

            //find the delta to the desired target
            double deltaLimit = desired_state - cur_state;
            // For angular targets the delta is passed through WrapAngle_Shortest before scaling.
            if (isAngular)
                deltaLimit = mathutils.WrapAngle_Shortest(deltaLimit);

            //move the constraint's state toward the target
            double overcorrect = 0.2;
            // Moves by 0.2 of the remaining delta; if the state moves exactly as asked, the
            // remaining delta shrinks by a factor of 0.8 per tick: 1.0, 0.8, 0.64.
            motor.MoveCurrentState(overcorrect * deltaLimit);
        }

    }
}
