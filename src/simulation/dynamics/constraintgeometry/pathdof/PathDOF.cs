/*
 * A scalar degree of freedom along a path: state, a movement value with a reset, and projection.
 */
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.constraint.configurationtarget.region1d;

namespace TestApp.simulation.dynamics.constraintgeometry.pathdof
{
	public interface PathDOF
	{
		double GetState();
		double GetMovement();
		void ResetMovement();
		double CalcSumOfScaledSquaredGradientLengths();
		void Project(double d);
	}
}
