/*
 * Contract for a body's degrees of freedom. Each pose query comes in three forms. In DOF_Stick the
 * plain form reads particle field p, the _Solver form reads t, and the _Vel form reads v, each
 * weighted by the other particle's inverse mass. The transform methods convert between world and
 * local coordinates, and GenerateSolverProxy hands the particles to the solver.
 */
using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.dof.dofsolverproxy;
using TestApp.simulation.error;
using TestApp.simulation.dynamics.solver;

namespace TestApp.simulation.dynamics.dof
{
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
		
		vec2 TransformPosition_BoneToSolver(double x, double y);
		vec2 TransformPosition_SolverToBone(double x, double y);
		vec2 TransformNormal_BoneToSolver(double x, double y);
		
		vec2 RotToGlobal(double x, double y);
		vec2 RotToLocal(double x, double y);
		vec2 RotToGlobal_Solver(double x, double y);
		vec2 RotToLocal_Solver(double x, double y);
		
		/// <summary>
		/// In DOF_Stick, local (a,b) maps to p1 + a·(p1→p2) + b·perp(p1→p2), so (0.5,0) is the
		/// stick's midpoint.
		/// </summary>
		vec2 LocalToGlobal(double x, double y);
		vec2 GlobalToLocal(double x, double y);
		vec2 LocalToGlobal_Solver(double x, double y);
		vec2 GlobalToLocal_Solver(double x, double y);
		
		/// <summary>
		/// Support returns the DOF's point furthest along u; Projection is the DOF's extent
		/// along (nx,ny).
		/// </summary>
		Overlap Support(vec2 u);
		Projection Projection(double nx, double ny);
		
		JMap GetJacMap_Unsafe();
		double CalcOverlap_FaceAngle();
		void MoveAbsolute(double dx, double dy, double da);
		
		void SetUID(int n);
		int GetUID();
		
		void Draw(SimpleRenderer rend);
	}
}
