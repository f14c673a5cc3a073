using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using System;

namespace TestApp.simulation.dynamics.constraint.configurationtarget.region1d
{
    /*
        Designed to be an open ended interval in the range [-PI, PI]
        closed at whatever value you set, half-infinitely extending to the end of the circle, effectively ruling it out.
    */
    public class Region1D_Angular_Interval : Region1D
    {
        double targ_min;
        double targ_max;


        public Region1D_Angular_Interval(double minv, double maxv)  
        {
            // Both bounds are wrapped to positive angles so the range arithmetic below is
            // comparable.
            targ_min = mathutils.WrapAngle_Pos(minv); 
            targ_max = mathutils.WrapAngle_Pos(maxv); //max will always ultimately be clockwise.
        }

        //returns the delta that brings cur back into the interval by the shorter way
        //(past max, or back around to min).
        //if inside the interval, returns 0.
        public double GetDeltaTo(double cur)
        {
            // Interval width measured from min going positive; wrapping handles intervals that
            // cross the wrap point.
            double max_range = mathutils.WrapAngle_Pos(targ_max - targ_min);
            double cur_range = mathutils.WrapAngle_Pos(cur - targ_min);

            double result_range_a_pos = cur_range - max_range; //in case cur_range was more and we go that way
            if (result_range_a_pos > 0)
            {
                // Distance back to min going the other way; it is negative, so its magnitude is
                // compared with the overshoot past max.
                double result_range_a_neg = cur_range - 2 * Math.PI; //in case cur_range was less and we press further in that way


                // The shorter correction wins, e.g. a width of 1 and cur_range 6 gives -0.28
                // instead of 5.
                if (Math.Abs(result_range_a_neg) < result_range_a_pos)
                {
                    return result_range_a_neg;
                }
                else
                {
                    return result_range_a_pos;
                }
            }
            else
            {
                return 0;
            }

        }


        public void Draw(SimpleRenderer rend, ConfigurationOfDOF bodies) 
        {
            bodies.DrawLimit(rend, targ_min, -1);
            bodies.DrawLimit(rend, targ_max, 1);
        }
    }
}
