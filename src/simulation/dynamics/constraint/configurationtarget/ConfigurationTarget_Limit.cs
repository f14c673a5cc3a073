using TestApp.simpleFramework;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.constraint.configurationtarget.region1d;

namespace TestApp.simulation.dynamics.constraint.configurationtarget {
    //a ConfigurationTarget is something that controls what happens (torque for Solver, set state for Controller)
    //  given particular solution value, like for a joint motor, joint limit, friction limit, or whatever
    public class ConfigurationTarget_Limit : ConfigurationTarget {

        //--private members--
        private Region1D region;

        //--public methods--
        //constructor
        public ConfigurationTarget_Limit( Region1D reg ) {
            region = reg;
        }

        /// <summary>
        /// C is whatever distance the region reports from cur to its allowed range, so the region
        /// decides the sign and the zero inside the range.
        /// </summary>
        public double CalcC( double cur ) {
            return region.GetDeltaTo( cur );
        }

        /// <summary>
        /// This target adds no mass term to lambda and absorbs no projection, so only the DOF
        /// gradients carry the correction.
        /// </summary>
        public double CalcSumOfScaledSquaredGradientLengths() { //for lambda
            return 0.0;
        }

        public void Project( double d ) {
            return;
        }

        //--debug draw--
        public void Draw( SimpleRenderer rend, ConfigurationOfDOF bodies ) {
            region.Draw( rend, bodies );
        }
    }
}
