/*
 * A closed interval [targ_min, targ_max] on one configuration value. GetDeltaTo reports how far a
 * value lies outside it.
 */
using System;
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.constraint.configurationofdof;

namespace TestApp.simulation.dynamics.constraint.configurationtarget.region1d {
    public class Region1D_Linear_Interval : Region1D {
        
        private double targ_min;
        private double targ_max;

        public Region1D_Linear_Interval(double minv, double maxv) {
            this.targ_min = minv;
            this.targ_max = maxv;
        }

        /// <summary>
        /// Clamps cur into the interval and returns the signed excess. With bounds 0 and 5, cur 7
        /// gives 2, cur -1 gives -1, and cur 3 gives 0.
        /// </summary>
        public double GetDeltaTo(double cur) {
            double a = Math.Min(targ_max, cur);
            double b = Math.Max(targ_min, a);
            return (cur - b);
        }

        public void Draw(SimpleRenderer rend, ConfigurationOfDOF bodies) {
            bodies.DrawLimit(rend, targ_min, -1.0);
            bodies.DrawLimit(rend, targ_max, 1.0);
        }
    }
}
