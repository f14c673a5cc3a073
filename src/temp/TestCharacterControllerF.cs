/*
 * Hover controller that finds its ground from a single point: the closest point on the inflated
 * surfaces within max_normal_dist + 2. Tick casts a thick ray from the body away from that point.
 * When the ray hits a body, it adds transient motors between the character's DOF and the hit body:
 * an outward spring along the direction to the closest point, and a left/right key motor across
 * it. Draw shows the body, the last ray and the rest and maximum ranges.
 */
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
        public class TestCharacterControllerF : TestCharacterController {

        private Body bod;
        private double core_radius;
        private DOF worldframe;

        // debug
        private double raylen;
        private double raythickness;
        private TestApp.math.vec2 raydir;
        private double debug_ray_q;
        private TestApp.math.vec2 debug_closest_point;

        private double max_normal_dist;
        private double rest_normal_dist;

        /// <summary>
        /// Lower and upper limits for the outward spring motor.
        /// </summary>
        private double motorlimit_pos, motorlimit_neg;

        public TestCharacterControllerF(Metaphysics sim, vec2 pos, double r, DOF rootDOF) {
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

            this.debug_closest_point = new vec2(0.0, 0.0);
        }

        public void Tick(Metaphysics sim, SimpleInput input) {

            CollisionSystem collisionsys = sim.GetCollisionSystem();
            DynamicsSystem dynamicssys = sim.GetDynamicsSystem();

            DOF rootDOF = bod.GetDOF();
            vec2 rootpos = rootDOF.GetPos();

            uint self_cgroup = bod.GetCollisionShape().GetCollisionGroup();



            // The call writes the point into debug_closest_point, searching 2 units beyond
            // max_normal_dist. The controller proceeds only when the call returns true.
            bool farenough = !collisionsys.CalculateClosestPointOnInflatedSurface(debug_closest_point, self_cgroup, rootpos, max_normal_dist + 2.0);


            // When it does not proceed, raydir and debug_ray_q keep their values from the last
            // tick, so Draw repeats the old ray.
            if(!farenough) {

                // "Project away from the point" (can't see inside shapes!)
                vec2 normal = rootpos.To(debug_closest_point);
                normal.Normalize();
                this.raydir.Copy(normal);

                // debug ray
                raydir.Scale(-1.0);
                vec2 raydelta = raydir.Clone();
                raydelta.Scale(raylen);

                // test a short ray from just inside to out-beyond the character
                QueryResult_Ray result_closest_adjusted =
                    collisionsys.RayQuery_FirstIntersection(self_cgroup, rootpos.x, rootpos.y, rootpos.x + raydelta.x, rootpos.y + raydelta.y, raythickness)
                ;


                if (result_closest_adjusted != null) {

                    Body hitBody = result_closest_adjusted.GetBody();
                    DOF hitDOF = hitBody.GetDOF();
                    
                    // make footpos at contact point
                    double dist_closest_adjusted = result_closest_adjusted.GetRayParameter();
                    this.debug_ray_q = dist_closest_adjusted;

                    vec2 debug_groundcontact = raydelta.Clone();
                    // raydelta has length raylen, so this lands one ray thickness past the hit.
                    // With parameter 0.25 and thickness 8, the point lies 0.375 * 64 = 24 from the
                    // body along raydir.
                    debug_groundcontact.Scale(dist_closest_adjusted +((raythickness) / raylen));        // extrude into the core before subtracting out
                    vec2 debug_groundcontactpos = rootpos.Plus(debug_groundcontact);



                    vec2 footpos_bonespace = rootDOF.TransformPosition_BoneToSolver(0.0, 0.0);
                    // Stored in the hit body's local frame, so the anchor follows that body.
                    vec2 footpos_globalplane = hitDOF.GlobalToLocal(debug_groundcontactpos.x, debug_groundcontactpos.y);

                    // The axis is normal, pointing toward the closest point, not raydir.
                    ConfigurationOfDOF_Axial footDOF_conf = new ConfigurationOfDOF_Axial(
                        rootDOF, hitDOF, worldframe,
                        footpos_bonespace.x, footpos_bonespace.y, footpos_globalplane.x, footpos_globalplane.y,
                        normal.x, normal.y
                    );
                        
                    double cur_len = footDOF_conf.CalcCurrentState();

                    // Moves 5% of the way to the rest distance. cur_len 20 gives dif 18.4, spring
                    // 0.92 and targ_len 20.92; at or beyond 38.4, no motor is added.
                    double dif = rest_normal_dist - cur_len;
                    dif *= 0.05;
                    double spring = dif;
                    double targ_len = cur_len + spring;



                    if (spring > 0.0) {   // don't pull us if we would be spring towards too-close

                        Constraint_PairDOF_Motor footMotor = new Constraint_PairDOF_Motor(
                            footDOF_conf, targ_len, motorlimit_neg, motorlimit_pos
                        );

                        dynamicssys.AddTransientConstraint(footMotor);

                    }




                    // create a move-along-surface constraint
                    ConfigurationOfDOF_Axial cthang_conf = new ConfigurationOfDOF_Axial(
                       rootDOF, hitDOF, worldframe,
                       footpos_bonespace.x, footpos_bonespace.y, footpos_globalplane.x, footpos_globalplane.y,
                       -normal.y, normal.x
                   );

                    // D-Pad tug-hang
                    double targ2 = 0.0;
                    double speed2 = 3.0;
                    double limit2 = 0.2;

                    // The target is the current state plus 3 to either side, or plus 0 with no
                    // key, and the motor is limited to plus or minus 0.2. Left takes precedence
                    // when both keys are down.
                    if (input.IsKeyDown(Keys.Left)) {
                        targ2 -= speed2;
                    } else if (input.IsKeyDown(Keys.Right)) {
                        targ2 += speed2;
                    }

                    double cur_len2 = cthang_conf.CalcCurrentState();
                    Constraint_PairDOF_Motor cthang = new Constraint_PairDOF_Motor(cthang_conf, targ2 + cur_len2, -limit2, limit2);

                    dynamicssys.AddTransientConstraint(cthang);

                    
                } else {
                    // A miss resets the parameter, so Draw shows the full-length ray.
                    this.debug_ray_q = 1.0;

                }
            
            }

        }

        /// <summary>
        /// Draws the body's cross and circle, the ray end as a faint circle of ray thickness, and
        /// the rest and maximum range circles.
        /// </summary>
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
        }



    }
}
