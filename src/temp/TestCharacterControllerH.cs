/*
 * Drives a character made of a small circular dynamic body by adding transient motor constraints
 * to the dynamics system each tick. Tick first adds a jump push if Jumping, then finds the nearest
 * ground within reach and casts a thick ray toward it. A ray hit leads either to a new jump or to
 * a lift toward rest distance plus tangential walking. A miss switches to InAir and horizontal air
 * control. currentState is the mode kept between ticks, and raydir, debug_ray_q and the debug
 * markers are also kept for Draw, which renders the state, ray and reach circles.
 */
using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation;
using TestApp.simulation.collision;
using TestApp.simulation.collision.queryresults;
using TestApp.simulation.dynamics;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.collision.collisionshape;
using System;
using System.Collections.Generic;

namespace TestApp.temp
{
    public class TestCharacterControllerH : TestCharacterController
    {
        private Body bod;
        /// <summary>
        /// core_radius (3) sizes the collision circle; max_normal_dist (24) is both the ground
        /// search reach and the ray length, and rest_normal_dist is 80% of it, 19.2, the distance
        /// the lift motor works toward.
        /// </summary>
        private double core_radius;
        private DOF worldframe;
        private double raylen;
        private double raythickness;
        private vec2 raydir;
        /// <summary>
        /// Fraction along the last ray where ground was hit; Draw scales the ray by it, and 1.0
        /// means no hit.
        /// </summary>
        private double debug_ray_q;

        private double max_normal_dist;
        private double rest_normal_dist;

        /// <summary>
        /// Last two arguments of the lift motor while on the ground: 0 and 1.
        /// </summary>
        private double motorlimit_pos;
        private double motorlimit_neg;

        /// <summary>
        /// Kept between ticks; the constructor starts it as InAir.
        /// </summary>
        private CharacterStatesH currentState;
        /// <summary>
        /// Added to the current axial state to form the jump target, every tick while Jumping.
        /// </summary>
        private double jumpVel;

        /// <summary>
        /// Two debug markers: index 1 follows the smallest body y minus max_normal_dist while
        /// airborne, and index 0 receives a copy of it on landing.
        /// </summary>
        private List<vec2> debug_posList;
        private vec2 debug_closest_point;

        public TestCharacterControllerH(Metaphysics sim, vec2 pos, DOF rootDOF)
        {
            core_radius = 3.0;
            max_normal_dist = 24.0;
            rest_normal_dist = max_normal_dist * 0.8;

            motorlimit_pos = 1.0;
            motorlimit_neg = 0.0;

            worldframe = rootDOF;

            List<vec2> vertices = new List<vec2>();

            // The shape gets one circle of core_radius and no vertices.
            CollisionPolygon poly = new CollisionPolygon(vertices, 0.0);
            poly.AddCircle(new vec2(0.0, 0.0), core_radius);

            bod = sim.MakeAndAddDynamicStickBody(100.0, poly, pos.x, pos.y, 1.0, false);

            raylen = max_normal_dist;
            // raythickness is 2.4, just under the core radius; raydir starts along +y and is later
            // replaced by the direction toward the nearest ground.
            raythickness = core_radius * 0.8;
            raydir = new vec2(0.0, 1.0);

            debug_ray_q = 1.0;

            currentState = CharacterStatesH.InAir;

            jumpVel = 4.0;

            debug_posList = new List<vec2>();
            debug_posList.Add(new vec2(0.0, 0.0));
            debug_posList.Add(new vec2(0.0, 0.0));

            debug_closest_point = new vec2(0.0, 0.0);
        }

