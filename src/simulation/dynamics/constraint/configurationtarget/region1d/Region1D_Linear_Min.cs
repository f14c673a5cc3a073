using System;
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.constraint.configurationofdof;

namespace TestApp.simulation.dynamics.constraint.configurationtarget.region1d
{
	/*
	 * Meaning: the output is capped to a minimum in the range (targ, inf).
	 */
	public class Region1D_Linear_Min : Region1D
	{
		private double targ;

		public Region1D_Linear_Min(double val)
		{
			this.targ = val;
		}

		public double GetDeltaTo(double cur)
		{
            // Returns 0 when cur ≥ targ and a negative deficit otherwise; e.g. targ 2, cur 0.5
            // gives -1.5.
            return cur - Math.Max(targ, cur);
		}

		public void Draw(SimpleRenderer rend, ConfigurationOfDOF bodies)
		{
			bodies.DrawLimit(rend, targ, -1);
		}
	}
}
