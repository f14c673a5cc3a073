using System;
using TestApp.simpleFramework;
using TestApp.math;
using mathutils = TestApp.math.mathutils;
using TestApp.simulation.dynamics.particle;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.dynamics.dof.dofsolverproxy;
using TestApp.simulation.error;
using TestApp.simulation.dynamics.solver;

namespace TestApp.simulation.dynamics.dof
{
	/// <summary>
	/// Degree of freedom built from two particles joined by a stick; position is the mass-weighted
	/// centre and orientation the direction p1 to p2.
	/// </summary>
	public class DOF_Stick : DOF_Base
	{
		private Particle p1, p2;
		StickConstraint stick;
		
		public DOF_Stick(
			Particle pA,
			Particle pB,
			StickConstraint s)
		{
			// With a null particle the fields stay null, and every later method will then throw.
			if(pA != null && pB != null)
			{
				this.p1 = pA;
				this.p2 = pB;
				this.stick = s;
			} 
			else 
			{
				Console.WriteLine("WARNING! Someone passed a null particle into Body_Stick's constructor: " + pA + "," + pB);
			}
		}
		
		public override DOFSolverProxy GenerateSolverProxy()
		{
			return new DOFSolverProxy_Stick(p1, p2);
		}
		
		public override vec2 GetPos()
		{
			// The sum of inverse masses must be nonzero, otherwise the fractions are NaN.
			var totalInvMass = p1.w + p2.w;
			// low w = high mass, high influence
			var posFrac = p2.w / totalInvMass;
			var negFrac = p1.w / totalInvMass;
			
			var centrepoint = new vec2(p1.p.x*posFrac + p2.p.x*negFrac, p1.p.y*posFrac + p2.p.y*negFrac);
			
			return centrepoint;
		}
		
		public override vec2 GetPos_Solver()
		{
			var totalInvMass = p1.w + p2.w;
			// low w = high mass, high influence
			var posFrac = p2.w / totalInvMass;
			var negFrac = p1.w / totalInvMass;
			
			var centrepoint = new vec2(p1.t.x*posFrac + p2.t.x*negFrac, p1.t.y*posFrac + p2.t.y*negFrac);
			
			return centrepoint;
		}
		
		public override vec2 GetPos_Vel()
		{	
			var totalInvMass = p1.w + p2.w;
			// low w = high mass, high influence
			var posFrac = p2.w / totalInvMass;
			var negFrac = p1.w / totalInvMass;
			
			var centrepoint = new vec2(p1.v.x*posFrac + p2.v.x*negFrac, p1.v.y*posFrac + p2.v.y*negFrac);
			return centrepoint;
		}
		
		public override double GetOrn()
		{
			var diff = p1.p.To(p2.p);
			return Math.Atan2(diff.y, diff.x);
		}
		
		public override double GetOrn_Solver()
		{
			var diff = p1.t.To(p2.t);
			return Math.Atan2(diff.y, diff.x);
		}
		
		public override double GetOrn_Vel()
		{
			var p1p2 = p1.p.To(p2.p);
			var angPre = Math.Atan2(p1p2.y, p1p2.x);
			
			var vel1to2 = new vec2(p2.v.x - p1.v.x, p2.v.y - p1.v.y);
			p1p2.x += vel1to2.x;
			p1p2.y += vel1to2.y;
			
			// Adding the relative velocity to the stick vector gives its direction one step later;
			// the wrapped difference is the angular change per step.
			var angPost = Math.Atan2(p1p2.y, p1p2.x);
			
			var angDiff = mathutils.WrapAngle_Shortest(angPost - angPre);
			return angDiff;
		}
		
		public override vec2 LocalPosToGlobalVel(double a, double b)
		{
			var p1p2 = p1.v.To(p2.v);
			var perp = p1p2.Perp();
			
			var globalRot = new vec2(p1.v.x + a*p1p2.x + b*perp.x, 
									 p1.v.y + a*p1p2.y + b*perp.y);
			
			return globalRot;
		}
		