        public void Tick(Metaphysics sim, SimpleInput input)
        {
            CollisionSystem collsys = sim.GetCollisionSystem();
            DynamicsSystem dynsys = sim.GetDynamicsSystem();

            DOF body_DOF = bod.GetDOF();
            vec2 body_pos = body_DOF.GetPos();

            uint coll_group = bod.GetCollisionShape().GetCollisionGroup();

            // While Jumping, each tick adds a motor pushing jumpVel beyond the current state along
            // -raydir against the world frame; raydir is still last tick's value here because the
            // ground search runs afterward.
            if (currentState == CharacterStatesH.Jumping)
            {
                vec2 boneframe_worldspace_pos = body_DOF.TransformPosition_BoneToSolver(0.0, 0.0);
                ConfigurationOfDOF_Axial conf = new ConfigurationOfDOF_Axial(body_DOF, worldframe,
                    worldframe,
                    boneframe_worldspace_pos.x, boneframe_worldspace_pos.y,
                    0.0, 0.0,
                    -raydir.x, -raydir.y);


                double current_state = conf.CalcCurrentState();
                double target_state = current_state + jumpVel;

                Constraint_PairDOF_Motor s1 = new Constraint_PairDOF_Motor(conf, target_state, 0.0, 9999.0);
                dynsys.AddTransientConstraint(s1);
            }

            // Cleared when no nearby ground or no ray hit is found, which routes the tick into air
            // control below.
            bool happy_about_situation = true;

            // Sniffing.
            if (collsys.CalculateClosestPointOnInflatedSurface(debug_closest_point, coll_group, body_pos, max_normal_dist + 0.1))
            {
                // The search writes the nearest point within max_normal_dist + 0.1 = 24.1 into
                // debug_closest_point; the direction from the body to it is normalized here.
                vec2 bodyToNearestPoint = body_pos.To(debug_closest_point);
                bodyToNearestPoint.Normalize();
                // The closest point is pushed out of the inflated ground, to the body's far side, so
                // raydir points away from it, toward the ground; it is a member, so Draw and the
                // next tick reuse the latest direction.
                raydir.Copy(bodyToNearestPoint);
                raydir.Scale(-1.0);
                vec2 to = raydir.Clone();
                // The ray ends raylen = 24 units out along raydir.
                to.Scale(raylen);

                // A ray of length raylen is cast toward the ground; if nothing is hit, the
                // character falls back to air control.
                QueryResult_Ray qr = collsys.RayQuery_FirstIntersection(coll_group, body_pos.x, body_pos.y,
                    body_pos.x + to.x, body_pos.y + to.y, raythickness);

                if (qr == null)
                {
                    // Can't see any scenery!
                    happy_about_situation = false;
                }
                else
                {
                    // A jump in progress ignores ground contact; its motor was already added at
                    // the top, and the state changes only once ground is no longer seen.
                    if (currentState == CharacterStatesH.Jumping)
                    {
                    }
                    else
                    {
                        if (currentState == CharacterStatesH.InAir)
                        {
                            // At the moment of landing, the debug history data is reset.
                            currentState = CharacterStatesH.OnGround;
                            // Obviously this is only for display of the PID controller.
                            debug_posList[0].Copy(debug_posList[1]);
                        }

                        // Constraints attach to the body the ray hit, so they follow that body if
                        // it moves.
                        Body b = qr.GetBody();
                        DOF dof = b.GetDOF();
                        double q = qr.GetRayParameter();
                        debug_ray_q = q;

                        vec2 to2 = to.Clone();
                        // The point is pushed past the hit by the ray's thickness: q = 0.5 scales
                        // by 0.5 + 2.4/24 = 0.6, giving a point 14.4 units out.
                        to2.Scale(q + raythickness / raylen);
                        vec2 intersectpoint_worldspace = body_pos.Plus(to2);

                        vec2 boneframe_worldspace_pos = body_DOF.TransformPosition_BoneToSolver(0.0, 0.0);
                        // The target point is stored in the hit body's local coordinates.
                        vec2 boneframe_targetpoint_coords = dof.GlobalToLocal(intersectpoint_worldspace.x, intersectpoint_worldspace.y);

                        ConfigurationOfDOF_Axial conf = new ConfigurationOfDOF_Axial(body_DOF, dof,
                            worldframe,
                            boneframe_worldspace_pos.x, boneframe_worldspace_pos.y,
                            boneframe_targetpoint_coords.x, boneframe_targetpoint_coords.y,
                            -raydir.x, -raydir.y);

                        // IsKeyPressed starts a jump here, unlike the IsKeyDown checks used for
                        // walking; the first jump motor is added at once along -raydir and the
                        // state becomes Jumping.
                        if (input.IsKeyPressed((int)System.Windows.Forms.Keys.C))
                        {
                            double current_state = conf.CalcCurrentState();
                            double target_state = current_state + jumpVel;

                            Constraint_PairDOF_Motor s1 = new Constraint_PairDOF_Motor(conf, target_state, 0.0, 9999.0);
                            dynsys.AddTransientConstraint(s1);

                            currentState = CharacterStatesH.Jumping;
                            // Marker y of 10000 guarantees the air branch's comparison replaces it
                            // on the first airborne tick.
                            debug_posList[1].y = 10000.0;
                        }
                        else
                        {
                            double current_state = conf.CalcCurrentState();

                            // The lift moves 20% of the way toward rest distance per tick: a
                            // current state of 14 gives 0.2 * (19.2 - 14) = 1.04 and a target of
                            // 15.04. The motor is added only when the current state is below
                            // rest_normal_dist.
                            double newstateDelta = rest_normal_dist - current_state;
                            newstateDelta *= 0.2;
                            double target_state = current_state + newstateDelta;
                            if (newstateDelta > 0.0)
                            {
                                Constraint_PairDOF_Motor s3 = new Constraint_PairDOF_Motor(conf, target_state,
                                    motorlimit_neg, motorlimit_pos);
                                dynsys.AddTransientConstraint(s3);
                            }

                            // The axis (raydir.y, -raydir.x) is raydir turned a quarter turn,
                            // tangent to the ground; raydir (0, 1) gives (1, 0).
                            ConfigurationOfDOF_Axial perpconf = new ConfigurationOfDOF_Axial(body_DOF, dof,
                                worldframe,
                                boneframe_worldspace_pos.x, boneframe_worldspace_pos.y,
                                boneframe_targetpoint_coords.x, boneframe_targetpoint_coords.y,
                                raydir.y, -raydir.x);

                            double newstateDelta2 = 0.0;
                            double speed = 3.0;
                            double pseudo_max = 0.3;
                            // Left wins if both arrows are held; the target is 3 past the current
                            // tangential state with ±0.3 as the last motor arguments, and with no
                            // key the motor still targets the current state.
                            if (input.IsKeyDown((int)System.Windows.Forms.Keys.Left))
                            {
                                newstateDelta2 -= speed;
                            }
                            else if (input.IsKeyDown((int)System.Windows.Forms.Keys.Right))
                            {
                                newstateDelta2 += speed;
                            }
                            double current_state2 = perpconf.CalcCurrentState();
                            Constraint_PairDOF_Motor s2 = new Constraint_PairDOF_Motor(perpconf, newstateDelta2 + current_state2, -pseudo_max, pseudo_max);
                            dynsys.AddTransientConstraint(s2);
                        }
                    }
                }
            }
            else
            {
                happy_about_situation = false;
            }

            // Air control: the state becomes InAir and the drawn ray returns to full length.
            if (!happy_about_situation)
            {
                // Case: Can't find an appropriate ground object.
                debug_ray_q = 1.0;
                currentState = CharacterStatesH.InAir;

                // Keeps the marker at the smallest body y minus 24 seen while airborne: with the
                // marker at 50, a body at y = 80 gives 56 and leaves it, while y = 60 gives 36 and
                // replaces it.
                if (debug_posList[1].y > body_pos.y - max_normal_dist)
                {
                    debug_posList[1].Copy(body_pos);
                    debug_posList[1].y -= max_normal_dist;
                }

                vec2 boneframe_worldspace_pos = body_DOF.TransformPosition_BoneToSolver(0.0, 0.0);
                // Air control acts along world x only.
                ConfigurationOfDOF_Axial conf = new ConfigurationOfDOF_Axial(body_DOF, worldframe,
                    worldframe,
                    boneframe_worldspace_pos.x, boneframe_worldspace_pos.y,
                    0.0, 0.0,
                    1.0, 0.0);

                double newstateDelta2 = 0.0;
                // speed (4) caps the sum of input push and current x velocity, and airSpeed (3) is
                // the push per tick.
                double speed = 4.0;
                double airSpeed = 3.0;
                double pseudo_max = 0.2;
                if (input.IsKeyDown((int)System.Windows.Forms.Keys.Left))
                {
                    newstateDelta2 -= airSpeed;
                }
                else if (input.IsKeyDown((int)System.Windows.Forms.Keys.Right))
                {
                    newstateDelta2 += airSpeed;
                }
                double current_state = conf.CalcCurrentState();

                double dx = body_DOF.GetPos_Vel().x;
                double overshoot = newstateDelta2 + dx;
                // The motor is skipped only when push and velocity share a sign and their sum
                // exceeds 4: Right at dx = 2 gives 5 and no motor, while dx = 0.5 gives a target
                // 3.5 past the current state. With no key the product is 0, so a motor targeting
                // current plus dx is still added.
                if (Math.Abs(overshoot) > speed && newstateDelta2 * dx > 0.0)
                {
                    // No need to overshoot.
                }
                else
                {
                    double target_state = current_state + overshoot;
                    Constraint_PairDOF_Motor s2 = new Constraint_PairDOF_Motor(conf, target_state, -pseudo_max, pseudo_max);
                    dynsys.AddTransientConstraint(s2);
                }
            }
        }

