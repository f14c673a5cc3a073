/*
 * Drives a circular dynamic body as a character by adding transient motor constraints to the
 * solver each Tick. Tick casts a thick ray of length max_normal_dist from the body along raydir. A
 * hit sets OnGround unless the state is Jumping, then adds either a jump motor (when C is pressed)
 * or a one-way hold toward rest_normal_dist plus a run-speed motor. A miss sets InAir and adds
 * only an air-speed motor. Jumping ends only when the ray misses, and while it lasts a jump motor
 * is added every tick. Draw shows the state, the ray and the debug markers.
 */
using System;
using System.Collections.Generic;

using TestApp.math;

using TestApp.simulation;
using TestApp.simulation.collision;
using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.collision.queryresults;

using TestApp.simulation.dynamics;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.constraint.configurationtarget;
using TestApp.simulation.dynamics.dof;

using TestApp.simpleFramework;

namespace TestApp.temp {
	public class TestCharacterControllerI : TestCharacterController {

        Body bod;

        double core_radius;

        DOF worldframe;

        double raylen;
        double raythickness;
        vec2 raydir;

        /// <summary>
        /// Fraction of the ray reached by the last hit, set to 1 on a miss; only Draw reads it.
        /// </summary>
        double debug_ray_q;

        double max_normal_dist;
        /// <summary>
        /// Set to 80% of max_normal_dist in the constructor, giving 19.2 for a max of 24.
        /// </summary>
        double rest_normal_dist;

        /// <summary>
        /// Force limits for the ground hold motor: 0 to 1, so it can push in only one direction.
        /// </summary>
        double motorlimit_pos;
        double motorlimit_neg;

        CharacterStatesI currentState;

        double jumpVel;

        /// <summary>
        /// Two markers drawn as short horizontal lines. Index 0 receives a copy of index 1 on
        /// landing. While airborne, index 1 keeps the smallest y reached by the body's y minus
        /// max_normal_dist.
        /// </summary>
        List<vec2> debug_posList;

        double runspeed_max;
        /// <summary>
        /// Kept within −1 to 1 as a fraction of runspeed_max.
        /// </summary>
        double runspeed_current_normalized;
        double runspeed_increase;
        double runspeed_decrease_passive;
        double runspeed_decrease_active;

        double airspeed_max;
        double airspeed_current_normalized;
        double airspeed_increase;
        double airspeed_decrease;


		public TestCharacterControllerI( Metaphysics sim, vec2 pos, DOF rootDOF ) {
            this.core_radius = 3.0f;

            this.max_normal_dist = 24.0f;
            this.rest_normal_dist = max_normal_dist * 0.8f;

            this.motorlimit_pos = 1f;
            this.motorlimit_neg = 0f;

            this.worldframe = rootDOF;

            List<vec2> plist = new List<vec2>();

            CollisionPolygon cpoly = new CollisionPolygon( plist, 0f );

            cpoly.AddCircle( new vec2(0.0f, 0.0f ), this.core_radius );

            this.bod = sim.MakeAndAddDynamicStickBody( 100.0, cpoly, pos.x, pos.y, 1.0f, false );

            this.raylen = this.max_normal_dist;
            // 0.8 of the 3.0 core radius gives a ray 2.4 thick.
            this.raythickness = this.core_radius * 0.8f;

            this.raydir = new vec2( 0f, 1f );

            this.debug_ray_q = 1.0f;

            this.currentState = CharacterStatesI.InAir;

            this.jumpVel = 4.0f;

            this.debug_posList = new List<vec2>();
            this.debug_posList.Add( new vec2( 0f, 0f ) );
            this.debug_posList.Add( new vec2( 0f, 0f ) );

            this.runspeed_max = 3.0f;
            this.runspeed_current_normalized = 0.0f;
            this.runspeed_increase = 0.05f;
            this.runspeed_decrease_passive = this.runspeed_increase;
            // Reversing direction changes speed by 0.1 per tick, twice the 0.05 used for speeding
            // up or passive decay.
            this.runspeed_decrease_active = this.runspeed_increase * 2;

            this.airspeed_max = 3.0f;
            this.airspeed_current_normalized = 0.0f;
            this.airspeed_increase = 0.035f;
            // Reversal in air uses runspeed_increase (0.05), which is larger than the 0.035 used
            // for speeding up in air.
            this.airspeed_decrease = this.runspeed_increase;
        }

