/*
 * Measures the signed distance from a point r2 on dof2 to a point r1 on dof1, along a normal
 * n_local fixed in dof2's frame. IsInVRsAndCacheInfo must run first, because it stores the global
 * normal and offset that CalcCurrentStateAndBuildGradients_Cached then reuses. The other state
 * methods recompute both: the _Solver ones from solver-side transforms, and the plain ones, used
 * for drawing, from the regular transforms.
 */
using System;
using TestApp.simpleFramework;
using TestApp.math;
using TestApp.simulation.collision.geometryfeature;
using TestApp.simulation.dynamics.dof;


namespace TestApp.simulation.dynamics.constraint.configurationofdof
{
	/*
	 * A scalar configuration that is the normalDirection * distancevector between the origin of
	 * DOF1 (+ r1) and DOF2 (+ r2).
	 */
	public class ConfigurationOfDOF_Distance_Directed : ConfigurationOfDOF_Distance_Base
	{
		private vec2 n_local;

		/// <summary>
		/// Filled only by a successful IsInVRsAndCacheInfo. A failed check leaves the previous
		/// values in place.
		/// </summary>
		private vec2 n_cached;
		private vec2 e_cached;
		
		public ConfigurationOfDOF_Distance_Directed(DOF b1, DOF b2, double r1x, double r1y, double r2x, double r2y, double nx, double ny) : base(b1, b2, r1x, r1y, r2x, r2y)
		{
			this.n_local = new vec2(nx, ny);
			
			this.n_cached = new vec2();
			this.e_cached = new vec2();
		}

		public override bool IsInVRsAndCacheInfo(GeometryFeature feature1, GeometryFeature feature2)
		{
			vec2 p1 = dof1.LocalToGlobal_Solver(r1.x, r1.y);
			vec2 p2 = dof2.LocalToGlobal_Solver(r2.x, r2.y);
			vec2 e = p2.To(p1);

			vec2 n_global = dof2.RotToGlobal_Solver(n_local.x, n_local.y);

			// feature1 is tested with the reversed normal seen in dof1's frame, and feature2 with
			// the offset e seen in dof2's frame. If either test fails, the pair is rejected.
			vec2 n_targ1 = dof1.RotateVector_WorldToBone_Solver(-n_global.x, -n_global.y);
			vec2 e_targ2 = dof2.RotateVector_WorldToBone_Solver(e.x, e.y);

			if (!feature1.IsInVR(n_targ1))
			{
				return false;
			}
			if (!feature2.IsInVR(e_targ2))
			{
				return false;
			}

			n_cached.Copy(n_global);
			e_cached.Copy(e);
			return true;
		}

		public override double CalcCurrentStateAndBuildGradients_Cached()
		{
			vec2 e = this.e_cached;
			vec2 n = this.n_cached;

			proxy1.BuildGradients_UndirectedDistance(n.x, n.y, r1.x, r1.y);
			// Because n turns with dof2, dof2's gradient also gets the offset e and n_local, while
			// dof1's only needs n and r1.
			proxy2.BuildGradients_DirectedDistance(-n.x, -n.y, r2.x, r2.y, e.x, e.y, n_local.x, n_local.y);

			// Example: p1 (5,3), p2 (0,0) and n (0,1) give e (5,3) and a distance of 3. A negative
			// value means p1 lies on the side opposite n.
			return e.Dot(n);
		}

		public override double CalcCurrentState_Solver()
		{
			// p1,p2,n global
			vec2 p1 = dof1.LocalToGlobal_Solver(r1.x, r1.y);
			vec2 p2 = dof2.LocalToGlobal_Solver(r2.x, r2.y);
			vec2 n = dof2.RotToGlobal_Solver(n_local.x, n_local.y);

			// return normal . ( p1 - p2 )
			vec2 delta = p2.To(p1);
			return delta.Dot(n);
		}

		public override double CalcCurrentStateAndBuildGradients()
		{
			// p1,p2,n global
			vec2 p1 = dof1.LocalToGlobal_Solver(r1.x, r1.y);
			vec2 p2 = dof2.LocalToGlobal_Solver(r2.x, r2.y);
			vec2 n = dof2.RotToGlobal_Solver(n_local.x, n_local.y);
			// return normal . ( p1 - p2 )
			vec2 delta = p2.To(p1);

			// update gradients so we get correct force
			proxy1.BuildGradients_UndirectedDistance(n.x, n.y, r1.x, r1.y);
			proxy2.BuildGradients_DirectedDistance(-n.x, -n.y, r2.x, r2.y, delta.x, delta.y, n_local.x, n_local.y);
			
			return delta.Dot(n);
		}
		public override double CalcCurrentState()
		{
			// p1,p2,n global
			vec2 p1 = dof1.LocalToGlobal(r1.x, r1.y);
			vec2 p2 = dof2.LocalToGlobal(r2.x, r2.y);
			vec2 n = dof2.RotToGlobal(n_local.x, n_local.y);

			// return normal . ( p1 - p2 )
			vec2 delta = p2.To(p1);
			return delta.Dot(n);
		}
		
		public override void Draw(SimpleRenderer rend)
		{
			vec2 com1 = dof1.GetPos();
			vec2 com2 = dof2.GetPos();
			vec2 p1 = dof1.LocalToGlobal(r1.x, r1.y);
			vec2 p2 = dof2.LocalToGlobal(r2.x, r2.y);
			vec2 n = dof2.RotToGlobal(n_local.x, n_local.y);

			vec2 delta = p2.To(p1);

			double d = delta.Dot(n);
			// Draws the projection of the p2-to-p1 offset onto n, starting at p2 with length d.
			rend.DrawLine(p2.x, p2.y, p2.x + d*n.x, p2.y + d*n.y);
			base.Draw(rend);
		}
		
		public override void DrawLimit(SimpleRenderer rend, double limit, double dir)
		{
			vec2 p1 = dof1.LocalToGlobal(r1.x, r1.y);
			vec2 p2 = dof2.LocalToGlobal(r2.x, r2.y);
			vec2 n = dof2.RotToGlobal(n_local.x, n_local.y);
			// This is the only method here that normalizes n, so the bar sits limit units from p2
			// along a unit direction.
			n.Normalize();
			vec2 perp = n.Perp();

			double radius = 3;

			// The bar is 6 wide across n. Its two end ticks are 2 long and run along -dir times n,
			// so they point toward +n when dir is -1.
			double delta = dir * 2;

			vec2 pc = new vec2(p2.x + limit*n.x, p2.y + limit*n.y);
			vec2 pleft = new vec2(pc.x - radius*perp.x, pc.y - radius*perp.y);
			vec2 pright = new vec2(pc.x + radius*perp.x, pc.y + radius*perp.y);
			
			rend.DrawLine(pleft.x, pleft.y, pright.x, pright.y);
			rend.DrawLine(pleft.x, pleft.y, pleft.x - delta*n.x, pleft.y - delta*n.y);
			rend.DrawLine(pright.x, pright.y, pright.x - delta*n.x, pright.y - delta*n.y);
		}
	}
}
