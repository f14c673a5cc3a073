/*
 * Test character built from one circular dynamic body. Each Tick it casts a thick ray of length
 * max_normal_dist along raydir from the body's centre. On a hit it adds two transient motors
 * between its DOF and the hit body's DOF, both Axial configurations referenced to worldframe. The
 * first, built with direction (0,-1), pushes the separation toward rest_normal_dist; the second,
 * built with (1,0), drives a sideways slide from the arrow keys. Draw shows the body, the ray cut
 * at its last hit, and the rest and max circles.
 */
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
	public class TestCharacterControllerB : TestCharacterController
	{
		Body bod;
		
		double core_radius;
		DOF worldframe;
		
		double raylen;
		double raythickness;
		vec2 raydir;
		
		double debug_ray_q;
		
		double max_normal_dist;
		double rest_normal_dist;
		
		//joint motor limits
		double motorlimit_pos;
		double motorlimit_neg;
		
		
		public TestCharacterControllerB( Metaphysics sim, vec2 pos, double r, DOF rootDOF )
		{
			core_radius = r;
			
			max_normal_dist = 64;
			// Rest separation is 60% of the search range: 64*0.6 = 38.4.
			rest_normal_dist = max_normal_dist*0.6;
			
			//----------------------------------
			//joints
			motorlimit_pos = 1.0;
			motorlimit_neg = 0.0;
			
			worldframe = rootDOF;
			
			List<vec2> hull = new List<vec2>();
			CollisionPolygon bodshape = new CollisionPolygon( hull, 0.0 );

			bodshape.AddCircle( new vec2(), r );

			bod = sim.MakeAndAddDynamicStickBody( 100.0, bodshape, pos.x, pos.y, 1.0, false );
			
			raylen = max_normal_dist;
			// Ray radius is 80% of the body radius; for example, r=10 gives 8.
			raythickness = core_radius*0.8;
			raydir = new vec2( 0, 1 );
			
			debug_ray_q = 1.0;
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
			
			//hit test distance joint
			vec2 to = raydir.Clone();
			to.Scale( raylen );
			QueryResult_Ray result = col.RayQuery_FirstIntersection( grp, bod_pos.x, bod_pos.y, bod_pos.x+to.x, bod_pos.y+to.y, raythickness );
			
			if( result != null )
			{
				Body r_bod = result.GetBody();
				DOF r_dof = r_bod.GetDOF();
				
				//compute external point from ray being thick
				double r_q = result.GetRayParameter();
				debug_ray_q = r_q;
				
				vec2 d = to.Clone();
				// The hit point is pushed past q by the ray radius, because the thick ray stops
				// that far short of the surface. For example, with raylen 64, thickness 8 and q
				// 0.5, the scale is 0.5+0.125 = 0.625, so the point is 40 units along the ray.
				d.Scale( r_q + raythickness / raylen );
				vec2 r_pos = bod_pos.Plus( d );
				
				vec2 a_pos = dof.TransformPosition_BoneToSolver( 0, 0 );	//skeleton space
				// The hit point is expressed in the hit body's local frame, while a_pos is this
				// body's own origin.
				vec2 b_pos = r_dof.GlobalToLocal( r_pos.x, r_pos.y );		//skeleton space
				ConfigurationOfDOF_Axial normal = new ConfigurationOfDOF_Axial( dof, r_dof, worldframe, a_pos.x, a_pos.y, b_pos.x, b_pos.y, 0.0, -1.0 );
				{
					double cur = normal.CalcCurrentState();
					double error = rest_normal_dist-cur;
					// Only 5% of the gap is requested each tick; for example, cur 30 and rest 38.4
					// give error 0.42 and target 30.42.
					error *= 0.05;
					double targ = (cur+error);
					
					// The motor is added only while the current state is below rest_normal_dist,
					// and each solve's correction is clamped to [0,1], so it never pulls toward
					// the surface.
					if( error > 0 )
					{
						Constraint_PairDOF_Motor dist = new Constraint_PairDOF_Motor( normal, targ, motorlimit_neg, motorlimit_pos );
						dyn.AddTransientConstraint( dist );
					}
				}
				
				//axialslide			
				ConfigurationOfDOF_Axial axisslide = new ConfigurationOfDOF_Axial( dof, r_dof, worldframe, a_pos.x, a_pos.y, b_pos.x, b_pos.y, 1.0, 0 );
				{
					double motor_speed = 0;
					const double worldspace_stop_scale = 3;
					const double altitude_theta = 0.5;
					if( input.IsKeyDown(SimpleInput.VK_LEFT) ) //left arrow
					{
						motor_speed -= worldspace_stop_scale;
					} else if( input.IsKeyDown(SimpleInput.VK_RIGHT) ) //right arrow
					{
						motor_speed += worldspace_stop_scale;
					}

					double axisslide_cur = axisslide.CalcCurrentState();
					// The target is the current slide plus or minus 3 from the arrow keys; with no
					// key held the target equals the current slide. The correction is clamped to
					// plus or minus 0.5.
					Constraint_PairDOF_Motor ang = new Constraint_PairDOF_Motor( axisslide, axisslide_cur+motor_speed, -altitude_theta, altitude_theta );
					dyn.AddTransientConstraint( ang );
				}
			} else
			{
				// No hit: the drawn ray returns to full length.
				debug_ray_q = 1.0;
			}
		}
		public void Draw( SimpleRenderer rend )
		{
			vec2 pos = bod.GetDOF().GetPos();
			
			rend.SetStyle( 1.0, 0, 0, 0, 1.0 );
			rend.DrawCross( pos.x, pos.y, 2.0 );
			rend.DrawCircle( pos.x, pos.y, core_radius );
			
			vec2 to = raydir.Clone();
			to.Scale( raylen*debug_ray_q );
			vec2 to_g = pos.Plus( to );
			
			rend.SetStyle( 1.0, 0, 0, 0, 0.3 );
			rend.DrawCircle( to_g.x, to_g.y, raythickness );
			rend.DrawLine( pos.x, pos.y, to_g.x, to_g.y );
			
			//normal search
			rend.SetStyle( 1.0, 0, 0, 0, 0.1 );
			rend.DrawCircle( pos.x, pos.y, rest_normal_dist );
			rend.DrawCircle( pos.x, pos.y, max_normal_dist );
		}
	}
}
