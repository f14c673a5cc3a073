/*
 * A one-dimensional region that also holds a movable scalar state and mass bias.
 */
namespace TestApp.simulation.dynamics.constraint.configurationtarget.region1d
{
	public interface State1D : Region1D
	{
		double GetMassBias();

		double GetState();
		void SetState(double val);
		void MoveState(double d);

		void ProjectState(double d);
	}
}
