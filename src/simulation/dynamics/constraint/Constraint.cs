/*
 * Minimal constraint contract: solve, take a numeric UID and draw.
 */
using TestApp.simpleFramework;

namespace TestApp.simulation.dynamics.constraint
{
	public interface Constraint
	{
		void Solve();

		void SetUID(int n);
		void Draw(SimpleRenderer rend);
	}
}
