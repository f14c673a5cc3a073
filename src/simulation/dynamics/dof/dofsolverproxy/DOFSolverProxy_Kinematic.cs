using TestApp.math;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.dof.dofsolverproxy;
using TestApp.simpleFramework;

namespace TestApp.simulation.dynamics.dof.dofsolverproxy
{
	//dumb version of DOFSolverProxy: does nothing, has no gradients, cant be moved, dosnt react to gravity, has infinite mass and 0 intertia
	
	public class DOFSolverProxy_Kinematic : DOFSolverProxy
	{
		public DOFSolverProxy_Kinematic()
		{}
		
		/// <summary>
		/// A zero length means it adds nothing to the constraint's divisor. Between two kinematic
		/// frames, only the motor's small friction term is left.
		/// </summary>
		public double GetScaledSquaredGradientLength()
		{return 0.0;}
		
		/// <summary>
		/// Never moves, so projections are discarded.
		/// </summary>
		public void Project( double d)
		{}
		
		public void ProjectVel( double d )
		{}
		
		public void ClearGradients()
		{}
		
		public void BuildGradients_UndirectedDistance( double x, double y, double a, double b )
		{}

		public void BuildGradients_DirectedDistance( double xD, double yD, double aD, double bD, double xN, double yN, double aN, double bN )
		{}

		public void BuildGradients_Angle( double x, double y, double a, double b )
		{}

		public void BuildGradients_Orn( double scale )
		{}

		public void BuildGradients_Rope( double xIn, double yIn, double xOut, double yOut, double a, double b )
		{}
	}
}
