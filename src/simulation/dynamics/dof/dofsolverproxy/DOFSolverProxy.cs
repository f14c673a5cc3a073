using TestApp.simulation.dynamics.particle;

namespace TestApp.simulation.dynamics.dof.dofsolverproxy
{
	// A DOF is a container which can wrap one or more particle objects.
	// We have to be able to supply large numbers of these nearly
	// every frame, accumulate them into a global matrix in the Solver,
	// and then read back the projection values into the DOF.
	// This interface gives each different type of DOF the ability
	// to extract its particles into a solver proxy class,
	// which is what gets passed to the Solver for processing.
	public interface DOFSolverProxy
	{
		void ClearGradients();
		/// <summary>
		/// Each builder fills the gradients for one kind of constraint geometry; call
		/// ClearGradients before a new build.
		/// </summary>
		void BuildGradients_UndirectedDistance(double x, double y, double a, double b);
		void BuildGradients_DirectedDistance(double xD, double yD, double aD, double bD, double xN, double yN, double aN, double bN);
		void BuildGradients_Angle(double x, double y, double a, double b);
		void BuildGradients_Orn(double scale);
		
		void BuildGradients_Rope(double xIn, double yIn, double xOut, double yOut, double a, double b);
		
		/// <summary>
		/// Used with the other proxies' lengths to scale the projection passed to Project.
		/// </summary>
		double GetScaledSquaredGradientLength();
		void Project(double d);
		void ProjectVel(double d);
	}
}
