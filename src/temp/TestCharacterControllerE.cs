/*
 * Hover-style character controller built on a circular dynamic body. Each Tick averages nearby
 * surface points, weighted toward closer ones, to get a ground direction, then casts a thick ray
 * that way to find the first hit body. It then adds transient motors between the character's DOF
 * and that body: one along the ray that can spring the body out toward rest_normal_dist, and one
 * across it that the left and right keys drive. Nothing is added when no surface is in range or
 * the ray misses. Draw shows the body, the last ray, the rest and maximum ranges and the averaged
 * ground point.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TestApp.editor.DCEL;
using TestApp.simulation;
using TestApp.simulation.collision;
using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.collision.queryresults;
using TestApp.simulation.dynamics;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.constraint.configurationtarget;
using TestApp.simulation.dynamics.constraint.configurationtarget.region1d;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.dof.dofsolverproxy;
using TestApp.math;
using TestApp.simpleFramework;

namespace TestApp.temp {
        public class TestCharacterControllerE : TestCharacterController {

        private Body bod;
        private double core_radius;
        /// <summary>
        /// The DOF passed in as rootDOF, used as the third DOF of each axial configuration. Tick
        /// reads the body's own DOF from bod instead.
        /// </summary>
        private DOF worldframe;

        // debug
        private double raylen;
        private double raythickness;
        private TestApp.math.vec2 raydir;
        private double debug_ray_q;
        private TestApp.math.vec2 debug_ground_pos;

        /// <summary>
        /// Search radius and ray length. The rest distance is 0.6 of it, which is 38.4 with the
        /// constructor's 64.
        /// </summary>
        private double max_normal_dist;
        private double rest_normal_dist;

        /// <summary>
        /// Lower and upper limits for the outward spring motor.
        /// </summary>
        private double motorlimit_pos, motorlimit_neg;

        public TestCharacterControllerE(Metaphysics sim, vec2 pos, double r, DOF rootDOF) {
            this.core_radius = r;

            this.max_normal_dist = 64.0;
            this.rest_normal_dist = max_normal_dist * 0.6;

            this.motorlimit_pos = 1.0;
            this.motorlimit_neg = 0.0;

            this.worldframe = rootDOF;

            // An empty polygon with one circle of radius r at its origin gives a round collision
            // shape.
            List<vec2> poly_verts = new List<vec2>();
            CollisionPolygon poly = new CollisionPolygon(poly_verts, 0.0);
            poly.AddCircle(new vec2(0.0, 0.0), r);

            this.bod = sim.MakeAndAddDynamicStickBody(100.0, poly, pos.x, pos.y, 1.0, false /*prelaunch*/);

            // debug
            this.raylen = max_normal_dist;
            this.raythickness = core_radius * 0.8;
            this.raydir = new vec2(0.0, 1.0);
            this.debug_ray_q = 1.0;
            this.debug_ground_pos = new vec2(0.0, 0.0);
        }

        public void Tick(Metaphysics sim, SimpleInput input) {

            CollisionSystem collisionsys = sim.GetCollisionSystem();
            DynamicsSystem dynamicssys = sim.GetDynamicsSystem();

            DOF rootDOF = bod.GetDOF();
            vec2 rootpos = rootDOF.GetPos();

            uint self_cgroup = bod.GetCollisionShape().GetCollisionGroup();



            // "Find the closest point (if any) on any surface to the character."

            List<QueryResult_Point> results = collisionsys.ClosestPointQuery_List(self_cgroup, rootpos.x, rootpos.y, max_normal_dist);
            // With no surface in range, no constraint is added and the ground point is reset to
            // the origin.
            if(results.Count > 0) {

                // "Translate the character 'up' according to the closest point's distance penetration and normal vector."

                // compute avg
                List<vec2> surfpoints = new List<vec2>();
                List<double> surfweights = new List<double>();
                double weight_sum = 0.0;

                for (int i = 0; i < results.Count; ++i) {
                    vec2 closest_point = results[i].GetWorldspacePos();
                    surfpoints.Add(closest_point);

                    vec2 touch_dif = rootpos.To(closest_point);
                    // Closeness weight for a point inside the range. A point 16 away scores
                    // (64-16)/64 = 0.75, and one 48 away scores 0.25.
                    double dist_like = (max_normal_dist - touch_dif.Len()) / max_normal_dist;
                    surfweights.Add(dist_like);

                    weight_sum += dist_like;
                }

                // Normalizing makes the weights sum to 1, so apcpos below is a weighted average.
                // For example, 0.75 at (0,10) and 0.25 at (10,0) give (2.5,7.5).
                for (int i = 0; i < surfweights.Count; ++i) {
                    surfweights[i] = surfweights[i] / weight_sum;
                }

                vec2 apcpos = new vec2(0.0, 0.0);

                for(int i = 0; i < surfpoints.Count; ++i) {
                    vec2 s = surfpoints[i].Clone();
                    s.Scale(surfweights[i]);
                    apcpos.x += s.x;
                    apcpos.y += s.y;
                }

                debug_ground_pos.Copy(apcpos);
                
                


                // get normal dir
                vec2 targ_normaldir = rootpos.To(apcpos);
                targ_normaldir.Normalize();
                this.raydir.Copy(targ_normaldir);



                // re-query the collision system -
                // ray along normal direction, for how far we have to move.
                vec2 raydelta = raydir.Clone();
                raydelta.Scale(max_normal_dist);

                QueryResult_Ray result_closest_adjusted =
                    collisionsys.RayQuery_FirstIntersection(self_cgroup, rootpos.x, rootpos.y, rootpos.x + raydelta.x, rootpos.y + raydelta.y, raythickness)
                ;

                // A miss leaves the parameter at 1, so Draw shows the full-length ray.
                this.debug_ray_q = result_closest_adjusted == null ? 1.0 : result_closest_adjusted.GetRayParameter();

                // project character body outward with D3 constraint
                if (result_closest_adjusted != null) {

                    double dist_closest_adjusted = result_closest_adjusted.GetRayParameter();


                    vec2 debug_groundpos = raydelta.Clone();
                    // raydelta has length raylen, so adding raythickness/raylen to the ray
                    // parameter places the ground point one ray thickness past the hit. With
                    // parameter 0.5 and core radius 10 (thickness 8), it lies 0.625 * 64 = 40 from
                    // the body.
                    debug_groundpos.Scale(dist_closest_adjusted + (raythickness / raylen));
                    vec2 debug_groundposa = rootpos.Plus(debug_groundpos);
                    
                    this.debug_ray_q = dist_closest_adjusted;

                    DOF hitDOF = result_closest_adjusted.GetBody().GetDOF();

                    // make footDOF
                    vec2 footpos_bonespace = rootDOF.TransformPosition_BoneToSolver(0.0, 0.0);
                    // Stored in the hit body's local frame, so the anchor moves with that body.
                    vec2 footpos_globalplane = hitDOF.GlobalToLocal(debug_groundposa.x, debug_groundposa.y);
                    // Measured along -raydir, the direction from the ground back toward the body.
                    ConfigurationOfDOF_Axial footDOF_conf = new ConfigurationOfDOF_Axial(
                        rootDOF, hitDOF, worldframe,
                        footpos_bonespace.x, footpos_bonespace.y, footpos_globalplane.x, footpos_globalplane.y,
                        -raydir.x, -raydir.y
                    );

                    double cur_len = footDOF_conf.CalcCurrentState();

                    // length factors
                    double dif = (rest_normal_dist - cur_len);
                    // Closes 5% of the gap to the rest distance per tick. With cur_len 30, dif is
                    // 8.4, spring is 0.42 and targ_len is 30.42; at or beyond 38.4, no motor is
                    // added.
                    dif *= 0.05;
                    double spring = dif;
                    double targ_len = cur_len + spring;

                    // The same anchors, measured along the perpendicular of raydir, which runs
                    // along the surface.
                    ConfigurationOfDOF_Axial footDOF_conf__perp = new ConfigurationOfDOF_Axial(
                        rootDOF, hitDOF, worldframe,
                        footpos_bonespace.x, footpos_bonespace.y, footpos_globalplane.x, footpos_globalplane.y,
                        raydir.y, -raydir.x
                    );


                    if(spring > 0.0) {   // don't pull us if we would be spring towards too-close

                        Constraint_PairDOF_Motor footMotor = new Constraint_PairDOF_Motor(footDOF_conf, targ_len, motorlimit_neg, motorlimit_pos);

                        dynamicssys.AddTransientConstraint(footMotor);

                    }



                    // foot D-Pad
                    double targ_pos = 0.0;
                    double speed = 3.0;
                    double limit = 0.2;

                    if (input.IsKeyDown(Keys.Left)) {
                        targ_pos -= speed;
                    } else if (input.IsKeyDown(Keys.Right)) {
                        targ_pos += speed;
                    }

                    double cur_len_perp = footDOF_conf__perp.CalcCurrentState();
                    Constraint_PairDOF_Motor footMotor_perp = new Constraint_PairDOF_Motor(footDOF_conf__perp, targ_pos + cur_len_perp, -limit, limit);

                    dynamicssys.AddTransientConstraint(footMotor_perp);

                }

            } else {
                this.debug_ground_pos.x = 0.0;
                this.debug_ground_pos.y = 0.0;
            }

        }

        public void Draw(SimpleRenderer rend) {
            vec2 worldpos = bod.GetDOF().GetPos();

            rend.SetStyle(1.0, 0, 0, 0, 1.0);
            rend.DrawCross(worldpos.x, worldpos.y, 2.0);

            rend.DrawCircle(worldpos.x, worldpos.y, core_radius);


            vec2 endpos = raydir.Clone();
            endpos.Scale(raylen * this.debug_ray_q);
            vec2 debug_groundc = worldpos.Plus(endpos);

            // debug
            rend.SetStyle(1.0, 0, 0, 0, 0.3);
            rend.DrawCircle(debug_groundc.x, debug_groundc.y, raythickness);

            rend.DrawLine(worldpos.x, worldpos.y, debug_groundc.x, debug_groundc.y);

            rend.SetStyle(1.0, 0, 0, 0, 0.1);
            rend.DrawCircle(worldpos.x, worldpos.y, rest_normal_dist);
            rend.DrawCircle(worldpos.x, worldpos.y, max_normal_dist);


            rend.SetStyle(1.0, 0x88, 0x22, 0x22, 1.0);
            rend.DrawLine(worldpos.x, worldpos.y, debug_ground_pos.x, debug_ground_pos.y);
            rend.DrawPlus(debug_ground_pos.x, debug_ground_pos.y, 2.0);
        }



    }
}
