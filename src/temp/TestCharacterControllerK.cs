/*
 * Drives a circular character by adding transient motor constraints to the dynamics system on each
 * Tick, rather than setting its velocity. Tick looks for a surface within max_normal_dist plus
 * inflationAmt of the body. The direction to that surface becomes downdir, and the state (InAir,
 * OnGround, Jumping) decides which motors are added: a hover push away from the surface, a run
 * motor along the surface tangent, a jump push, or air control along world x. Run and air speed
 * persist between ticks as normalized values in [-1,1] that CalcRunSpeed and CalcAirSpeed step
 * from the arrow keys. Draw reads the same state, downdir and debug points to show what Tick
 * decided.
 */
using TestApp.math;
using TestApp.simulation;
using TestApp.simulation.collision;
using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.collision.queryresults;
using TestApp.simulation.dynamics;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.constraint.configurationtarget;
using TestApp.simulation.dynamics.constraint.configurationtarget.region1d;
using TestApp.simpleFramework;
using System;
using System.Collections.Generic;

namespace TestApp.temp
{
    public class TestCharacterControllerK : TestCharacterController
    {
        Body bod;

        double core_radius;
        DOF worldframe;

        vec2 downdir;
        double max_normal_dist;
        double rest_normal_dist;

        double motorlimit_pos;
        double motorlimit_neg;


        CharacterStatesK currentState;
        double jumpVel;


        //debug
        List<vec2> debug_posList;
        vec2 debug_closest_point;


        //KRUNCH

        double runspeed_max;
        double runspeed_current_normalized;

        double runspeed_increase;
        double runspeed_decrease_passive;
        double runspeed_decrease_active;



        double airspeed_max;
        double airspeed_current_normalized;

        double airspeed_increase;
        double airspeed_decrease;


        double inflationAmt;
        
        
        
        //KRUNCH



        public TestCharacterControllerK(Metaphysics sim, vec2 pos, DOF rootDOF)
        {
            core_radius = 3;

            // With core_radius 3, max_normal_dist is 24, the reach of the ground query, and
            // rest_normal_dist is 19.2, the height the hover motors aim toward.
            max_normal_dist = core_radius * 8;
            rest_normal_dist = max_normal_dist * 0.8;

            motorlimit_pos = 1;
            motorlimit_neg = 0.2;


            worldframe = rootDOF;

            {
                List<vec2> vertices = new List<vec2>();
                // An empty polygon with one circle of radius core_radius added becomes the
                // collision shape.
                var shape = new CollisionPolygon(vertices, 0);
                shape.AddCircle(new vec2(0, 0), core_radius);

                bod = sim.MakeAndAddDynamicStickBody(100, shape, pos.x, pos.y, 1, false);
            }


            // Starts as +y until the first successful ground query replaces it with the direction
            // to the surface.
            downdir = new vec2(0, 1);

            currentState = CharacterStatesK.InAir;
            jumpVel = 4;


            //debug
            debug_posList = new List<vec2>();
            // Two debug markers drawn by Draw: [0] records the position at landing and [1] tracks
            // a height while airborne.
            debug_posList.Add(new vec2(0, 0));
            debug_posList.Add(new vec2(0, 0));
            debug_closest_point = new vec2(0, 0);


            //KRUNCH

            runspeed_max = 3;
            runspeed_current_normalized = 0;

            runspeed_increase = 0.05;
            // Per-tick steps on the normalized run speed: 0.05 up with input, 0.05 of passive
            // decay, and 0.1 when reversing direction.
            runspeed_decrease_passive = runspeed_increase;
            runspeed_decrease_active = runspeed_increase * 2;


            airspeed_max = 3;
            airspeed_current_normalized = 0;

            airspeed_increase = 0.035;
            // Air reversal reuses the run increase of 0.05, while the air increase is 0.035.
            airspeed_decrease = runspeed_increase;



            // Added to max_normal_dist to give the query range of 24.1.
            inflationAmt = 0.1;

            //KRUNCH
        }




