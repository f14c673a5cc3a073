/*
 * Friction constraint contract: PreSolve and Solve, target-state calculation, controller update
 * and drawing.
 */
using TestApp.simpleFramework;

namespace TestApp.simulation.dynamics.constraint.frictionconstraint
{
	public interface FrictionConstraint
	{
		void PreSolve();
		void Solve();
		
		void CalculateTargetState();
		void UpdateController();
		
		void Draw(SimpleRenderer rend);
	}
}