        /// <summary>
        /// Cross size and colour show the state: small black on ground, large white when jumping,
        /// red in air.
        /// </summary>
        public void Draw(SimpleRenderer rend)
        {
            vec2 body_pos = bod.GetDOF().GetPos();

            if (currentState == CharacterStatesH.OnGround)
            {
                rend.SetStyle(1.0, 0, 0, 0, 1.0);
                rend.DrawCross(body_pos.x, body_pos.y, 2.0);
            }
            else if (currentState == CharacterStatesH.Jumping)
            {
                rend.SetStyle(4.0, 255, 255, 255, 1.0);
                rend.DrawCross(body_pos.x, body_pos.y, 16.0);
            }
            else if (currentState == CharacterStatesH.InAir)
            {
                rend.SetStyle(2.0, 136, 34, 34, 1.0);
                rend.DrawCross(body_pos.x, body_pos.y, 3.0);
            }

            rend.DrawCircle(body_pos.x, body_pos.y, core_radius);

            rend.SetStyle(1.0, 0, 0, 0, 1.0);
            rend.DrawLine(debug_posList[0].x - 4.0, debug_posList[0].y,
                debug_posList[0].x + 4.0, debug_posList[0].y);
            rend.DrawLine(debug_posList[1].x - 2.0, debug_posList[1].y,
                debug_posList[1].x + 2.0, debug_posList[1].y);

            // The ray is drawn to raylen * debug_ray_q, without the thickness offset Tick adds to
            // its hit point, with a circle of raythickness at its end.
            vec2 to = raydir.Clone();
            to.Scale(raylen * debug_ray_q);
            vec2 intersectpoint = body_pos.Plus(to);

            rend.SetStyle(1.0, 0, 0, 0, 0.3);
            rend.DrawCircle(intersectpoint.x, intersectpoint.y, raythickness);
            rend.DrawLine(body_pos.x, body_pos.y, intersectpoint.x, intersectpoint.y);

            // Faint circles show the rest and maximum ground distances.
            rend.SetStyle(1.0, 0, 0, 0, 0.1);
            rend.DrawCircle(body_pos.x, body_pos.y, rest_normal_dist);
            rend.DrawCircle(body_pos.x, body_pos.y, max_normal_dist);
        }
    }
}
