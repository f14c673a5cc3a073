/*
 * Couples dof1's attachment point to a belt whose path geometry is expressed in dof2's bone space.
 * Each Solve finds the point's nearest position on the path. It first pulls the point onto the
 * path with a zero-target distance constraint. It then runs a tangential motor that moves the
 * point and the belt's PathDOF together, so the point heads for the path position at the PathDOF
 * state plus target_dist. Draw shows the attachment and that moving target.
 */
using TestApp.math;
using TestApp.simulation.dynamics.constraintgeometry;
using TestApp.simulation.dynamics.constraintgeometry.pathdof;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.constraint.configurationtarget;
using TestApp.simulation.dynamics.constraint.configurationtarget.region1d;
using TestApp.simulation.dynamics.dof;
using System;
using TestApp.simpleFramework;

namespace TestApp.simulation.dynamics.constraint {
    /// <summary>
    /// Ties an attachment point to a position along a conveyor belt.
    /// 
    /// Acts as a filled-in version of Constraint_PointOnPath, except it's controlled by a conveyor belt.
    /// </summary>
    public class Constraint_PointOnBelt : Constraint {

        private DOF dof1;
        private vec2 r1;
        private DOF dof2;

        private ConveyorBelt belt;
        /// <summary>
        /// Offset along the path that is added to the PathDOF state, so the target position travels
        /// with the belt.
        /// </summary>
        private double target_dist;

        public Constraint_PointOnBelt(DOF dofA, DOF dofB, vec2 attachA, ConveyorBelt b, double targ_dist) {
            this.dof1 = dofA;
            this.dof2 = dofB;
            this.r1 = attachA;

            this.belt = b;
            this.target_dist = targ_dist; 
        }

        public void Solve() {

            ConstraintGeometry geom = belt.GetConstraintGeometry();

            // "Make the extra foot DOF a projection of ourselves on the belt's constraint geometry."
            vec2 p1_world = dof1.LocalToGlobal_Solver(r1.x, r1.y);
            // The world position is taken into dof2's solver-local frame and then into its bone
            // space, where the path geometry is queried.
            vec2 p1_2_local = dof2.GlobalToLocal_Solver(p1_world.x, p1_world.y);
            vec2 p1_2 = dof2.TransformPosition_SolverToBone(p1_2_local.x, p1_2_local.y);

            QueryResult_PointOnPath feetpos_onpath = geom.PointOnPathQuery(p1_2);
            if (feetpos_onpath == null) {
                Console.WriteLine("WARNING! Constraint_PointOnPath.Solve() got a null point-on-path result!");
                return;
            }



            // Calculate distance to target "motor" destination
            vec2 pos2 = dof2.TransformPosition_BoneToSolver(feetpos_onpath.position.x, feetpos_onpath.position.y);
            vec2 tangent = dof2.TransformNormal_BoneToSolver(feetpos_onpath.tangent.x, feetpos_onpath.tangent.y);

            // The target is the single value 0, so the limit target drives the measured distance
            // to zero.
            Region1D_Linear_Point motortarget = new Region1D_Linear_Point(0.0);
            ConfigurationTarget_Limit linearmotor = new ConfigurationTarget_Limit(motortarget);



           // "Plug that into a point-to-point constraint, with an optional normal-constraint for 'inside corners'"

            ConfigurationOfDOF dist_conf;
            // Past an end of the path, the point is pulled straight at the end position in every
            // direction. Otherwise only the component along the path normal is constrained, which
            // leaves movement along the tangent to the motor step below.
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

            Constraint_PairDOF c_motor = new Constraint_PairDOF(dist_conf, linearmotor);
            c_motor.Solve();



            ConfigurationOfDOF_Distance_Directed dist_conf2 = new ConfigurationOfDOF_Distance_Directed(
                dof1, dof2,
                r1.x, r1.y, pos2.x, pos2.y, tangent.x, tangent.y
            );
            // Builds the gradients that CalcSumOfScaledSquaredGradientLengths and Project below
            // rely on, so it has to run first.
            double cur_dist = dist_conf2.CalcCurrentStateAndBuildGradients();
            

            
            PathDOF pathDOF = belt.GetPathDOF();

            // find target distance for DOF
            double cur_dist_along_path = feetpos_onpath.distance;
            double targ_dist_along_path = geom.ConvertRawDistanceToDistanceAlongPath_AlwaysWrap(
                pathDOF.GetState() + target_dist
               ); 



            // calculate path motor gradient
            double delta = geom.GetValidDistanceDelta_Shortest(targ_dist_along_path, cur_dist_along_path);
            // A zero delta means the point already sits at the target, and returning here also
            // skips the projection.
            if (delta == 0.0)
                return;

            double path_epsilon = 0.0000001;
            double variation = 1.0;

            // The attached pair and the PathDOF share the correction, so both gradient sums go
            // into the denominator. path_epsilon keeps it above zero when all gradients vanish.
            // Example: sums of 3 and 1 with a delta of 2 give a lambda of about -0.5.
            double denom = dist_conf2.CalcSumOfScaledSquaredGradientLengths() + pathDOF.CalcSumOfScaledSquaredGradientLengths() + path_epsilon;
            double lambda = -delta * variation * (1.0 / denom);

            // The same lambda goes to the pair and to the belt's PathDOF.
            dist_conf2.Project(lambda);
            pathDOF.Project(lambda);

        }

        public void SetUID(int n) { }

        public void Draw(SimpleRenderer rend) {
            vec2 worldspacePos = dof1.GetPos();
            vec2 c1 = dof1.LocalToGlobal(r1.x, r1.y);

            rend.SetStyle(1.0, 0x88, 0x22, 0x22, 1.0);
            rend.DrawLine(c1.x, c1.y, worldspacePos.x, worldspacePos.y);
            rend.DrawPlus(c1.x, c1.y, 2.0);


            // belt debugging
            ConstraintGeometry geom = belt.GetConstraintGeometry();
            PathDOF pathDOF = belt.GetPathDOF();

            // Recomputes the target position as Solve does, then carries it from bone space
            // through solver space to world space for the blue cross.
            double st = geom.ConvertRawDistanceToDistanceAlongPath_AlwaysWrap(pathDOF.GetState() + target_dist);
            vec2 tgt_pos = geom.GetLocalspacePosition(st);

            vec2 c0_2 = dof2.TransformPosition_BoneToSolver(tgt_pos.x, tgt_pos.y);

            vec2 c2 = dof2.LocalToGlobal(c0_2.x, c0_2.y);

            rend.SetStyle(1.0, 0x00, 0x00, 0xFF, 1.0);
            rend.DrawCross(c2.x, c2.y, 2.0);

        }

    }
}
