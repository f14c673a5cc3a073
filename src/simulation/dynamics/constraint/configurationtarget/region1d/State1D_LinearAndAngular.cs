/*
 * Two point targets for a scalar constraint state. The linear one stores its value as given, and
 * the angular one is kept wrapped positive by mathutils.WrapAngle_Pos. Both report the delta as
 * current minus target, and the angular delta is wrapped to the shortest turn.
 */
using System;
using TestApp.simpleFramework;

using TestApp.math;
using TestApp.simulation.dynamics.constraint.configurationofdof;

namespace TestApp.simulation.dynamics.constraint.configurationtarget.region1d
{
	public class State1D_Linear : State1D, Region1D
	{
		double targ;
		
		public State1D_Linear( double val )
		{
			targ = val;
		}

		public double GetMassBias()
		{
			return 1.0;
		}
		
		public double GetDeltaTo( double cur )
		{
			return cur-targ;
		}
		
		public double GetState()
		{
			return targ;
		}
		
		public void SetState( double val )
		{
			targ = val;
		}
		
		public void MoveState( double d )
		{
			targ+= d;
		}
		
		public void ProjectState( double d )
		{
			targ+=d;
		}
		
		public void Draw( SimpleRenderer rend, ConfigurationOfDOF bodies )
		{
			bodies.DrawLimit( rend, targ, 0 );
		}
	}
	
	public class State1D_Angular : State1D, Region1D
	{
		double targ;
		
		public State1D_Angular( double val )
		{
			targ = mathutils.WrapAngle_Pos(val);
		}

		public double GetMassBias()
		{
			// Degrees per radian, about 57.3, used as the angular mass bias; the linear mass bias
			// is 1.
			return 180.0/System.Math.PI;
		}
		
		public double GetDeltaTo( double cur )
		{
			return mathutils.WrapAngle_Shortest( cur-targ );
		}
		
		public double GetState()
		{
			return targ;
		}
		
		public void SetState( double val )
		{
			targ = mathutils.WrapAngle_Pos(val);
		}
		
		public void MoveState( double d )
		{
			targ = mathutils.WrapAngle_Pos( targ+d );
		}
		
		public void ProjectState( double d )
		{
			// ProjectState treats d as degrees and converts it to radians, whereas MoveState adds
			// d as it is.
			double t = targ + mathutils.DegToRad(d);
			targ = mathutils.WrapAngle_Pos( t );
		}
		
		public void Draw( SimpleRenderer rend, ConfigurationOfDOF bodies )
		{
			bodies.DrawLimit( rend, targ, 0 );
		}
	}
}
