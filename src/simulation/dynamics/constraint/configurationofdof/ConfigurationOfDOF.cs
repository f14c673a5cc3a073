/*
 * Contract for a scalar state computed from degrees of freedom: evaluating it with or without
 * gradients, projecting it by q, and drawing it and a limit.
 */
using TestApp.simpleFramework;

namespace TestApp.simulation.dynamics.constraint.configurationofdof
{
	public interface ConfigurationOfDOF
	{
		double CalcCurrentStateAndBuildGradients();
		double CalcSumOfScaledSquaredGradientLengths();
		void Project(double q);
		double CalcCurrentState();
		
		void SetUID(int n);
		
		void Draw(SimpleRenderer rend);
		void DrawLimit(SimpleRenderer rend, double limit, double dir);
	}
}
