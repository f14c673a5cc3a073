/*
 * Makes a small circular body behave as a character by casting a thick ray from its centre along
 * raydir on each Tick. From the result it adds transient motor constraints to the dynamics system.
 * A hit while not jumping lands the body, holds it near rest_normal_dist above the hit with a
 * hover motor and turns it with the arrow keys, or starts a jump on C. A miss marks the body
 * airborne, and then only its turning is driven. Fresh constraints are built on every Tick call,
 * and Draw shows the state, the ray and two debug height markers.
 */
using System.Collections.Generic;
using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation;
using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.dynamics.constraint.configurationofdof;

namespace TestApp.temp
{
	public class TestCharacterControllerG : TestCharacterController
	{
		/* Raycast controller. */
		
		const int KEY_C = 67;
		const int KEY_LEFT = 37;
		const int KEY_RIGHT = 39;
		
		/// <summary>
		/// The character's body, made in the constructor as a dynamic stick body of mass 100 whose
		/// shape carries only a circle of core_radius.
		/// </summary>
		Body bod;
		double core_radius;
		
		/// <summary>
		/// The root DOF passed in. It is the axis frame of every axial configuration, and it is
		/// also the second DOF when there is no ground.
		/// </summary>
		DOF worldframe;
		
		/// <summary>
		/// Equal to max_normal_dist (24), so anything farther along the ray counts as no hit.
		/// </summary>
		double raylen;
		double raythickness;
		vec2 raydir;
		/// <summary>
		/// Fraction of raylen at which the last hit lay, or 1.0 when nothing was hit; only Draw
		/// reads it.
		/// </summary>
		double debug_ray_q;
		
		double max_normal_dist;
		/// <summary>
		/// Hover height that the ground motor aims for: 0.8 × 24 = 19.2.
		/// </summary>
		double rest_normal_dist;
		
		
		/// <summary>
		/// Upper and lower bounds, 1 and 0, handed to the hover motor.
		/// </summary>
		double motorlimit_pos;
		double motorlimit_neg;
		
		/// <summary>
		/// Starts as InAir. Tick moves it to OnGround on a hit, to Jumping on C, and back to InAir
		/// on any miss.
		/// </summary>
		CharacterStatesG currentState;
		
		/// <summary>
		/// Added to the current axial state to give each jump motor's target.
		/// </summary>
		double jumpVel;
		
		/// <summary>
		/// Two markers: index 1 tracks the smallest src.y − max_normal_dist while airborne, and
		/// index 0 takes a copy of it on landing.
		/// </summary>
		List<vec2> debug_posList;
	
		public TestCharacterControllerG(
			Metaphysics sim, 
			vec2 pos, 
			DOF rootDOF)
		{
			this.core_radius = 3.0;
			
			this.max_normal_dist = 24.0;
			this.rest_normal_dist = max_normal_dist * 0.8;
			
			this.motorlimit_pos = 1.0;
			this.motorlimit_neg = 0.0;
			
			this.worldframe = rootDOF;
			
			var verts = new List<vec2>();
			
			// Starts with no vertices, and the circle added next is the only geometry given to it
			// here.
			var col = new CollisionPolygon(verts, 0.0);
			
			col.AddCircle(new vec2(0.0, 0.0), core_radius);
			
			bod = sim.MakeAndAddDynamicStickBody(100.0, col, pos.x, pos.y, 1.0, false);
			
			this.raylen = max_normal_dist;
			this.raythickness = core_radius * 0.8;
			
			this.raydir = new vec2(0.0, 1.0);
			
			this.debug_ray_q = 1.0;
			
			this.currentState = CharacterStatesG.InAir;
			
			this.jumpVel = 4.0;
			
			this.debug_posList = new List<vec2>();
			// Both entries must exist, because Tick and Draw index 0 and 1 directly.
			debug_posList.Add(new vec2(0.0, 0.0));
			debug_posList.Add(new vec2(0.0, 0.0));
		}
		
