/*
 * Wraps a one-dimensional state as a constraint target with an inverse mass w. CalcC reports the
 * state's delta to a given value as the error, and Project feeds a correction of -d * w back into
 * the state. The given mass times the state's mass bias gives m; only a positive m yields w = 1/m,
 * otherwise w is 0. BuildInvmass and SetInvmass can later replace w.
 */
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using System;

namespace TestApp.simulation.dynamics.constraint.configurationtarget
{
    // State target that doesn't care about the current state, but rather tries to move the state by a certain amount, by manipulating velocity.
    // Like, target a velocity for a pin joint.
    public class ConfigurationTarget_Motor : ConfigurationTarget
    {
        protected region1d.State1D state;
        private double m, w;

        // Makes a Velocity Motor.
        public ConfigurationTarget_Motor(region1d.State1D sta, double mass)
        {
            this.state = sta;
            // Example: mass 2 with a bias of 0.5 gives m = 1 and w = 1.
            this.m = mass * sta.GetMassBias();
            if (this.m > 0.0)
            {
                this.w = 1.0 / this.m;
            }
            else if (this.m < 0.0)
            {
                this.w = 0.0;
            }
            else
            {
                System.Console.WriteLine("WARNING! ConfigurationTarget_Motor() constructor was passed a null mass: " + mass);
                this.w = 0.0;
            }
        }

        public void MoveCurrentState(double val)
        {
            this.state.MoveState(val);
        }

        public void SetCurrentState(double val)
        {
            state.SetState(val);
        }

        public double CalcCurrentState()
        {
            return this.state.GetState();
        }

        /// <summary>
        /// No limits apply; the value is returned unchanged.
        /// </summary>
        public double ClampControllerTargetToLimits(double val)
        {
            return val;
        }

        public void SetInvmass(double in_w)
        {
            this.w = in_w;
        }

        /// <summary>
        /// Rescales by a distance: m = 2 and dist = 0.25 give joint_mass 0.5 and w = 2. Any
        /// non-positive joint_mass leaves w at 0, and the warning is printed unless m itself is
        /// negative.
        /// </summary>
        public void BuildInvmass(double dist)
        {
            double joint_mass = this.m * dist;
            if (joint_mass > 0.0)
            {
                this.w = 1.0 / joint_mass;
            }
            else if (this.m < 0.0)
            {
                this.w = 0.0;
            }
            else
            {
                System.Console.WriteLine("WARNING! ConfigurationTarget_Motor.BuildInvmass() has a null mass: " + joint_mass + "," + dist);
                this.w = 0.0;
            }
        }

        public double CalcC(double cur)
        {
            return this.state.GetDeltaTo(cur);
        }

        public double CalcSumOfScaledSquaredGradientLengths()
        {
            return this.w;
        }

        public void Project(double d)
        {
            // The sign is flipped: d = 0.5 with w = 2 passes -1.0 to ProjectState.
            this.state.ProjectState(d * this.w * -1.0);
        }

        public void Draw(SimpleRenderer rend, ConfigurationOfDOF bodies)
        {
            this.state.Draw(rend, bodies);
        }
    }
}
