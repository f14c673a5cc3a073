/*
 * Drives a circular character body each tick by adding transient motor constraints, chosen by a
 * state machine with the states InAir, OnGround and Jumping. Tick finds the closest point on the
 * inflated collision surface and casts a thick ray from the body along the reverse of that
 * direction. From the hit and the current state, it adds a jump motor, a height motor toward
 * rest_normal_dist, a sideways run motor, or a horizontal air motor. currentState, raydir and the
 * two normalized speeds carry over between ticks, and Draw shows them along with the debug markers
 * that Tick updates.
 */
namespace TestApp.temp
{
    using System;
    using System.Collections.Generic;
    using TestApp.simpleFramework;
    using TestApp.math;
    using TestApp.simulation;
    using TestApp.simulation.dynamics.body;
    using TestApp.simulation.dynamics.constraint;
    using TestApp.simulation.dynamics.constraint.configurationofdof;
    using TestApp.simulation.dynamics.dof;
    using TestApp.simulation.collision.collisionshape;
    using TestApp.simulation.collision.queryresults;


    public class TestCharacterControllerJ : TestCharacterController
    {
        private Body bod;
        
        private double core_radius;
        
        private DOF worldframe;
        
        
        private double raylen;
        private double raythickness;
        
        private vec2 raydir;
        private double debug_ray_q;
        
        private double max_normal_dist;
        private double rest_normal_dist;
        
        private double motorlimit_pos;
        private double motorlimit_neg;
        
        
        private CharacterStatesJ currentState;
        private double jumpVel;
        
        private List<vec2> debug_posList;
        private vec2 debug_closest_point;
        
        private double runspeed_max;
        private double runspeed_current_normalized;
        private double runspeed_increase;
        private double runspeed_decrease_passive;
        private double runspeed_decrease_active;
        
        private double airspeed_max;
        private double airspeed_current_normalized;
        private double airspeed_increase;
        private double airspeed_decrease;
        
        public TestCharacterControllerJ(Metaphysics sim, vec2 pos, DOF rootDOF)
        {
            core_radius = 3;

            // With core_radius 3 these come to 24 and 19.2: the range of the search and the ray,
            // and the distance the height motor pulls toward.
            max_normal_dist = core_radius * 8;
            rest_normal_dist = max_normal_dist * 0.8;
            // Passed to the height motor as the bounds (-motorlimit_neg, motorlimit_pos), that is
            // (-0.3, 1).
            motorlimit_pos = 1;
            motorlimit_neg = 0.3;
            
            worldframe = rootDOF;
            
            List<vec2> verts = new List<vec2>();
            // A polygon with no vertices that gets one circle, so the body collides as a circle of
            // radius 3.
            CollisionPolygon cp = new CollisionPolygon(verts, 0);
            cp.AddCircle(new vec2(0, 0), core_radius);
            
            bod = sim.MakeAndAddDynamicStickBody(100, cp, pos.x, pos.y, 1, false);

            raylen = max_normal_dist;
            // In Tick, the thickness of 2.4 is also added to the hit distance when placing the
            // contact point.
            raythickness = core_radius * 0.8;

            raydir = new vec2(0, 1);
            debug_ray_q = 1;

            currentState = CharacterStatesJ.InAir;
            jumpVel = 4;

            debug_posList = new List<vec2>();
            debug_posList.Add(new vec2(0, 0));
            debug_posList.Add(new vec2(0, 0));
            debug_closest_point = new vec2(0, 0);

            runspeed_max = 3;
            runspeed_current_normalized = 0;
            runspeed_increase = 0.05;
            // Per-tick steps on the normalized run speed: 0.05 to speed up or to coast down, and
            // 0.1 when driving against the motion.
            runspeed_decrease_passive = runspeed_increase;
            runspeed_decrease_active = runspeed_increase * 2;

            airspeed_max = 3;
            airspeed_current_normalized = 0;
            airspeed_increase = 0.035;
            // In the air, speeding up moves 0.035 per tick and steering against the motion moves
            // 0.05. There is no passive decay.
            airspeed_decrease = runspeed_increase;
        }
        
