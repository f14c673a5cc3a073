using TestApp.simpleFramework;
using TestApp.math;

using TestApp.simulation.dynamics.dof.dofsolverproxy;
using TestApp.simulation.error;
using TestApp.simulation.dynamics.solver;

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
		
		/// <summary>
		/// min and max come from the support points in -n and +n.
		/// </summary>
		public Projection Projection( double nx, double ny )
		{
			vec2 pMin = Support( new vec2( -nx, -ny ) ).point;
			vec2 pMax = Support( new vec2( nx, ny ) ).point;
			return new Projection( pMin.x, pMin.y, pMax.x, pMax.y, nx*pMin.x + ny*pMin.y, nx*pMax.x + ny*pMax.y );
		}
		
		/// <summary>
		/// How far the frame's face has turned from angle 0 at the solver pose, wrapped to [-pi, pi].
		/// </summary>
		public double CalcOverlap_FaceAngle()
		{
			return mathutils.WrapAngle_Shortest( GetOrn_Solver() );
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
		
		public abstract Overlap Support( vec2 u );
		public abstract JMap GetJacMap_Unsafe();
		
		/// <summary>
		/// Moves the frame by world-space deltas: translation (dx,dy) and rotation da about its
		/// position.
		/// </summary>
		public abstract void MoveAbsolute( double dx, double dy, double da );
		//-----------------------------------
		//End abstracts
	}
}