		public void Tick(Metaphysics sim, SimpleInput input)
		{
			var cs = sim.GetCollisionSystem();
			var ds = sim.GetDynamicsSystem();
			
			var dof = bod.GetDOF();
			
			// The ray starts at the DOF's current centre, taken from GetPos rather than the
			// _Solver variant.
			var src = dof.GetPos();
			
			var bodygroup = bod.GetCollisionShape().GetCollisionGroup();
			
			var raydirLen = raydir.Clone();
			// With the defaults raydirLen is (0,24), so the ray runs from src to src + (0,24).
			raydirLen.Scale(raylen);
			
			// Passes the body's own collision group. The query is null when nothing is hit within
			// raythickness of the ray.
			var query = cs.RayQuery_FirstIntersection(
				bodygroup,
				src.x, src.y, src.x + raydirLen.x, src.y + raydirLen.y,
				raythickness);
			
			// Runs on every Tick while Jumping, whether or not the ray hits. It pushes along axis
			// (0,-1) against worldframe toward the current state plus jumpVel, with bounds 0 to
			// 9999.
			if(currentState == CharacterStatesG.Jumping)
			{
				var ddp = dof.TransformPosition_BoneToSolver(0.0, 0.0);
				
				// motor to push core away from floor
				var attachC = new ConfigurationOfDOF_Axial(dof, worldframe, worldframe, ddp.x, ddp.y, 0.0, 0.0, 0.0, -1.0);
				var fromC = attachC.CalcCurrentState();
				var toC = fromC + jumpVel;
				
				var c = new Constraint_PairDOF_Motor(attachC, toC, 0.0, 9999.0);
				
				ds.AddTransientConstraint(c);
			}
			
			if(query != null) 
			{
				// A hit while Jumping does nothing more here, so a jump lasts until a Tick whose
				// ray misses.
				if(currentState != CharacterStatesG.Jumping)
				{
					// if InAir...
					if(currentState == CharacterStatesG.InAir)
					{
						currentState = CharacterStatesG.OnGround;
						
						// On landing, the airborne marker is kept in index 0.
						debug_posList[0].Copy(debug_posList[1]);
					}
					
					var groundBod = query.GetBody();
					var dof_ground = groundBod.GetDOF();
					
					var ray_param = query.GetRayParameter();
					
					debug_ray_q = ray_param;
					
					// constrain core to be fixed distance from contact point
					var contact = raydirLen.Clone();
					// Moves past the hit by raythickness; for example, ray_param 0.5 gives 0.5 +
					// 2.4/24 = 0.6, so the contact lies at (0,14.4) from src.
					contact.Scale((ray_param + raythickness/raylen));
					
					var contactpoint = src.Plus(contact);
					
					var ddp = dof.TransformPosition_BoneToSolver(0.0, 0.0);
					// Ground anchor in the ground DOF's local coordinates, taken from current
					// rather than solver positions.
					var gdp = dof_ground.GlobalToLocal(contactpoint.x, contactpoint.y);
				
					var attachC = new ConfigurationOfDOF_Axial(dof, dof_ground, worldframe, ddp.x, ddp.y, gdp.x, gdp.y, 0.0, -1.0);
					
					// JUMP
					if(input.IsKeyPressed(KEY_C))
					{
						var fromC = attachC.CalcCurrentState();
						var toC = fromC + jumpVel;
						
						var c = new Constraint_PairDOF_Motor(attachC, toC, 0.0, 9999.0);
						
						ds.AddTransientConstraint(c);
						
						// From the next Tick, the Jumping branch above keeps adding the jump
						// motor. Setting y to 10000 makes the first airborne Tick overwrite this
						// marker.
						currentState = CharacterStatesG.Jumping;
						debug_posList[1].y = 10000.0;
					}
					else
					{
						var fromC = attachC.CalcCurrentState();
						
						// Closes a fifth of the gap each Tick; for example, fromC 14.2 gives (19.2
						// − 14.2) × 0.2 = 1, so the target is 15.2.
						var distFromCenterToGround = rest_normal_dist - fromC;
						distFromCenterToGround *= 0.2;
						var toC = fromC + distFromCenterToGround;
						
						// No hover motor is added once fromC reaches rest_normal_dist, so its
						// target is never below the current state.
						if(distFromCenterToGround > 0.0)
						{
							var motor = new Constraint_PairDOF_Motor(attachC, toC, motorlimit_neg, motorlimit_pos);
							
							ds.AddTransientConstraint(motor);
						}
						
						// constrain core to be at same angle as ground
						var angC = new ConfigurationOfDOF_Axial(dof, dof_ground, worldframe, ddp.x, ddp.y, gdp.x, gdp.y, 1.0, 0.0);
						
						var motor_deltaAng = 0.0;
						var motor_rotSpeed = 3.0;
						var motor_rotStrength = 0.3;
						
						// LEFT wins when both keys are held, because of the else-if.
						if(input.IsKeyDown(KEY_LEFT))
						{
							motor_deltaAng -= motor_rotSpeed;
						}
						else if(input.IsKeyDown(KEY_RIGHT))
						{
							motor_deltaAng += motor_rotSpeed;
						}
						
						var fromAngle = angC.CalcCurrentState();
						
						// The target is the current angle state moved by −3, 0 or +3, with bounds
						// ±0.3.
						var motor_ang = new Constraint_PairDOF_Motor(angC, motor_deltaAng + fromAngle, -motor_rotStrength, motor_rotStrength);
						
						ds.AddTransientConstraint(motor_ang);
					}
				}
			} 
			else 
			{
				debug_ray_q = 1.0;
				// A miss also ends a jump.
				currentState = CharacterStatesG.InAir;
				
				// Keeps the smallest src.y − 24 seen. After a jump, the stored 10000 makes the
				// first airborne Tick reset it for any src.y below 10024.
				if(debug_posList[1].y > src.y - max_normal_dist)
				{
					debug_posList[1].Copy(src);
					debug_posList[1].y -= max_normal_dist;
				}
				
				var ddp = dof.TransformPosition_BoneToSolver(0.0, 0.0);
				
				// constrain angle to be 0
				var angC = new ConfigurationOfDOF_Axial(dof, worldframe, worldframe, ddp.x, ddp.y, 0.0, 0.0, 1.0, 0.0);
				
				var motor_deltaAng = 0.0;
				var motor_rotSpeed = 3.0;
				var motor_rotStrength = 0.2;
				
				if(input.IsKeyDown(KEY_LEFT))
				{
					motor_deltaAng -= motor_rotSpeed;
				}
				else if(input.IsKeyDown(KEY_RIGHT))
				{
					motor_deltaAng += motor_rotSpeed;
				}
				
				var fromAngle = angC.CalcCurrentState();
				
				// Same turning scheme as on the ground, but with bounds ±0.2.
				var motor_ang = new Constraint_PairDOF_Motor(angC, motor_deltaAng + fromAngle, -motor_rotStrength, motor_rotStrength);
				
				ds.AddTransientConstraint(motor_ang);
			}
		}
		
