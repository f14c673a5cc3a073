/*
 * Contract for a target on a scalar configuration value: compute a value from the current one, a
 * gradient-length sum and a projection by d.
 */
using TestApp.simulation.dynamics.body;
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.constraint.configurationofdof;

namespace TestApp.simulation.dynamics.constraint.configurationtarget
{
	public interface ConfigurationTarget
	{
		double CalcC(double cur);
		double CalcSumOfScaledSquaredGradientLengths();
		void Project(double d);
		
		void Draw(
			SimpleRenderer rend,
			ConfigurationOfDOF bodies);
	}
}