		public override vec2 RotateVector_WorldToBone_Solver(double x, double y)
		{
			var reverseTransformedNormal = new vec2(x, y);
			
			var stickdir = p1.t.To(p2.t);
			// Divides by the stick's distance, so the result is unit-scaled only while the solver
			// positions keep that length.
			stickdir.Scale(1.0/stick.dist);
			
			// Transform this normal vector back into world space
			var _perp = stickdir.Perp();
			
			var _dotX = reverseTransformedNormal.Dot(stickdir);
			var _dotY = reverseTransformedNormal.Dot(_perp);
			
			var result = new vec2(_dotX, _dotY);
			return result;
		}
		
		public override vec2 TransformPosition_BoneToSolver(double x, double y)
		{
			// Answer contains the local-space solver coordinates in x and y.
			var len = stick.GetRestLength();
			
			// Local x is measured in stick lengths from p1, offset so bone origin 0 maps to the
			// centre of mass: w1 equal to w2 gives 0.5.
			var answer = new vec2((x/len) + (p1.w / (p1.w + p2.w)), y/len);
			return answer;
		}
		
		public override vec2 TransformPosition_SolverToBone(double x, double y)
		{
			var len = stick.GetRestLength();
			
			// Exact inverse of TransformPosition_BoneToSolver.
			var answer = new vec2((x - (p1.w / (p1.w + p2.w))) * len, y*len);
			return answer;
		}
		
		public override vec2 TransformNormal_BoneToSolver(double x, double y)
		{
			// Answer contains the local-space solver coordinates in x and y.
			var len = stick.GetRestLength();
			
			// Normals take no centre-of-mass offset, only the length scaling.
			var answer = new vec2((x/len), y/len);
			return answer;
		}
		
		public override vec2 RotToLocal(double x, double y)
		{
			// tr = (d^T * xy) / (d^T * d)
			// ts = (perp(d)^T * xy) / (d^T * d)
			
			var toMove = new vec2(x, y);
			var stickdir = p1.p.To(p2.p);
			
			var perp = stickdir.Perp();
			
			var sqMag = stickdir.LenSq();
			
			if(sqMag == 0.0)
			{
				Console.WriteLine("WARNING! Body_Stick.RotToLocal() found a null stick vector: " + sqMag);
				
				return new vec2(0.0, 0.0);
			}
			
			var dotX = toMove.Dot(stickdir);
			var dotY = toMove.Dot(perp);
			
			// Dividing by the squared length gives coordinates in stick-length units; projections
			// onto the stick and its perpendicular are independent because perp has the same
			// length.
			dotX /= sqMag;
			dotY /= sqMag;
			
			var result = new vec2(dotX, dotY);
			return result;
		}
		
		public override vec2 RotToLocal_Solver(double x, double y)
		{
			// tr = (d^T * xy) / (d^T * d)
			// ts = (perp(d)^T * xy) / (d^T * d)
			
			var toMove = new vec2(x, y);
			var stickdir = p1.t.To(p2.t);
			
			var perp = stickdir.Perp();
			
			var sqMag = stickdir.LenSq();
			
			if(sqMag == 0.0)
			{
				Console.WriteLine("WARNING! Body_Stick.RotToLocal_Solver() found a null stick vector: " + sqMag);
				
				return new vec2(0.0, 0.0);
			}
			
			var dotX = toMove.Dot(stickdir);
			var dotY = toMove.Dot(perp);
			
			dotX /= sqMag;
			dotY /= sqMag;
			
			var result = new vec2(dotX, dotY);
			return result;
		}
		
		public override vec2 RotToGlobal(double a, double b)
		{
			// globalRot = a*n + b*perp(n);
			// n = p1->p2
			
			var n = p1.p.To(p2.p);
			var perp = n.Perp();
			
			var globalRot = new vec2(a*n.x + b*perp.x, 
									 a*n.y + b*perp.y);
			
			// Only the non-solver version normalizes; RotToGlobal_Solver returns a vector scaled
			// by the stick length.
			globalRot.Normalize();
			
			return globalRot;
		}
		
		public override vec2 RotToGlobal_Solver(double a, double b)
		{
			// globalRot = a*n + b*perp(n);
			// n = p1->p2
			
			var n = p1.t.To(p2.t);
			var perp = n.Perp();
			
			var globalRot = new vec2(a*n.x + b*perp.x, 
									 a*n.y + b*perp.y);
			
			return globalRot;
		}
		
