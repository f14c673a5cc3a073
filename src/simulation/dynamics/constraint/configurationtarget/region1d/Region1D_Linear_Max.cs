using TestApp.simpleFramework;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using System;

namespace TestApp.simulation.dynamics.constraint.configurationtarget.region1d
{
    //an open region extending downward from max_val
    public class Region1D_Linear_Max : Region1D
    {
        double targ;

        //maxval is a max, not a min. ( so we derive _negative_ states from it )
        public Region1D_Linear_Max(double val) 
        { 
            targ = val;  
        }

        //returns how far cur lies beyond the max.
        //if inside the region, returns 0.
        public double GetDeltaTo(double cur)
        {
            // Equals max(cur - targ, 0); e.g. targ 5, cur 7 gives 2, and cur 3 gives 0.
            return cur - Math.Min(targ, cur);
        }


        public void Draw(SimpleRenderer rend, ConfigurationOfDOF bodies) 
        {
            bodies.DrawLimit(rend, targ, 1);
        }
    }
}
