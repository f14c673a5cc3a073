using TestApp.simpleFramework;
using TestApp.simulation.dynamics.constraint.configurationofdof;

namespace TestApp.simulation.dynamics.constraint.configurationtarget.region1d
{
	/// <summary>
	/// A one-dimensional target region: gives the signed delta from a current state and draws
	/// itself against DOF bodies.
	/// </summary>
	public interface Region1D
	{
		double GetDeltaTo(double curstate);
		
		void Draw(
			SimpleRenderer rend,
			ConfigurationOfDOF bodies);
	}
}