        public void Tick(Metaphysics sim, SimpleInput input)
        {
            var CS = sim.GetCollisionSystem();
            var DYN = sim.GetDynamicsSystem();
            
            var dof = bod.GetDOF();
            var p = dof.GetPos();
            uint coll_group = bod.GetCollisionShape().GetCollisionGroup();
            
            
            // While jumping, every tick pushes the target 4 further along -raydir from the world
            // frame. raydir here is still the value set by the previous tick.
            if (currentState == CharacterStatesJ.Jumping)
            {
                vec2 ray_ofs = dof.TransformPosition_BoneToSolver(0.0, 0.0);
                
                var cd = new ConfigurationOfDOF_Axial(dof, worldframe, worldframe, ray_ofs.x, ray_ofs.y, 0, 0, -raydir.x, -raydir.y);
                double d = cd.CalcCurrentState();
                
                double new_d = d + jumpVel;

                var m_jump = new Constraint_PairDOF_Motor(cd, new_d, 0, 9999);
                DYN.AddTransientConstraint(m_jump);
            }
            
            
            // Cleared by every path that finds no ground support, which routes control to the air
            // branch at the end.
            bool did_handle = true;
            
            // Searches within 24.1 and writes the closest point into debug_closest_point. If the
            // search fails, the body counts as airborne.
            if (CS.CalculateClosestPointOnInflatedSurface(debug_closest_point, coll_group, p, max_normal_dist + 0.1))
            {
                vec2 surface_normal = p.To(debug_closest_point);
                surface_normal.Normalize();
                raydir.Copy(surface_normal);
                // raydir now points from the closest point toward the body, and the ray is cast
                // from p along it for raylen.
                raydir.Scale(-1);
                
                var ray_end = raydir.Clone();
                ray_end.Scale(raylen);
                
                QueryResult_Ray rayhit = CS.RayQuery_FirstIntersection(coll_group, p.x, p.y, p.x + ray_end.x, p.y + ray_end.y, raythickness);
                
                
                // A hit while Jumping changes nothing, so Jumping only ends when the query or the
                // ray misses and the state falls back to InAir.
                if (rayhit != null && currentState == CharacterStatesJ.Jumping)
                {
                    //Jumped into the air; wait until the ray makes contact again
                    //(this prevents us from accidentally colliding with the jump target in the air, which can cause us to get stuck)
                }
                else if (rayhit != null)
                {
                    if (currentState != CharacterStatesJ.Jumping)
                    {
                        // On landing, the run speed is seeded from the velocity along the surface
                        // tangent, so the run motor continues the current motion. For example, a
                        // tangential speed of 4.5 gives 1.5, clamped to 1.
                        if (currentState == CharacterStatesJ.InAir)
                        {
                            currentState = CharacterStatesJ.OnGround;
                            
                            debug_posList[0].Copy(debug_posList[1]);
                            
                            vec2 dp = dof.GetPos_Vel();
                            double projected_speed = dp.Dot(surface_normal.Perp());
                            runspeed_current_normalized = projected_speed / runspeed_max;
                            runspeed_current_normalized = Math.Min(1, Math.Max(-1, runspeed_current_normalized));
                        }
                        
                        
                        
                        var hitbod = rayhit.GetBody();
                        var hitdof = hitbod.GetDOF();
                        
                        double iq = rayhit.GetRayParameter();
                        debug_ray_q = iq;

                        var dist_ofs = ray_end.Clone();
                        // Scaling by iq + raythickness/raylen places the contact point iq*raylen +
                        // raythickness along raydir. For example, iq 0.5 gives 12 + 2.4 = 14.4.
                        dist_ofs.Scale(iq + raythickness / raylen);

                        var global_contact_point = p.Plus(dist_ofs);
                        
                        vec2 ray_ofs = dof.TransformPosition_BoneToSolver(0.0, 0.0);
                        // Stored in hitdof's local frame so the anchor moves with the body that
                        // was hit.
                        vec2 ray_targ = hitdof.GlobalToLocal(global_contact_point.x, global_contact_point.y);
                        
                        // d1d2 measures the separation between the body centre and the contact
                        // point along -raydir.
                        var d1d2 = new ConfigurationOfDOF_Axial(dof, hitdof, worldframe, ray_ofs.x, ray_ofs.y, ray_targ.x, ray_targ.y, -raydir.x, -raydir.y);

                        if (input.IsKeyPressed(SimpleInput.VK_C)) // C
                        {
                            //Jump!
                            double cur = d1d2.CalcCurrentState();
                            
                            double new_d = cur + jumpVel;

                            // This is the same target-plus-4 motor as in the Jumping branch above,
                            // but anchored to the hit body.
                            var m_jump = new Constraint_PairDOF_Motor(d1d2, new_d, 0, 9999);
                            DYN.AddTransientConstraint(m_jump);
                            currentState = CharacterStatesJ.Jumping;
                            // Makes the next air-branch check reset this marker to the body's
                            // position.
                            debug_posList[1].y = 10000;
                        }
                        else
                        {
                            double cur = d1d2.CalcCurrentState();
                            double normalize_d = rest_normal_dist - cur;
                            // Closes 20% of the gap to rest_normal_dist each tick: cur 15 gives
                            // 0.2 × 4.2 = 0.84 and a target of 15.84. The motor is added only when
                            // cur is under rest_normal_dist, so a body beyond that distance gets
                            // no height motor.
                            normalize_d *= 0.2;
                            
                            double new_d = cur + normalize_d;

                            if (normalize_d > 0)
                            {
                                var m1 = new Constraint_PairDOF_Motor(d1d2, new_d, -motorlimit_neg, motorlimit_pos);
                                DYN.AddTransientConstraint(m1);
                            }

                            
                            // The axis (raydir.y, -raydir.x) is perpendicular to raydir, so this
                            // measures motion along the surface.
                            var d1d3 = new ConfigurationOfDOF_Axial(dof, hitdof, worldframe, ray_ofs.x, ray_ofs.y, ray_targ.x, ray_targ.y, raydir.y, -raydir.x);


                            CalcRunSpeed(input);

                            double dDir = 1;
                            // A speed of exactly 0 counts as the positive direction.
                            if (runspeed_current_normalized < 0)
                            {
                                dDir = -1;
                            }
                            
                            double targ_vel = dDir * (0 * raydir.y + 1 * -raydir.x);
                            
                            // targ_vel equals -dDir*raydir.x. With raydir (0,1) the bound is 0.7,
                            // while with raydir (1,0) and dDir 1 both bounds shrink to 0.
                            double ext_max = Math.Max(0, 0.7 + targ_vel);
                            
                            double pos = runspeed_current_normalized * runspeed_max;

                            double cur2 = d1d3.CalcCurrentState();
                            
                            // The target lies runspeed_current_normalized × 3 past the current
                            // tangential position, so a speed of 0.5 gives an offset of 1.5.
                            var m2 = new Constraint_PairDOF_Motor(d1d3, pos + cur2, -ext_max, ext_max);

                            DYN.AddTransientConstraint(m2);
                        }
                    }
                }
                else
                {
                    //leaving the ground
                    did_handle = false;
                    
                }
            }
            else
            {
                did_handle = false;
            }
            
            if (!did_handle)
            {
                // Makes Draw show the full-length ray, since no hit was used this tick.
                debug_ray_q = 1;
                
                
                currentState = CharacterStatesJ.InAir;
                // Keeps the marker at the lowest p.y - 24 seen since it was last reset.
                if (debug_posList[1].y > p.y - max_normal_dist)
                {
                    debug_posList[1].Copy(p);
                    debug_posList[1].y -= max_normal_dist;
                }
                
                vec2 ray_ofs = dof.TransformPosition_BoneToSolver(0.0, 0.0);
                // Uses the x axis (1,0) of the world frame, so air control is purely horizontal.
                var d1 = new ConfigurationOfDOF_Axial(dof, worldframe, worldframe, ray_ofs.x, ray_ofs.y, 0, 0, 1, 0);
                
                
                vec2 vel = dof.GetPos_Vel();
                double side = vel.x;
                    // Re-seeded each tick from the actual x velocity, so input only nudges the
                    // current motion. For example, vel.x 1.5 gives 0.5, the right key raises it to
                    // 0.535, and the target offset becomes 1.605.
                    airspeed_current_normalized = side / airspeed_max;
                    airspeed_current_normalized = Math.Min(1, Math.Max(-1, airspeed_current_normalized));


                    CalcAirSpeed(input);


                    // The bounds of the air motor are fixed at ±1.
                    double ext_max = 1;
                    
                    double pos = airspeed_current_normalized * airspeed_max;

                    double cur2 = d1.CalcCurrentState();
                    
                    var m2 = new Constraint_PairDOF_Motor(d1, pos + cur2, -ext_max, ext_max);
                    
                    DYN.AddTransientConstraint(m2);
            }
        }
        
        
        
        
        
        
        /// <summary>
        /// Holding both arrows cancels to key_val 0, which counts as no input.
        /// </summary>
        private void CalcRunSpeed(SimpleInput input)
        {
            double key_val = 0;
            
            if (input.IsKeyDown(SimpleInput.VK_LEFT)) // left arrow
            {
                key_val--;
            }
            if (input.IsKeyDown(SimpleInput.VK_RIGHT)) // right arrow
            {
                key_val++;
            }
            
            if (key_val != 0)
            {
                //apply drive
                if (key_val * runspeed_current_normalized < 0) //drive in opposite direction
                {
                    runspeed_current_normalized += key_val * runspeed_decrease_active;
                }
                else //drive in same direction
                {
                    runspeed_current_normalized += key_val * runspeed_increase;
                }
            }
            else
            {
                // Coasts toward zero by 0.05 per tick and snaps to 0 once within one step, e.g.
                // 0.12, then 0.07, then 0.02, then 0.
                if (Math.Abs(runspeed_current_normalized) <= runspeed_decrease_passive)
                {
                    runspeed_current_normalized = 0;
                }
                else if (runspeed_current_normalized < 0)
                {
                    runspeed_current_normalized += runspeed_decrease_passive;
                }
                else
                {
                    runspeed_current_normalized -= runspeed_decrease_passive;
                }
            }
            
            runspeed_current_normalized = Math.Min(1, Math.Max(-1, runspeed_current_normalized));
        }
        
        
        private void CalcAirSpeed(SimpleInput input)
        {
            double key_val = 0;
            
            if (input.IsKeyDown(SimpleInput.VK_LEFT)) // left arrow
            {
                key_val--;
            }
            if (input.IsKeyDown(SimpleInput.VK_RIGHT)) // right arrow
            {
                key_val++;
            }
            
            if (key_val != 0)
            {
                //apply drive
                if (key_val * airspeed_current_normalized < 0) //drive in opposite direction
                {
                    // Steering against the motion uses airspeed_decrease (0.05). With no key
                    // pressed, the value is left as is apart from the clamp.
                    airspeed_current_normalized += key_val * airspeed_decrease;
                }
                else //drive in same direction
                {
                    airspeed_current_normalized += key_val * airspeed_increase;
                }
            }
            
            airspeed_current_normalized = Math.Min(1, Math.Max(-1, airspeed_current_normalized));
        }
        
        
        
