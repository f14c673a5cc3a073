using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.dof.dofsolverproxy;

namespace TestApp.simulation.dynamics.dof
{
	/// <summary>
	/// A set of particles seen as one rigid frame; the _Solver methods use predicted positions and
	/// the others use current ones.
	/// </summary>
	public interface DOF
	{
		vec2 GetPos();
		vec2 GetPos_Solver();
		vec2 GetPos_Vel();
		
		double GetOrn();
		double GetOrn_Solver();
		double GetOrn_Vel();
		
		DOFSolverProxy GenerateSolverProxy();
		
		vec2 LocalPosToGlobalVel(double a, double b);
		vec2 RotateVector_WorldToBone_Solver(double x, double y);
		
		/// <summary>
		/// Bone space is body units from the body origin; solver space is the DOF's own normalized
		/// local frame.
		/// </summary>
		vec2 TransformPosition_BoneToSolver(double x, double y);
		vec2 TransformPosition_SolverToBone(double x, double y);
		vec2 TransformNormal_BoneToSolver(double x, double y);
		
		vec2 RotToGlobal(double x, double y);
		vec2 RotToLocal(double x, double y);
		vec2 RotToGlobal_Solver(double x, double y);
		vec2 RotToLocal_Solver(double x, double y);
		
		vec2 LocalToGlobal(double x, double y);
		vec2 GlobalToLocal(double x, double y);
		vec2 LocalToGlobal_Solver(double x, double y);
		vec2 GlobalToLocal_Solver(double x, double y);
		
		void SetUID(int n);
		int GetUID();
		
		void Draw(SimpleRenderer rend);
	}
}
