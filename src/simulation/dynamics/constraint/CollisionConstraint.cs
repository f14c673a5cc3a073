using TestApp.simpleFramework;
using TestApp.simulation.collision;
using TestApp.simulation.collision.geometryfeature;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.constraint.configurationtarget;
using TestApp.simulation.dynamics.constraint.frictionconstraint;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.particle;
using TestApp.math;

namespace TestApp.simulation.dynamics.constraint
{
	/*
	 * A constraint created between two dynamic bodies, for collision between two shapes
	 * that each have the same number of normal directions, and maximum Minkowski surface difference edges (e.g. 2 convex).
	 */
	public class CollisionConstraint : Constraint
	{
		public int UID;

		private ConfigurationOfDOF_Distance_Base normal_dofs;
		private ConfigurationTarget normal_targ;
		private FrictionConstraint tangent_constraint;

		private GeometryFeature feature1;
		private GeometryFeature feature2;

		private uint solvecount; //The number of times this constraint was solved this frame (probably 1, maybe 0 if constraint used as speculative)
		private uint staleness; //Number of frames since constraint was last activated
		private bool wasColliding;
		private bool isTangentTargetCalculated;
		private bool wasActive; //Used for debug drawing to show currently colliding pairs
		
		public CollisionConstraint(GeometryFeature f1, GeometryFeature f2, ConfigurationOfDOF_Distance_Base d, ConfigurationTarget t, FrictionConstraint tang)
		{
			this.UID = -1;

			this.feature1 = f1;
			this.feature2 = f2;

			this.solvecount = 0;
			this.staleness = 0;
			this.wasColliding = false;
			this.isTangentTargetCalculated = false;
			this.wasActive = false;

			this.normal_dofs = d;
			this.normal_targ = t;
			this.tangent_constraint = tang;
		}

		public void SetUID(int n)
		{
			this.UID = n;
		}

		public int GetSolveCount()
		{
			return (int)solvecount;
		}

		public uint GetStaleness()
		{
			return staleness;
		}
		
		public void ResetStaleness()
		{
			staleness = 0;
		}

		/// <summary>
		/// Called once per frame after the solves; any normal solve this frame resets staleness to
		/// 0. Losing contact clears the tangent target so it is rebuilt on the next contact.
		/// </summary>
		public void UpdateStaleness()
		{
			staleness += 1;

			if (solvecount != 0)
			{
				staleness = 0;
				if (!wasColliding)
				{
					wasColliding = true;
				}
			}
			else
			{
				if (wasColliding)
				{
					wasColliding = false;
					isTangentTargetCalculated = false;
				}
			}

			solvecount = 0;
		}
		
		public void UpdateTangentController()
		{
			if (wasColliding)
			{
				tangent_constraint.UpdateController();
			}
			tangent_constraint.PreSolve();
		}

		public void Solve()
		{
			// try to solve our collision constraint
			if (SolveNormal())
			{
				solvecount++;
			}

			// solve our friction constraint that maintains velocity without a target. This must happen
			// after we calculate positional corrections, so that we can guarantee (to good precision) that
			// our contact position is wrong. The friction constraint will automatically cache its results each frame.
			if (wasColliding)
			{
				// On the first solve after contact begins, only the tangent target is recorded;
				// friction is applied from the next solve on.
				if (!isTangentTargetCalculated)
				{
					tangent_constraint.CalculateTargetState();
					isTangentTargetCalculated = true;
				}
				else
				{
					tangent_constraint.Solve();
				}
			}
		}
		
		private bool SolveNormal()
		{
			// check validity regions of both sides
			// we need to also cache how our normals appear in each side's local
			// flat shading space, for use in gradient generation later.
			if (!normal_dofs.IsInVRsAndCacheInfo(feature1, feature2))
			{
				return false;
			}

			// compute target distance and gradients manually
			double 	distance = normal_dofs.CalcCurrentStateAndBuildGradients_Cached();
			double 	correction = normal_targ.CalcC(distance);
			// Zero correction means the target region is already met, so nothing is projected and
			// the contact does not count as solved.
			if (correction == 0)
			{
				return false;
			}

			// A small compliance keeps the denominator above zero when both gradient sums are
			// zero.
			double compliance = 1e-7;
			double inv_compliance_sum = 1.0 / ( normal_targ.CalcSumOfScaledSquaredGradientLengths() + normal_dofs.CalcSumOfScaledSquaredGradientLengths() + compliance );

            double fraction = 1.0;
            // Like an XPBD step: the full correction is divided by the combined weighted gradient
            // lengths, and the same multiplier goes to both the target and the configuration.
            double multiplier = -correction * fraction * inv_compliance_sum;

			normal_targ.Project(multiplier);
			normal_dofs.Project(multiplier);
			
			return true;
		}

		public void Draw(SimpleRenderer rend)
		{
			if (wasActive)
			{
				rend.SetStyle(0.0, 102, 102, 170, 1.0);
			}
			normal_targ.Draw(rend, normal_dofs);
			normal_dofs.Draw(rend);
			tangent_constraint.Draw(rend);
			// Reset each draw; nothing shown here sets it to true.
			wasActive = false;
		}
	}
}