        public void Draw(SimpleRenderer rend)
        {
            vec2 ppos = bod.GetDOF().GetPos();
            
            
            // Cross size and line width show the state: a small black cross on the ground, a large
            // white one when jumping, and a red one in the air.
            if (currentState == CharacterStatesJ.OnGround)
            {
                rend.SetStyle(1.0, 0, 0, 0, 1.0);
                rend.DrawCross(ppos.x, ppos.y, 2);
            }
            else if (currentState == CharacterStatesJ.Jumping)
            {
                rend.SetStyle(4.0, 255,255,255, 1.0);
                rend.DrawCross(ppos.x, ppos.y, 16);
            }
            else if (currentState == CharacterStatesJ.InAir)
            {
                rend.SetStyle(2.0, 136,34,34, 1.0);
                rend.DrawCross(ppos.x, ppos.y, 3);
            }
            
            
            rend.DrawCircle(ppos.x, ppos.y, core_radius);

            
            rend.SetStyle(1.0, 0,0,0, 1.0);
            rend.DrawLine(debug_posList[0].x-4, debug_posList[0].y,  debug_posList[0].x+4, debug_posList[0].y);
            rend.DrawLine(debug_posList[1].x-2, debug_posList[1].y,  debug_posList[1].x+2, debug_posList[1].y);
            
            var ray_end = raydir.Clone();
            // debug_ray_q shortens the drawn ray to the last hit. After the air branch resets it
            // to 1, the ray is drawn at full length.
            ray_end.Scale(raylen * debug_ray_q);
            
            var fin = ppos.Plus(ray_end);
            
            rend.SetStyle(1.0, 0,0,0, 0.3);
            rend.DrawCircle(fin.x, fin.y, raythickness);
            
            rend.DrawLine(ppos.x, ppos.y, fin.x, fin.y);
            
            
            rend.SetStyle(1.0, 0,0,0, 0.1);
            // Rings for the rest distance and the maximum ground distance.
            rend.DrawCircle(ppos.x, ppos.y, rest_normal_dist);
            rend.DrawCircle(ppos.x, ppos.y, max_normal_dist);
        }
    }
}
