/*
 * A frame that the solver cannot move. Its solver proxy has empty methods and its Jacobian map is
 * zero, so only MoveAbsolute changes pos and orn. Each solver-space getter returns the same pose
 * as the plain getter, and both velocities are zero. The bone/solver position and normal
 * transforms pass coordinates through unchanged. The rotation and local/global transforms build a
 * rotation matrix from orn on every call.
 */
using TestApp.simpleFramework;
using TestApp.math;

using TestApp.simulation.dynamics.dof.dofsolverproxy;
using TestApp.simulation.error;
using TestApp.simulation.dynamics.solver;

namespace TestApp.simulation.dynamics.dof
{
	public class DOF_Kinematic : DOF_Base
	{
		//it should be recognized that these may be pooled/managed by its associated body
		vec2 pos;
		double orn;

		public DOF_Kinematic( double x, double y, double rot )
		{
			pos = new vec2( x, y );
			orn = rot;
		}
		
		public override DOFSolverProxy GenerateSolverProxy()
		{
			return new DOFSolverProxy_Kinematic();
		}

		public override vec2 GetPos()
		{
			return pos;
		}

		public override vec2 GetPos_Solver()
		{
			return pos;
		}

		/// <summary>
		/// Zero velocity: MoveAbsolute shifts the pose directly and records no velocity.
		/// </summary>
		public override vec2 GetPos_Vel()
		{
			return new vec2();
		}

		public override double GetOrn()
		{
			return orn;
		}

		public override double GetOrn_Solver()
		{
			return orn;
		}

		public override double GetOrn_Vel()
		{
			return 0.0;
		}

		public override vec2 LocalPosToGlobalVel( double a, double b )
		{
			return new vec2();
		}

		public override vec2 RotateVector_WorldToBone_Solver( double x, double y )
		{
			// Same as RotToLocal because the solver orientation equals orn; pos is not subtracted,
			// so only the rotation applies.
			return RotToLocal( x, y );
		}
		
		public override vec2 TransformPosition_BoneToSolver( double x, double y )
		{
			return new vec2( x, y );
		}
		
		public override vec2 TransformNormal_BoneToSolver( double x, double y )
		{
			return new vec2( x, y );
		}

		public override vec2 TransformPosition_SolverToBone( double x, double y )
		{
			return new vec2( x, y );
		}

		public override vec2 RotToGlobal( double x, double y )
		{
			mat22 rotmat = mat22.BuildRotMatrix( orn );
			vec2 vec = rotmat.RotToGlobal_S( x, y );
			return vec;
		}

		public override vec2 RotToGlobal_Solver( double x, double y )
		{
			mat22 rotmat = mat22.BuildRotMatrix( orn );
			vec2 vec = rotmat.RotToGlobal_S( x, y );
			return vec;
		}

		public override vec2 RotToLocal( double x, double y )
		{
			vec2 vec = new vec2( x, y );
			mat22 rotmat = mat22.BuildRotMatrix( orn );
			return rotmat.RotToLocal( vec );
		}

		public override vec2 RotToLocal_Solver( double x, double y )
		{
			vec2 vec = new vec2( x, y );
			mat22 rotmat = mat22.BuildRotMatrix( orn );
			return rotmat.RotToLocal( vec );
		}

		/// <summary>
		/// Rotates by orn, then adds pos. For example, with orn 0, pos (10,5) and local (1,2), the
		/// result is (11,7).
		/// </summary>
		public override vec2 LocalToGlobal( double x, double y )
		{
			mat22 rotmat = mat22.BuildRotMatrix( orn );
			vec2 vec = rotmat.RotToGlobal_S( x, y );
			vec.x+= pos.x;
			vec.y += pos.y;
			return vec;
		}

		public override vec2 LocalToGlobal_Solver( double x, double y )
		{
			mat22 rotmat = mat22.BuildRotMatrix( orn );
			vec2 vec = rotmat.RotToGlobal_S( x, y );
			vec.x+= pos.x;
			vec.y += pos.y;
			return vec;
		}
		
		public override vec2 GlobalToLocal( double x, double y )
		{
			// Inverse of LocalToGlobal: subtract pos first, then undo the rotation.
			vec2 global = new vec2( x-pos.x, y-pos.y );
			mat22 rotmat = mat22.BuildRotMatrix( orn );
			return rotmat.RotToLocal( global );
		}

		public override vec2 GlobalToLocal_Solver( double x, double y )
		{
			vec2 global = new vec2( x-pos.x, y-pos.y );
			mat22 rotmat = mat22.BuildRotMatrix( orn );
			return rotmat.RotToLocal( global );
		}
		
		/// <summary>
		/// The frame is a single point, so it is its own support in every direction.
		/// </summary>
		public override Overlap Support( vec2 u )
		{
			// A new vec2 is built from pos, so later in-place changes by MoveAbsolute do not alter
			// the returned point.
			return new Overlap( new vec2( pos.x, pos.y ) );
		}
		
		/// <summary>
		/// Zero: the solver can never move a kinematic frame.
		/// </summary>
		public override JMap GetJacMap_Unsafe()
		{
			return new JMap( 0.0, 0.0 );
		}
		
		public override void MoveAbsolute( double dx, double dy, double da )
		{
			pos.x += dx;
			pos.y += dy;
			// orn is not wrapped, so repeated moves can carry it past 2*pi; the rotation matrix is
			// built from the raw value.
			orn += da;
		}
		
		public override void Draw( SimpleRenderer rend )
		{
			double w = 2.0;
			rend.SetStyle( 0, 34, 34, 136, 1.0  );
			// Box of half-width w (4 units across) around the position, then a frame marker at orn
			// with size 8.
			rend.DrawAABB( pos.x-w, pos.x+w, pos.y-w, pos.y+w ); 
			rend.SetStyle( 0, 136, 34, 136, 1.0  );
			double crosslen = 8.0;
			rend.DrawFrame( pos.x, pos.y, orn, crosslen );
		}
	}
}
