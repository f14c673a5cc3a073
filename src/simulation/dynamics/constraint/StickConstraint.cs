/*
 * Keeps two particles at a set rest distance by moving their t positions along the line between
 * them. Each particle takes a share of the correction in proportion to its w. Solve changes only
 * t, while Draw reads p.
 */
using System;
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.particle;
using TestApp.math;

namespace TestApp.simulation.dynamics.constraint
{
	public class StickConstraint : Constraint
	{
		public Particle p1;
		public Particle p2;
		public double dist;

		public int UID;

		public StickConstraint(Particle pA, Particle pB, double len)
		{
		    this.p1 = pA;
		    this.p2 = pB;
			this.dist = len;

			this.UID = -1;
		}

		public void SetUID(int n)
		{
			UID = n;
		}

		public double GetRestLength()
		{
			return dist;
		}

		/// <summary>
		/// Sum of both w values. A sum of zero means neither particle can be moved, so Solve skips
		/// the step.
		/// </summary>
		private double CalcW()
		{
			double ret = p1.w + p2.w;
			if (ret == 0)
			{
				Console.WriteLine("WARNING! StickConstraint.CalcW() found two infinite-mass particles!: " + UID);
				return 0;
			}
			return ret;
		}

		public void Solve()
		{
			double w = CalcW();
			if (w == 0)
			{
				return;
			}

			double wa = p1.w / w;
			double wb = p2.w / w;
			
			var diff = p2.t.To(p1.t);  // from p2 to p1
			double dlen = diff.Len();

			if (dlen == 0)
			{
				// zero length will cause numerical issues -- we don't want to do this.
				Console.WriteLine("WARNING! StickConstraint found a null dlen: " + dlen);
				return;
			}
			
			// Worked case: dist 10, dlen 12 and equal w give C = 2 and wa = wb = 0.5, so each end
			// moves 1 toward the other and the new length is 10.
			double C = dlen -  dist;
			diff.Normalize();

			p1.t.x += -wa*C*diff.x;
			p1.t.y += -wa*C*diff.y;

			p2.t.x += wb*C*diff.x;
			p2.t.y += wb*C*diff.y;

		}

		public void Draw(SimpleRenderer rend)
		{
			rend.SetStyle(0.0, 136, 34, 34, 1.0);
			rend.DrawLine(p1.p.x, p1.p.y, p2.p.x, p2.p.y);
		}
	}
}