		public void Draw(SimpleRenderer rend)
		{
			var pos = bod.GetDOF().GetPos();
			
			// Cross size and colour show the state: size 2 on ground, 16 while jumping and 3 in
			// air.
			if(currentState == CharacterStatesG.OnGround)
			{
				rend.SetStyle(1.0, 0, 0, 0, 1.0);
				rend.DrawCross(pos.x, pos.y, 2.0);
			} 
			else if(currentState == CharacterStatesG.Jumping)
			{
				rend.SetStyle(4.0, 255, 255, 255, 1.0);
				rend.DrawCross(pos.x, pos.y, 16.0);
			}
			else if(currentState == CharacterStatesG.InAir)
			{
				rend.SetStyle(2.0, 136, 34, 34, 1.0);
				rend.DrawCross(pos.x, pos.y, 3.0);
			}
			
			rend.DrawCircle(pos.x, pos.y, core_radius);
			
			rend.SetStyle(1.0, 0, 0, 0, 1.0);
			// Marker 0 is drawn 8 units wide and marker 1 is drawn 4 units wide.
			rend.DrawLine(debug_posList[0].x - 4.0, debug_posList[0].y, 
						  debug_posList[0].x + 4.0, debug_posList[0].y);
			
			rend.DrawLine(debug_posList[1].x - 2.0, debug_posList[1].y, 
						  debug_posList[1].x + 2.0, debug_posList[1].y);
			
			var dir = raydir.Clone();
			// The ray ends at the last hit fraction of its length, or at its full length after a
			// miss.
			dir.Scale(raylen * debug_ray_q);
			var perddp = pos.Plus(dir);
			
			rend.SetStyle(1.0, 0, 0, 0, 0.3);
			rend.DrawCircle(perddp.x, perddp.y, raythickness);
			
			rend.DrawLine(pos.x, pos.y, perddp.x, perddp.y);
			
			rend.SetStyle(1.0, 0, 0, 0, 0.1);
			// Faint circles at the hover distance (19.2) and the ray length (24).
			rend.DrawCircle(pos.x, pos.y, rest_normal_dist);
			rend.DrawCircle(pos.x, pos.y, max_normal_dist);
		}
	}
}
