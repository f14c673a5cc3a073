/*
 * Motor constraint that drives the scalar state of a pair-DOF configuration toward motor_state.
 * The running total of corrections within a step is clamped into [motorlimit_neg, motorlimit_pos].
 * Solve measures the state and builds gradients through dofs, then turns the error into a
 * correction using the inverse of the summed gradient length. It projects only the change in the
 * clamped total. PreSolve must run before a step's iterations so that d_total starts at zero.
 */
using System;
using System.Linq;
using TestApp.math;
using TestApp.simpleFramework;

using TestApp.simulation.dynamics.constraint.configurationofdof;

namespace TestApp.simulation.dynamics.constraint
{
	public class Constraint_PairDOF_Motor : Constraint
	{
		//Constraint interface implementors
		//^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v^v
		
		public int UID;
		public void SetUID( int n ){ UID = n; }
		
		//d_units _absolute_ target state
		//--same idioms as distance_directed
		ConfigurationOfDOF_Pair_Base dofs;
		double motor_state;
		double motorlimit_neg;
		double motorlimit_pos;
		
		public Constraint_PairDOF_Motor( ConfigurationOfDOF_Pair_Base d, double targ, double neglimit, double poslimit )
		{
			UID = -1;
			dofs = d;
			
			motor_state = targ;
			motorlimit_neg = neglimit;
			motorlimit_pos = poslimit;
		}

		double d_total;
		public void Solve()
		{
			double current = dofs.CalcCurrentStateAndBuildGradients();
			
			//ignore if exactly equal to prescribed dist, otherwise we get div by 0
			double err = (current - motor_state);
			if( err == 0 ){ return; }
			
			double friction = 0.0000001;
			double stiffness= 1.0;
			double c = 1.0 / ( dofs.CalcSumOfScaledSquaredGradientLengths( )+ friction );
			double mag = -err * stiffness * c;

			double p_old = d_total;
			// The running total is clamped, not each single step. For example, with limits [0,1],
			// d_total 0.8 and mag 0.5, d_total becomes 1.0, so only 0.2 is projected.
			d_total = System.Math.Min( motorlimit_pos, System.Math.Max( motorlimit_neg, (d_total + mag ) ) );
			double p = d_total-p_old;
			
			dofs.Project( p );
		}
		
		public void Draw( SimpleRenderer rend )
		{
			dofs.Draw( rend );
		}
		
		public double GetCurrentState()
		{
			double cur = dofs.CalcCurrentState();
			return cur;
		}
		
		public void SetMotorState( double targ )
		{
			motor_state = targ;
		}
		
		public void PreSolve()
		{
			d_total = 0;
		}
		
		//^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^
		//End constraint interface implementors
	}
}
