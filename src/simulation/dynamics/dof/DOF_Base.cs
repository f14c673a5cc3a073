using TestApp.simpleFramework;
using TestApp.math;

using TestApp.simulation.dynamics.dof.dofsolverproxy;

namespace TestApp.simulation.dynamics.dof
{
	//abstract class for all our sanity checks
	public abstract class DOF_Base : DOF
	{
		/// <summary>
		/// Stays -1 until SetUID is called.
		/// </summary>
		public int UID;
		
		public DOF_Base()
		{
			UID = -1;
		}
		
		public void SetUID( int n )
		{
			UID = n;
		}
		
		public int GetUID()
		{
			return UID;
		}
		
		//Abstracts
		//-----------------------------------
		public abstract DOFSolverProxy GenerateSolverProxy();
		
		public abstract vec2 GetPos();
		public abstract vec2 GetPos_Solver();
		public abstract vec2 GetPos_Vel();
		
		public abstract double GetOrn();
		public abstract double GetOrn_Solver();
		public abstract double GetOrn_Vel();

		/// <summary>
		/// Returns the world velocity of a point given in this frame's local coordinates.
		/// </summary>
		public abstract vec2 LocalPosToGlobalVel( double a, double b );

		//convert local (game/world/bone/mesh/gfx space) vectors to simulation space without performing by-frame affine transform
		//that is, position dependency is stripped, only rot dependency is kept
		public abstract vec2 RotateVector_WorldToBone_Solver( double x, double y );

		/// <summary>
		/// The _Solver variants work in simulation space, which may differ from the bone space used
		/// by the plain variants.
		/// </summary>
		public abstract vec2 TransformPosition_BoneToSolver( double x, double y );
		public abstract vec2 TransformPosition_SolverToBone( double x, double y );
		public abstract vec2 TransformNormal_BoneToSolver( double x, double y );


		public abstract vec2 RotToGlobal( double x, double y );
		public abstract vec2 RotToGlobal_Solver( double x, double y );

		public abstract vec2 RotToLocal( double x, double y );
		public abstract vec2 RotToLocal_Solver( double x, double y );


		public abstract vec2 LocalToGlobal( double x, double y );
		public abstract vec2 LocalToGlobal_Solver( double x, double y );
		
		public abstract vec2 GlobalToLocal( double x, double y );
		public abstract vec2 GlobalToLocal_Solver( double x, double y );
		
		public abstract void Draw( SimpleRenderer rend );
		//-----------------------------------
		//End abstracts
	}
}
