/*
 * Motor for a belt running along part of a collision shape's outline. The belt's position along
 * that path is its own dynamic degree of freedom. UpdateController sets a target one speed step
 * ahead, and the Solve iterations project the belt state toward it, with the total correction per
 * step capped at ±motorlimit. PreSolve clears that total and must come before the step's Solve
 * calls.
 */
using System;
using System.Linq;
using TestApp.simpleFramework;
using TestApp.math;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.constraintgeometry;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.constraint.configurationtarget.region1d;
using TestApp.simulation.dynamics.constraint.configurationtarget;
using TestApp.simulation.dynamics.constraintgeometry.pathdof;

namespace TestApp.simulation.dynamics.constraintgeometry
{
    public class ConveyorBelt
    {
        private Body bod;

        private PathDOF_Dynamic beltDOF;
        private ConstraintGeometry path;

        double motorlimit;
        double d_total;
        double motorspeed;
        double motor_target;


        public ConveyorBelt(Body b, CollisionShape shape, int startI, int endI, double invmass, double motor_limit, double motor_speed)
        {
            bod = b;

            // Registers this belt on the shape between the two indices; the shape returns the path
            // the belt follows.
            path = shape.RegisterBelt(startI, endI, this);

            beltDOF = new PathDOF_Dynamic(path, 0, invmass);

            motorlimit = motor_limit;
            d_total = 0;
            motorspeed = motor_speed;
            motor_target = 0;
        }

        public PathDOF GetPathDOF() { return beltDOF; }
        public ConstraintGeometry GetConstraintGeometry() { return path; }

        public void UpdateController()
        {
            double cur = beltDOF.GetState();
            // The target is the current position plus one speed step, passed through the path's
            // wrapping conversion.
            motor_target = path.ConvertRawDistanceToDistanceAlongPath_AlwaysWrap(cur + motorspeed);

            beltDOF.ResetMovement();
        }

        public void PreSolve()
        {
            d_total = 0;
        }

        public void Solve()
        {
            double state = beltDOF.GetState();
            // Signed gap between target and state, as the path measures it; zero means the belt is
            // already on target.
            double delta = path.GetValidDistanceDelta_Shortest(motor_target, state);

            if (delta == 0) { return; } //at target

            double motor_epsilon = 0.0000001;

            double scale = 1 / (beltDOF.CalcSumOfScaledSquaredGradientLengths() + motor_epsilon);
            double invmass = 1.0;
            double delta_d = (-delta) * invmass * scale;

            double d_prev = d_total;
            // Clamps the running total, so across all Solve calls of one step the belt receives at
            // most motorlimit of correction in either direction.
            d_total = Math.Min(motorlimit, Math.Max(-motorlimit, d_total + delta_d));
            double delta_d_clamped = d_total - d_prev;

            beltDOF.Project(-delta_d_clamped);
        }


        public void Draw(SimpleRenderer rend)
        {
            DOF dof = bod.GetDOF();

            double s = beltDOF.GetState();
            vec2 bonelocal = path.GetLocalspacePosition(s);

            // The path gives bone-local coordinates. These are converted to solver-local and then
            // to global before the red marker is drawn.
            vec2 solverlocal = dof.TransformPosition_BoneToSolver(bonelocal.x, bonelocal.y);
            vec2 glob = dof.LocalToGlobal(solverlocal.x, solverlocal.y);

            rend.SetStyle(1, 255, 0, 0, 1);
            rend.DrawAABB(glob.x - 2, glob.x + 2, glob.y - 2, glob.y + 2);

            vec2 pos = dof.GetPos();
            double ang = dof.GetOrn();

            path.Draw(rend, pos, ang);
        }
    }
}