		public void Tick( Metaphysics sim, SimpleInput input ) {
            

            CollisionSystem collSys = sim.GetCollisionSystem();

            DynamicsSystem solver = sim.GetDynamicsSystem();

            DOF chardof = this.bod.GetDOF();
            vec2 cpos = chardof.GetPos();

            uint charCollGroup = this.bod.GetCollisionShape().GetCollisionGroup();

            vec2 rayscaled = this.raydir.Clone();
            rayscaled.Scale( this.raylen );

            QueryResult_Ray res = collSys.RayQuery_FirstIntersection( charCollGroup, cpos.x, cpos.y, cpos.x + rayscaled.x, 
                                                                      cpos.y + rayscaled.y, this.raythickness );

            // Every tick in Jumping adds a motor along axis (0,−1) in the world frame, targeting 4
            // units beyond the current state. Its limits are 0 to 9999, so it can only push one
            // way.
            if( this.currentState == CharacterStatesI.Jumping ) {

                vec2 boneZeroGlobal = chardof.TransformPosition_BoneToSolver( 0f, 0f );

                ConfigurationOfDOF_Axial curRelConfig =
                    new ConfigurationOfDOF_Axial( chardof, this.worldframe, this.worldframe, boneZeroGlobal.x, boneZeroGlobal.y,
                                                    0.0f, 0.0f, 0.0f, -1f );

                double targetpos = curRelConfig.CalcCurrentState() + jumpVel;
                Constraint_PairDOF_Motor motorConstraint = new Constraint_PairDOF_Motor( curRelConfig, targetpos, 
                                                                             0f, 9999f );

                solver.AddTransientConstraint( motorConstraint );
            }

            if( res != null ) {
                
                if( this.currentState == CharacterStatesI.Jumping ) {
                    // do nothing, we are still jumping
                }
                else {
                    if( this.currentState == CharacterStatesI.InAir ) {
                        this.currentState = CharacterStatesI.OnGround;
                        // On landing, the lowest airborne marker is saved into index 0.
                        this.debug_posList[0].Copy( this.debug_posList[1] );
                    }

                    // the fact that it's at all above 'rayparam == 1.0f' metric 
                    // implies that the ray penetrated w/in the character's min_normal_dist threshold
                    Body collbod = res.GetBody();
                    DOF colldof = collbod.GetDOF();

                    double rayparam = res.GetRayParameter();

                    this.debug_ray_q = rayparam;

                    vec2 absoluteRay = rayscaled.Clone();
                    // The ray parameter is extended by the ray's thickness as a fraction of its
                    // length. Example: rayparam 0.5 with thickness 2.4 and length 24 gives scale
                    // 0.6, a 14.4-unit offset.
                    absoluteRay.Scale( rayparam + (raythickness / raylen) );

                    vec2 rayisect = cpos.Plus( absoluteRay );

                    // compute constraints

                    vec2 boneZeroGlobal = chardof.TransformPosition_BoneToSolver( 0f, 0f );
                    // The hit point is stored in the ground body's local frame, so the constraint
                    // follows that body as it moves.
                    vec2 rayisect_relative = colldof.GlobalToLocal( rayisect.x, rayisect.y );

                    ConfigurationOfDOF_Axial curConfig_antipenetration =
                        new ConfigurationOfDOF_Axial( chardof, colldof, this.worldframe, boneZeroGlobal.x, boneZeroGlobal.y,
                                                    rayisect_relative.x, rayisect_relative.y, 0.0f, -1f );

                    if( input.IsKeyPressed( SimpleInput.VK_C ) ) {
                        double targetpos = curConfig_antipenetration.CalcCurrentState() + jumpVel;
                        Constraint_PairDOF_Motor motorConstraint = new Constraint_PairDOF_Motor( curConfig_antipenetration, targetpos,
                                                                                     0f, 9999f );

                        solver.AddTransientConstraint( motorConstraint );

                        this.currentState = CharacterStatesI.Jumping;

                        // Moves marker 1 far up so that the first airborne tick resets it to the
                        // body's current height minus max_normal_dist.
                        this.debug_posList[1].y = 10000.0f;
                    }
                    else {
                        // position control
                        double curpos = curConfig_antipenetration.CalcCurrentState();

                        // A soft spring. Example: rest 19.2 and curpos 14.2 give a difference of
                        // 5, times 0.2 is 1, so the target is 15.2. The motor is added only when
                        // the difference is positive, so it pushes out toward rest and never pulls
                        // in.
                        double cur_normal_dist = this.rest_normal_dist - curpos;
                        cur_normal_dist *= 0.2f; // NOTE: wussy spring constant

                        double targetpos = curpos + cur_normal_dist;
                        
                        if( cur_normal_dist > 0f ) {
                            Constraint_PairDOF_Motor motorConstraint = new Constraint_PairDOF_Motor( curConfig_antipenetration, targetpos,
                                                                                     this.motorlimit_neg, this.motorlimit_pos );
                            solver.AddTransientConstraint( motorConstraint );
                        }
                    
                        // velocity control
                        ConfigurationOfDOF_Axial curConfig_runSpeed =
                            new ConfigurationOfDOF_Axial( chardof, colldof, this.worldframe, boneZeroGlobal.x, boneZeroGlobal.y,
                                                        rayisect_relative.x, rayisect_relative.y, 1f, 0.0f );

                        vec2 cvel = chardof.GetPos_Vel();
                        double xvel = cvel.x;

                        // Seeded from the actual x velocity so that input ramps from the current
                        // motion. Example: xvel 1.5 / 3 gives 0.5, which is then clamped to ±1.
                        this.runspeed_current_normalized = xvel / this.runspeed_max;
                        this.runspeed_current_normalized = Math.Min( 1f, Math.Max( -1f, this.runspeed_current_normalized ) );

                        CalcRunSpeed( input );

                        double motorlim = 1.0;
                        double target = runspeed_current_normalized * runspeed_max;
                        curpos = curConfig_runSpeed.CalcCurrentState();
                        // The target is set relative to the current state, so the motor asks for
                        // target units of motion along (1,0) this step, with force limited to ±1.
                        Constraint_PairDOF_Motor motorConstraint_runSpeed = new Constraint_PairDOF_Motor( curConfig_runSpeed, target + curpos,
                                                                                -motorlim, motorlim );
                        solver.AddTransientConstraint( motorConstraint_runSpeed );
                    }
                }
            }
            else {
                this.debug_ray_q = 1.0f;

                this.currentState = CharacterStatesI.InAir;

                // Keeps the smaller y, so marker 1 records the lowest point reached below the body
                // while in air.
                if( this.debug_posList[1].y > cpos.y - this.max_normal_dist ) {
                    this.debug_posList[1].Copy( cpos );
                    this.debug_posList[1].y -= this.max_normal_dist;
                }


                vec2 boneZeroGlobal = chardof.TransformPosition_BoneToSolver( 0f, 0f );

                // Airborne, the world frame stands in for both bodies, so the speed is measured
                // against the world alone.
                ConfigurationOfDOF_Axial curConfig_runSpeed =
                    new ConfigurationOfDOF_Axial( chardof, this.worldframe, this.worldframe, boneZeroGlobal.x, boneZeroGlobal.y,
                                                0.0f, 0.0f, 1f, 0.0f );

                vec2 cvel = chardof.GetPos_Vel();
                double xvel = cvel.x;

                this.airspeed_current_normalized = xvel / this.airspeed_max;
                this.airspeed_current_normalized = Math.Min( 1f, Math.Max( -1f, this.airspeed_current_normalized ) );

                CalcAirSpeed( input );

                double motorlim = 1.0f;
                double target = airspeed_current_normalized * airspeed_max;
                double curpos = curConfig_runSpeed.CalcCurrentState();
                Constraint_PairDOF_Motor motorConstraint_runSpeed = new Constraint_PairDOF_Motor( curConfig_runSpeed, target + curpos,
                                                                        -motorlim, motorlim );
                solver.AddTransientConstraint( motorConstraint_runSpeed );
            }
		}