		public override vec2 GlobalToLocal(double x, double y)
		{
			// tr = (d^T * xy) / (d^T * d)
			// ts = (perp(d)^T * xy) / (d^T * d)
			
			var toMove = new vec2(x - p1.p.x, y - p1.p.y);
			var stickdir = p1.p.To(p2.p);
			
			var perp = stickdir.Perp();
			
			var sqMag = stickdir.LenSq();
			
			if(sqMag == 0.0)
			{
				Console.WriteLine("WARNING! Body_Stick.LocalToGlobal() found a null stick vector: " + sqMag);
				
				return new vec2(0.0, 0.0);
			}
			
			var dotX = toMove.Dot(stickdir);
			var dotY = toMove.Dot(perp);
			
			dotX /= sqMag;
			dotY /= sqMag;
			
			var result = new vec2(dotX, dotY);
			return result;
		}
		
		public override vec2 GlobalToLocal_Solver(double x, double y)
		{
			// tr = (d^T * xy) / (d^T * d)
			// ts = (perp(d)^T * xy) / (d^T * d)
			
			var toMove = new vec2(x - p1.t.x, y - p1.t.y);
			var stickdir = p1.t.To(p2.t);
			
			var perp = stickdir.Perp();
			
			var sqMag = stickdir.LenSq();
			
			if(sqMag == 0.0)
			{
				Console.WriteLine("WARNING! Body_Stick.LocalToGlobal_Solver() found a null stick vector: " + sqMag);
				
				return new vec2(0.0, 0.0);
			}
			
			var dotX = toMove.Dot(stickdir);
			var dotY = toMove.Dot(perp);
			
			dotX /= sqMag;
			dotY /= sqMag;
			
			var result = new vec2(dotX, dotY);
			return result;
		}
		
		public override vec2 LocalToGlobal(double a, double b)
		{
			var stick = p1.p.To(p2.p);
			var perp = stick.Perp();
			
			// Local units are stick lengths: (1,0) is p2 and (0,1) is p1 plus the perpendicular of
			// the stick.
			var globalPos = new vec2(p1.p.x + a*stick.x + b*perp.x, 
									 p1.p.y + a*stick.y + b*perp.y);
			
			return globalPos;
		}
		
		public override vec2 LocalToGlobal_Solver(double a, double b)
		{
			var stick = p1.t.To(p2.t);
			var perp = stick.Perp();
			
			var globalPos = new vec2(p1.t.x + a*stick.x + b*perp.x, 
									 p1.t.y + a*stick.y + b*perp.y);
			
			return globalPos;
		}
		
		/// <summary>
		/// The stick is a segment, so its support is whichever particle lies further along u.
		/// </summary>
		public override Overlap Support(vec2 u)
		{
			var p = (u.Dot(p2.p) > u.Dot(p1.p)) ? p2.p : p1.p;
			return new Overlap(new vec2(p.x, p.y));
		}
		
		/// <summary>
		/// The linear part is the inverse of the total mass; it is zero once either particle is
		/// immovable, since the stick can then only turn about that particle.
		/// </summary>
		public override JMap GetJacMap_Unsafe()
		{
			var w = (p1.w == 0 || p2.w == 0) ? 0.0 : (p1.w*p2.w)/(p1.w + p2.w);
			return new JMap(w, w);
		}
		
		/// <summary>
		/// Rotates both particles' current positions by da about the centre, then shifts them by
		/// (dx,dy). Trial positions and velocities are left alone.
		/// </summary>
		public override void MoveAbsolute(double dx, double dy, double da)
		{
			var centre = GetPos();
			var rotmat = mat22.BuildRotMatrix(da);
			
			var r1 = rotmat.RotToGlobal(centre.To(p1.p));
			var r2 = rotmat.RotToGlobal(centre.To(p2.p));
			
			p1.p.x = centre.x + dx + r1.x;
			p1.p.y = centre.y + dy + r1.y;
			p2.p.x = centre.x + dx + r2.x;
			p2.p.y = centre.y + dy + r2.y;
		}
		
		public override void Draw(SimpleRenderer rend)
		{
			rend.SetStyle(
				0.0,
				136, 34, 136, 1.0);
			
			var orn = GetOrn();
			var pos = GetPos();
			var in_scale = 8.0;
			
			rend.DrawFrame(pos.x, pos.y, orn, in_scale);
		}
	}
}