        public void Tick(Metaphysics sim, SimpleInput input)
        {
            var coll = sim.GetCollisionSystem();
            var dyn = sim.GetDynamicsSystem();

            
            var bod_dof = bod.GetDOF();

            var bod_pos = bod_dof.GetPos();

            uint characterCollisionGroup = bod.GetCollisionShape().GetCollisionGroup();

            //worldpoint on bod that represents its position
            vec2 bod_center_worldspace = bod_dof.TransformPosition_BoneToSolver(0, 0);





            //KRUNCH
            if (currentState == CharacterStatesK.Jumping)
            {
                // While Jumping, each tick re-adds an axial motor between the body and the world
                // frame along -downdir, targeting jumpVel (4) beyond the current state. The state
                // leaves Jumping only when the ground query fails, so this repeats for as long as
                // a surface is within range.
                ConfigurationOfDOF_Axial c = new ConfigurationOfDOF_Axial(bod_dof, worldframe, worldframe, bod_center_worldspace.x, bod_center_worldspace.y, 0, 0, -downdir.x, -downdir.y);
                double cs_current = c.CalcCurrentState();
                double target = cs_current + jumpVel;

                Constraint_PairDOF_Motor m = new Constraint_PairDOF_Motor(c, target, 0, 9999);
                dyn.AddTransientConstraint(m);
            }
            //KRUNCH




            bool colCheck = true;
            
            {
                double closest_t = max_normal_dist + inflationAmt;
                // The block then reads debug_closest_point as the found surface point. When the
                // query fails, colCheck becomes false and the air branch runs.
                if(coll.CalculateClosestPointOnInflatedSurface(debug_closest_point, characterCollisionGroup, bod_pos, closest_t))
                {
                    // Points from the body to the surface point, so downdir becomes the unit
                    // direction toward the surface.
                    vec2 surface_normal = bod_pos.To(debug_closest_point);
                    surface_normal.Normalize();

                    downdir.Copy(surface_normal);
                    downdir.Scale(-1);


                    // background_point lies closest_t beyond the surface point along downdir.
                    // Example: body at (0,0) and surface point (0,10) give downdir (0,1) and
                    // background_point (0,34.1).
                    vec2 background_point = downdir.Clone();
                    background_point.Scale(closest_t);
                    background_point = debug_closest_point.Plus(background_point);

                    // Collects the bodies within closest_t + 1 of the surface point; their DOFs
                    // are what the motors push against.
                    var queryResults = coll.ClosestPointQuery_List(characterCollisionGroup, debug_closest_point.x, debug_closest_point.y, closest_t + 1);

                    // Returns without changing state or adding motors, so the air branch below is
                    // skipped as well.
                    if (queryResults.Count < 1)
                    {
                        Console.WriteLine("WARNING! TestCharacterControllerK.Tick() failed to find a closest point, despite a successful inflated query!");
                        return;
                    }


                    if (currentState != CharacterStatesK.Jumping)
                    {
                        if (currentState == CharacterStatesK.InAir)
                        {
                            // On landing, copies the airborne marker into the landing marker and
                            // seeds the run speed from the velocity along the surface tangent.
                            // Example: a tangential speed of 4.5 over runspeed_max 3 gives 1.5,
                            // which is clamped to 1.
                            currentState = CharacterStatesK.OnGround;


                            debug_posList[0].Copy(debug_posList[1]);



                            //finds current velocity along the local surface tangent direction
                            vec2 vel = bod_dof.GetPos_Vel();
                            double linear_speed = vel.Dot(surface_normal.Perp());
                            runspeed_current_normalized = linear_speed / runspeed_max;

                            runspeed_current_normalized = Math.Min(1, Math.Max(-1, runspeed_current_normalized));
                        }


                        List<ConfigurationOfDOF_Axial> motorList = new List<ConfigurationOfDOF_Axial>();
                        List<DOF> dofList = new List<DOF>();
                        List<vec2> localPosList = new List<vec2>();


                        // Builds one axial configuration per hit body, measured along -downdir
                        // between the character centre and background_point expressed in that
                        // body's local frame. dofList and localPosList stay index-aligned with
                        // motorList for the run motors below.
                        for (int i = 0; i < queryResults.Count; i++)
                        {
                            var targ_bod = queryResults[i].GetBody();

                            var targ_dof = targ_bod.GetDOF();

                            var localspace_worldpoint = targ_dof.GlobalToLocal(background_point.x, background_point.y);

                            var torque_generator = new ConfigurationOfDOF_Axial(bod_dof, targ_dof, worldframe, bod_center_worldspace.x, bod_center_worldspace.y, localspace_worldpoint.x, localspace_worldpoint.y, -downdir.x, -downdir.y);
                            motorList.Add(torque_generator);

                            dofList.Add(targ_dof);
                            localPosList.Add(localspace_worldpoint);
                        }



                        if (input.IsKeyPressed(SimpleInput.VK_C))
                        {
                            //jump UP from ground

                            for (int i = 0; i < motorList.Count; i++)
                            {
                                // Each motor targets jumpVel beyond its current state, and
                                // switching to Jumping stops the ground motors from being added on
                                // later ticks.
                                double cs_current = motorList[i].CalcCurrentState();
                                double target = cs_current + jumpVel;

                                Constraint_PairDOF_Motor m = new Constraint_PairDOF_Motor(motorList[i], target, 0, 9999);
                                dyn.AddTransientConstraint(m);
                            }

                            currentState = CharacterStatesK.Jumping;

                            // A large y makes the airborne check below reset marker [1] on the
                            // first InAir tick.
                            debug_posList[1].y = 10000;
                        }
                        else
                        {
                            //simply stay on ground

                            for (int i = 0; i < motorList.Count; i++)
                            {
                                double cs_current = motorList[i].CalcCurrentState();

                                // Moves a fifth of the way toward rest_normal_dist each tick.
                                // Example: a current state of 14 gives dist (19.2-14)*0.2 = 1.04
                                // and a target of 15.04.
                                double dist = rest_normal_dist - cs_current;
                                double extrapolation_factor = 0.2;
                                dist *= extrapolation_factor;

                                double target = cs_current + dist;

                                // A hover motor is added only while the current state is below
                                // rest_normal_dist; above it, no hover motor is added.
                                if (dist > 0)
                                {
                                    Constraint_PairDOF_Motor m = new Constraint_PairDOF_Motor(motorList[i], target, -motorlimit_neg, motorlimit_pos);
                                    dyn.AddTransientConstraint(m);
                                }
                            }




                            //KRUNCH

                            CalcRunSpeed(input);

                            for (int i = 0; i < motorList.Count; i++)
                            {
                                // The axis (downdir.y, -downdir.x) is perpendicular to downdir;
                                // for downdir (0,1) it is (1,0). The target sits velTarget beyond
                                // the current state, with -0.5 and 0.5 as the last two arguments.
                                var m = new ConfigurationOfDOF_Axial(bod_dof, dofList[i], worldframe, bod_center_worldspace.x, bod_center_worldspace.y, localPosList[i].x, localPosList[i].y, downdir.y, -downdir.x);

                                double maxvel = 0.5;

                                double velTarget = runspeed_current_normalized * runspeed_max;

                                double cs_current = m.CalcCurrentState();

                                Constraint_PairDOF_Motor mm = new Constraint_PairDOF_Motor(m, velTarget + cs_current, -maxvel, maxvel);
                                dyn.AddTransientConstraint(mm);
                            }

                            //KRUNCH
                        }
                    }
                }
                else{
                    colCheck = false;
                }
            }

            if (!colCheck)
            {
                // Reached only when the inflated query found no surface.
                currentState = CharacterStatesK.InAir;




                // Keeps marker [1] at the smallest pos.y - max_normal_dist seen while airborne.
                if (debug_posList[1].y > bod_pos.y - max_normal_dist)
                {
                    debug_posList[1].Copy(bod_pos);
                    debug_posList[1].y -= max_normal_dist;
                }


                // The axis (1,0) makes air control act along world x, whatever downdir was last
                // set to.
                var airMove_m = new ConfigurationOfDOF_Axial( bod_dof, worldframe, worldframe, bod_center_worldspace.x, bod_center_worldspace.y, 0, 0,
                                                                1, 0);

                vec2 vel = bod_dof.GetPos_Vel();
                // Air speed is re-read from world x velocity each tick, replacing the stored value
                // before the input adjusts it.
                double runVel = vel.x;
                airspeed_current_normalized = runVel / airspeed_max;
                airspeed_current_normalized = Math.Min(1, Math.Max(-1, airspeed_current_normalized));

                CalcAirSpeed(input);

                double maxvel = 0.5;

                double velTarget = airspeed_current_normalized * airspeed_max;

                double cs_current = airMove_m.CalcCurrentState();

                Constraint_PairDOF_Motor mm = new Constraint_PairDOF_Motor(airMove_m, velTarget + cs_current, -maxvel, maxvel);
                dyn.AddTransientConstraint(mm);
            }
        }


