/*
 * Variant test character that, instead of casting a ray, queries every closest point within
 * max_normal_dist of its circular body each Tick. For each result it first builds a
 * directed-distance motor from the contact toward the body's centre, added only when the distance
 * is below rest_normal_dist. A second pass over the same results adds an axial slide motor driven
 * by the arrow keys. The slide limit grows with how far the contact lies along +y from the body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestApp.simpleFramework;
using TestApp.math;

using TestApp.simulation;
using TestApp.simulation.collision;
using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.dynamics;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.collision.queryresults;

using TestApp.simulation.dynamics.constraint.configurationofdof;


namespace TestApp.temp
{
	public class TestCharacterControllerC : TestCharacterController
	{
		Body bod;
		
		double core_radius;
		DOF worldframe;
		
		double max_normal_dist;
		double rest_normal_dist;
		
		//joint motor limits
		double motorlimit_pos;
		double motorlimit_neg;
		
		public TestCharacterControllerC( Metaphysics sim, vec2 pos, double r, DOF rootDOF )
		{
			core_radius = r;
			
			max_normal_dist = 64;
			rest_normal_dist = max_normal_dist*0.6;
			
			//----------------------------------
			//joints
			motorlimit_pos = 0.5;
			motorlimit_neg = 0.0;
			
			worldframe = rootDOF;
			
			List<vec2> hull = new List<vec2>();
			CollisionPolygon bodshape = new CollisionPolygon( hull, 0.0 );

			bodshape.AddCircle( new vec2(), r );

			bod = sim.MakeAndAddDynamicStickBody( 100.0, bodshape, pos.x, pos.y, 1.0, false );
		}
		
		//interface Entity
		//-------------------
		public void Tick( Metaphysics sim, SimpleInput input )
		{
			CollisionSystem col = sim.GetCollisionSystem();
			DynamicsSystem dyn = sim.GetDynamicsSystem();
			
			DOF dof = bod.GetDOF();
			vec2 bod_pos = dof.GetPos();
			uint grp = bod.GetCollisionShape().GetCollisionGroup();
			
			//get closest points
			List<QueryResult_Point> results = col.ClosestPointQuery_List( grp, bod_pos.x, bod_pos.y, max_normal_dist );
			for( int i = 0; i < results.Count; ++i )
			{
				QueryResult_Point r = results[i];
				Body r_bod = r.GetBody();
				DOF r_dof = r_bod.GetDOF();
				
				vec2 r_pos = r.GetWorldspacePos();
				vec2 d = r_pos.To( bod_pos );
				// Unit direction from the contact to the body centre; it is expressed in the hit
				// body's local frame below.
				d.Normalize();
				
				vec2 a_pos = dof.TransformPosition_BoneToSolver( 0, 0 ); 
				
				vec2 b_pos = r_dof.GlobalToLocal( r_pos.x, r_pos.y );
				vec2 b_dir = r_dof.RotToLocal( d.x, d.y );
				
				ConfigurationOfDOF_Distance_Directed motor = new ConfigurationOfDOF_Distance_Directed( dof, r_dof, a_pos.x, a_pos.y, b_pos.x, b_pos.y, b_dir.x, b_dir.y );
				double cur = motor.CalcCurrentState();
				// 5% of the gap is requested per tick. For example, cur 20 gives error
				// (38.4-20)*0.05 = 0.92 and target 20.92, and each solve's correction is clamped
				// to [0, 0.5].
				double error = rest_normal_dist-cur;
				error *= 0.05;
				double targ = (cur+error);

				// Every contact under the rest distance gets its own push motor, so several
				// contacts each add one.
				if( error > 0 )
				{
					Constraint_PairDOF_Motor norm = new Constraint_PairDOF_Motor( motor, targ, motorlimit_neg, motorlimit_pos );
					dyn.AddTransientConstraint( norm );
				}
			}

			//angular correction
			for( int i = 0; i < results.Count; ++i )
			{
				QueryResult_Point r = results[i];
				Body r_bod = r.GetBody();
				DOF r_dof = r_bod.GetDOF();

				vec2 r_pos = r.GetWorldspacePos();
				vec2 a_pos = dof.TransformPosition_BoneToSolver( 0, 0 ); 
			
				vec2 b_pos = r_dof.GlobalToLocal( r_pos.x, r_pos.y );
				
				ConfigurationOfDOF_Axial axisslide = new ConfigurationOfDOF_Axial( dof, r_dof, worldframe, a_pos.x, a_pos.y, b_pos.x, b_pos.y, 1.0, 0.0 );
				vec2 d = bod_pos.To( r_pos );
				vec2 n = new vec2( 0, 1.0 );
				
				// The dot product with (0,1) is the y component of the contact offset; dividing by
				// its length gives the sine of its angle, clamped at 0 for contacts on the -y
				// side. For example, d (3,4) gives 4/5 = 0.8.
				double sin_theta = d.Dot(n);
				double sin_theta_abs = System.Math.Max(0, sin_theta)/ d.Len();
				
				double motor_speed = 0.0;
				const double worldspace_stop_scale = 3;
				// The slide limit scales with that sine: a contact straight along +y gives plus or
				// minus 0.1, and side or -y contacts give about 0, so the keys slide the body most
				// on +y contacts.
				double altitude_theta = sin_theta_abs * 0.1;
				
				if( input.IsKeyDown(SimpleInput.VK_LEFT) ) //left arrow
				{
					motor_speed -= worldspace_stop_scale;
				} else if( input.IsKeyDown(SimpleInput.VK_RIGHT) ) //right arrow
				{
					motor_speed += worldspace_stop_scale;
				}

				double axisslide_cur = axisslide.CalcCurrentState();
				// A slide motor is added for every contact each tick, even with no key held, and
				// its target is then the current slide.
				Constraint_PairDOF_Motor ang = new Constraint_PairDOF_Motor( axisslide, axisslide_cur+motor_speed, -altitude_theta, altitude_theta );
				dyn.AddTransientConstraint( ang );
			}
		}
		public void Draw( SimpleRenderer rend )
		{
			vec2 pos = bod.GetDOF().GetPos();
			
			rend.SetStyle( 1.0, 0, 0, 0, 1.0 );
			rend.DrawCross( pos.x, pos.y, 2.0 );
			rend.DrawCircle( pos.x, pos.y, core_radius );
			
			//normal search
			rend.SetStyle( 1.0, 0, 0, 0, 0.3 );
			// The inner circle is the rest distance and the outer circle is the query radius.
			rend.DrawCircle( pos.x, pos.y, rest_normal_dist );
			rend.SetStyle( 1.0, 0, 0, 0, 0.1 );
			rend.DrawCircle( pos.x, pos.y, max_normal_dist );
		}
	}
}
