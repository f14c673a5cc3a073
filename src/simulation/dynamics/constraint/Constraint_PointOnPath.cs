/*
 * Moves dof1's attachment point along a path fixed in dof2's bone space. UpdateController measures
 * the current path position and sets motor_target one motorspeed step ahead. PreSolve clears
 * d_total. Each Solve then keeps the point on the path and pushes it along the tangent toward
 * motor_target, adding each push to d_total, which is clamped to plus or minus motorlimit.
 * UpdateController and PreSolve therefore run before a step's Solve calls; otherwise the motor
 * chases a stale target and the clamp carries over from the previous step.
 */
using TestApp.math;
using TestApp.simulation.dynamics.constraintgeometry;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.constraint.configurationtarget;
using TestApp.simulation.dynamics.constraint.configurationtarget.region1d;
using TestApp.simulation.dynamics.dof;
using System;
using TestApp.simpleFramework;

namespace TestApp.simulation.dynamics.constraint {
    public class Constraint_PointOnPath : Constraint {

        private DOF dof1;
        private vec2 r1;
        private DOF dof2;

        private ConstraintGeometry geom;
        /// <summary>
        /// Distance along the path that UpdateController adds to the measured position each time it
        /// runs.
        /// </summary>
        private double motorspeed;
        /// <summary>
        /// Bound on the accumulated push d_total between two PreSolve calls.
        /// </summary>
        private double motorlimit;

        // tween procedure
        private double d_total;

        // controller procedure
        private double motor_target;

        public Constraint_PointOnPath(DOF dofA, DOF dofB, vec2 attachA, ConstraintGeometry path, double speed, double limit) {
            this.dof1 = dofA;
            this.dof2 = dofB;
            this.r1 = attachA;

            this.geom = path;
            this.motorspeed = speed;
            this.motorlimit = limit;

            d_total = 0.0;
            motor_target = 0.0;
        }

        // Make measurements of the world before we work with them
        public void UpdateController() {

            // Uses the non-solver transforms, unlike Solve.
            vec2 p1_world = dof1.LocalToGlobal(r1.x, r1.y);
            vec2 p1_2_local = dof2.GlobalToLocal(p1_world.x, p1_world.y);
            vec2 p1_2 = dof2.TransformPosition_SolverToBone(p1_2_local.x, p1_2_local.y);

            QueryResult_PointOnPath feetpos_onpath = geom.PointOnPathQuery(p1_2);
            if (feetpos_onpath == null) {
                Console.WriteLine("WARNING! Constraint_PointOnPath.UpdateController() got a null point-on-path result!");
                return;
            }

            // Example: a measured distance of 10 and a motorspeed of 2 give a raw target of 12,
            // which is then wrapped or clamped onto the path's valid range.
            double targ_dist_pre = feetpos_onpath.distance + motorspeed;
            this.motor_target = geom.ConvertRawDistanceToDistanceAlongPath_WrapOrClamp(targ_dist_pre);

        }

        // clear online local projection state
        public void PreSolve() {
            d_total = 0.0;
        }

        public void Solve() {

            vec2 p1_world = dof1.LocalToGlobal_Solver(r1.x, r1.y);
            vec2 p1_2_local = dof2.GlobalToLocal_Solver(p1_world.x, p1_world.y);
            vec2 p1_2 = dof2.TransformPosition_SolverToBone(p1_2_local.x, p1_2_local.y);

            QueryResult_PointOnPath feetpos_onpath = geom.PointOnPathQuery(p1_2);
            if (feetpos_onpath == null) {
                Console.WriteLine("WARNING! Constraint_PointOnPath.Solve() got a null point-on-path result!");
                return;
            }



            // measure world
            vec2 pos2 = dof2.TransformPosition_BoneToSolver(feetpos_onpath.position.x, feetpos_onpath.position.y);
            vec2 tangent = dof2.TransformNormal_BoneToSolver(feetpos_onpath.tangent.x, feetpos_onpath.tangent.y);

            Region1D_Linear_Point motortarget = new Region1D_Linear_Point(0.0);
            ConfigurationTarget_Limit linearmotor = new ConfigurationTarget_Limit(motortarget);




            ConfigurationOfDOF dist_conf;
            // Beyond an end, the distance to the end point is constrained in all directions.
            // Otherwise only the distance along the path normal is constrained, so sliding is left
            // to the motor step.
            if (feetpos_onpath.isBeyondEnd) {
                dist_conf = new ConfigurationOfDOF_Distance_Undirected(
                    dof1, dof2,
                    r1.x, r1.y, pos2.x, pos2.y
                );
            } else {

                vec2 tangent_normal = tangent.Perp();

                dist_conf = new ConfigurationOfDOF_Distance_Directed(
                    dof1, dof2,
                    r1.x, r1.y, pos2.x, pos2.y, tangent_normal.x, tangent_normal.y
                );
            }



            // apply constraint
            Constraint_PairDOF c_motor = new Constraint_PairDOF(dist_conf, linearmotor);
            c_motor.Solve();



            ConfigurationOfDOF_Distance_Directed dist_conf2 = new ConfigurationOfDOF_Distance_Directed(
                dof1, dof2,
                r1.x, r1.y, pos2.x, pos2.y, tangent.x, tangent.y
            );

            // Must run before the gradient sum and Project below, which use the gradients it
            // builds.
            double cur_dist = dist_conf2.CalcCurrentStateAndBuildGradients();



            double cur_dist_along_path = feetpos_onpath.distance;

            // use new controller method
            double delta = geom.GetValidDistanceDelta_Shortest(motor_target, cur_dist_along_path);
            if (delta == 0.0)
                return;


            double path_epsilon = 0.0000001;
            double variation = 1.0;
            // Only the pair's gradients appear here, since this path has no DOF of its own.
            double denom = dist_conf2.CalcSumOfScaledSquaredGradientLengths() + path_epsilon;
            double lambda = -delta * variation * (1.0 / denom);


            // clamp globally
            double lastdtotal = d_total;
            // Example: with motorlimit 0.5, d_total 0.4 and lambda 0.3, d_total becomes 0.5, so
            // only the 0.1 that fits under the limit is projected.
            d_total = Math.Min(motorlimit, Math.Max(-motorlimit, d_total + lambda));
            double deltadtotal = d_total - lastdtotal;


            dist_conf2.Project(deltadtotal);


        }

        public void SetUID(int n) { }

        public void Draw(SimpleRenderer rend) {
            rend.SetStyle(1.0, 0x88, 0x88, 0x22, 1.0);
            // The path is drawn at dof2's current position and orientation.
            geom.Draw(rend, dof2.GetPos(), dof2.GetOrn());

            vec2 worldspacePos = dof1.GetPos();
            vec2 c1 = dof1.LocalToGlobal(r1.x, r1.y);

            rend.SetStyle(1.0, 0x88, 0x22, 0x22, 1.0);
            rend.DrawLine(c1.x, c1.y, worldspacePos.x, worldspacePos.y);
            rend.DrawPlus(c1.x, c1.y, 2.0);



        }
    }
}