        /// <summary>
        /// Turns the arrow keys into dir -1, 0 or +1, where both keys cancel, then steps the run
        /// speed. Example: at 0.5 holding left, dir*speed &lt; 0, so the speed drops by 0.1 to 0.4.
        /// With no keys it decays by 0.05 toward 0 and snaps to 0 once within 0.05.
        /// </summary>
        void CalcRunSpeed(SimpleInput input)
        {
            double dir = 0;
            if (input.IsKeyDown(SimpleInput.ArrowLeft))
            {
                dir -= 1;
            }

            if (input.IsKeyDown(SimpleInput.ArrowRight))
            {
                dir += 1;
            }

            if (dir != 0)
            {
                if(dir * runspeed_current_normalized < 0)
                {
                    runspeed_current_normalized += dir * runspeed_decrease_active;
                }
                else
                {
                    runspeed_current_normalized += dir * runspeed_increase;
                }

            }
            else
            {
                if(Math.Abs(runspeed_current_normalized) <= runspeed_decrease_passive)
                {
                    runspeed_current_normalized = 0;
                }
                else if(runspeed_current_normalized < 0)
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




        /// <summary>
        /// Same stepping as CalcRunSpeed but with no passive decay: with no keys held, the value
        /// stays unchanged.
        /// </summary>
        void CalcAirSpeed(SimpleInput input)
        {
            double dir = 0;
            if (input.IsKeyDown(SimpleInput.ArrowLeft))
            {
                dir -= 1;
            }

            if (input.IsKeyDown(SimpleInput.ArrowRight))
            {
                dir += 1;
            }

            if (dir != 0)
            {
                if (dir * airspeed_current_normalized < 0)
                {
                    airspeed_current_normalized += dir * airspeed_decrease;
                }
                else
                {
                    airspeed_current_normalized += dir * airspeed_increase;
                }
            }

            airspeed_current_normalized = Math.Min(1, Math.Max(-1, airspeed_current_normalized));
        }





        /// <summary>
        /// Cross size and colour show the state: small black for OnGround, large white for Jumping
        /// and dark red for InAir. rend must already have a target from Clear.
        /// </summary>
        public void Draw(SimpleRenderer rend)
        {
            var p = bod.GetDOF().GetPos();

            if (currentState == CharacterStatesK.OnGround)
            {
                rend.SetStyle(1, 0, 0, 0, 1);
                rend.DrawCross(p.x, p.y, 2);
            }
            else if (currentState == CharacterStatesK.Jumping)
            {
                rend.SetStyle(4, 255, 255, 255, 1);
                rend.DrawCross(p.x, p.y, 16);

            }
            else if (currentState == CharacterStatesK.InAir)
            {
                rend.SetStyle(2, 136, 34, 34, 1);
                rend.DrawCross(p.x, p.y, 3);
            }

            rend.DrawCircle(p.x, p.y, core_radius);



            rend.SetStyle(1, 0, 0, 0, 1);

            // The wider tick is the landing marker and the narrower one the airborne marker.
            rend.DrawLine(debug_posList[0].x - 4, debug_posList[0].y, debug_posList[0].x + 4, debug_posList[0].y);
            rend.DrawLine(debug_posList[1].x - 2, debug_posList[1].y, debug_posList[1].x + 2, debug_posList[1].y);


            {
                // p2 is debug_closest_point moved max_normal_dist + inflationAmt along downdir,
                // built the same way as background_point in Tick.
                var _downdir = downdir.Clone();
                _downdir.Scale(max_normal_dist + inflationAmt);
                var p2 = debug_closest_point.Plus(_downdir);

                rend.SetStyle(1, 0, 0, 0, 0.3);
                rend.DrawCircle(p2.x, p2.y, 2);
                rend.DrawLine(p.x, p.y, p2.x, p2.y);
            }

            // Faint rings at the hover height and at the query reach.
            rend.SetStyle(1, 0, 0, 0, 0.1);
            rend.DrawCircle(p.x, p.y, rest_normal_dist);
            rend.DrawCircle(p.x, p.y, max_normal_dist);
        }




    }
}