        /// <summary>
        /// Holding both left and right cancels to dir 0, which decays passively. Example: at 0.5
        /// with left held, dir×speed&lt;0 so speed becomes 0.4. With no key, any value within 0.05
        /// of zero snaps to 0.
        /// </summary>
        void CalcRunSpeed( SimpleInput input ) {
            double dir = 0f;
            if( input.IsKeyDown( SimpleInput.VK_LEFT ) ) {
                dir -= 1f;
            }
            if( input.IsKeyDown( SimpleInput.VK_RIGHT ) ) {
                dir += 1f;
            }

            if( dir != 0.0f ) {
                if( dir * this.runspeed_current_normalized < 0f ) {
                    this.runspeed_current_normalized += dir * this.runspeed_decrease_active;
                }
                else {
                    this.runspeed_current_normalized += dir * this.runspeed_increase;
                }
            }
            else {
                if( Math.Abs( this.runspeed_current_normalized ) <= this.runspeed_decrease_passive ) {
                    this.runspeed_current_normalized = 0.0f;
                }
                else {
                    if( this.runspeed_current_normalized < 0.0f ) {
                        this.runspeed_current_normalized += this.runspeed_decrease_passive;
                    }
                    else {
                        this.runspeed_current_normalized -= this.runspeed_decrease_passive;
                    }
                }
            }

            this.runspeed_current_normalized = Math.Min( 1f, Math.Max( -1f, this.runspeed_current_normalized ) );
        }

