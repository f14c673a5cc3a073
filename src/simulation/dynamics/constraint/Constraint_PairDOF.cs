using TestApp.simulation.collision;
using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.dynamics;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.constraint.configurationtarget;
using TestApp.simpleFramework;

namespace TestApp.simulation.dynamics.constraint
{
    //designed to handle things like max/min, limits, etc.
    public class Constraint_PairDOF : Constraint
    {
        //UID is used for matching old and new constraints in QSI.
        public int UID;



        ConfigurationOfDOF dofs;
        ConfigurationTarget targ;

        public Constraint_PairDOF(ConfigurationOfDOF d, ConfigurationTarget t)
        {
            UID = -1;
            dofs = d;
            targ = t;
        }




        public void SetUID( int n ) { UID = n; }


        /// <summary>
        /// One projection step: measure the state, ask the target how far outside it lies, then
        /// apply an impulse split between target and DOFs by their gradient weights.
        /// </summary>
        public void Solve()
        {
            //calculate cs (current_state)
            double cs_current = dofs.CalcCurrentStateAndBuildGradients();

            //calculate c from cs (current_state), using targ
            double c = targ.CalcC(cs_current);

            // Zero error means the state already satisfies the target, so nothing is applied.
            if(c == 0)
            {
                return;
            }


            // lambda = ( -c * beta ) / ( J Minv J.T )
            // Here, beta = stiffness. dt is omitted, since the whole calculation is kept agnostic to time.


            double inv_effective_mass = targ.CalcSumOfScaledSquaredGradientLengths() + dofs.CalcSumOfScaledSquaredGradientLengths();

            // The padding keeps the division finite when both gradient sums are zero, giving a
            // very large but finite step.
            double safety_paddingvalue = 0.0000001;//prevents NAN
            double inv_effective_mass_safe = 1 / (inv_effective_mass + safety_paddingvalue);


            double beta = 1;


            double l_mag_v = -c;
            double l_mag = l_mag_v * beta * inv_effective_mass_safe;

            // The same magnitude is given to both target and DOFs so each scales it by its own
            // gradients.
            targ.Project(l_mag);
            dofs.Project(l_mag);
        }


        public void Draw(SimpleRenderer rend)
        {
            targ.Draw(rend, dofs);
            dofs.Draw(rend);
        }
    }
}
