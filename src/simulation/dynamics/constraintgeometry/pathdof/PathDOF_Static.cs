/*
 * A PathDOF that never moves. Every getter returns 0, and Project and ResetMovement do nothing, so
 * its state stays 0 whatever correction the solver applies.
 */
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.constraint.configurationtarget.region1d;

namespace TestApp.simulation.dynamics.constraintgeometry.pathdof
{
	public class PathDOF_Static : PathDOF
	{
		public PathDOF_Static()
		{
		}
		
		public double GetState()
		{
			return 0.0;
		}
		
		public double GetMovement()
		{
			return 0.0;
		}
		
		public void ResetMovement()
		{
		} 
		
		public double CalcSumOfScaledSquaredGradientLengths()
		{
			return 0.0;
		}
		
		public void Project(double d)
		{
		} 
	}
}