        /// <summary>
        /// There is no passive decay here: with no key held, the value seeded from the body's
        /// velocity passes through unchanged.
        /// </summary>
        void CalcAirSpeed( SimpleInput input ) {
            double dir = 0f;
            if( input.IsKeyDown( SimpleInput.VK_LEFT ) ) {
                dir -= 1f;
            }
            if( input.IsKeyDown( SimpleInput.VK_RIGHT ) ) {
                dir += 1f;
            }

            if( dir != 0.0f ) {
                if( dir * this.airspeed_current_normalized < 0f ) {
                    this.airspeed_current_normalized += dir * this.airspeed_decrease;
                }
                else {
                    this.airspeed_current_normalized += dir * this.airspeed_increase;
                }
            }

            this.airspeed_current_normalized = Math.Min( 1f, Math.Max( -1f, this.airspeed_current_normalized ) );
        }

		public void Draw( SimpleRenderer rend ) {
            vec2 bodpos = this.bod.GetDOF().GetPos();

            // Each state draws a different cross. The two non-jumping states also print their
            // normalised speed.
            if( this.currentState == CharacterStatesI.OnGround ) {
                rend.SetStyle( 1.0f, 0, 0, 0, 1.0f );
                rend.DrawString( bodpos.x + 3, bodpos.y - 16, "vel: " + this.runspeed_current_normalized );

                rend.SetStyle( 1.0f, 0, 0, 0, 1.0f );
                rend.DrawCross( bodpos.x, bodpos.y, 2.0 );
            }
            else if( this.currentState == CharacterStatesI.Jumping ) {
                rend.SetStyle( 4.0f, 255, 255, 255, 1.0f );
                rend.DrawCross( bodpos.x, bodpos.y, 16.0 );
            }
            else if( this.currentState == CharacterStatesI.InAir ) {
                rend.SetStyle( 1.0f, 0, 0, 0, 1.0f );
                rend.DrawString( bodpos.x + 3, bodpos.y - 16, "vel: " + this.airspeed_current_normalized );

                rend.SetStyle( 2.0f, 136, 34, 34, 1.0f );
                rend.DrawCross( bodpos.x, bodpos.y, 3.0 );
            }

            rend.DrawCircle( bodpos.x, bodpos.y, this.core_radius );


            rend.SetStyle( 1.0f, 0, 0, 0, 1.0f );
            rend.DrawLine( this.debug_posList[0].x - 4f, this.debug_posList[0].y, this.debug_posList[0].x + 4f, this.debug_posList[0].y );
            rend.DrawLine( this.debug_posList[1].x - 2f, this.debug_posList[1].y, this.debug_posList[1].x + 2f, this.debug_posList[1].y );


            // ray collision query visualization

            vec2 rayOffset = this.raydir.Clone();
            // Shortened to the hit fraction; on a miss, debug_ray_q is 1 and the full ray length
            // is drawn.
            rayOffset.Scale( this.raylen * this.debug_ray_q );

            vec2 rayEndpt = bodpos.Plus( rayOffset );

            rend.SetStyle( 1.0f, 0, 0, 0, 0.3f );
            rend.DrawCircle( rayEndpt.x, rayEndpt.y, this.raythickness );

            rend.DrawLine( bodpos.x, bodpos.y, rayEndpt.x, rayEndpt.y );

            rend.SetStyle( 1.0f, 0, 0, 0, 0.1 );
            // Faint rings show the rest and max normal distances around the body.
            rend.DrawCircle( bodpos.x, bodpos.y, this.rest_normal_dist );
            rend.DrawCircle( bodpos.x, bodpos.y, this.max_normal_dist );
        }
	}
}
