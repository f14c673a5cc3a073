/*
 * Keeps a circular dynamic body hovering and walking along whatever a thick ray from it first
 * hits. Each Tick casts the ray along raydir and, on a hit, builds two axial configurations
 * between the body and the hit body in the world frame. The one along (0,-1) gets a motor only
 * when the measured distance is below the rest distance. The one along (1,0) always gets a motor,
 * which moves toward an arrow-key step or holds position. Both motors are added as transient
 * constraints on every hit tick, and Draw shows the body, the ray up to the last hit and the two
 * distance circles.
 */
using System.Collections.Generic;

using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation;
using TestApp.simulation.collision;
using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.collision.queryresults;
using TestApp.simulation.dynamics;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.dynamics.constraint.configurationofdof;

namespace TestApp.temp
{
    public class TestCharacterControllerD : TestCharacterController
    {
        Body bod;
        double core_radius;
        DOF worldframe;
        double raylen;
        double raythickness;
        vec2 raydir;
        double debug_ray_q;
        double max_normal_dist;
        double rest_normal_dist;
        double motorlimit_pos;
        double motorlimit_neg;

        public TestCharacterControllerD(Metaphysics sim, vec2 pos, double r, DOF rootDOF)
        {
            core_radius = r;
            max_normal_dist = 64;
            // With max_normal_dist at 64, the rest distance is 38.4.
            rest_normal_dist = max_normal_dist * 0.6;
            motorlimit_pos = 1;
            motorlimit_neg = 0;
            worldframe = rootDOF;

            List<vec2> pointList = new List<vec2>();
            CollisionPolygon shape = new CollisionPolygon(pointList, 0);
            shape.AddCircle(new vec2(0, 0), r);
            bod = sim.MakeAndAddDynamicStickBody(100, shape, pos.x, pos.y, 1, false);

            raylen = max_normal_dist;
            // The ray's thickness is 0.8 of the body radius, and its length equals the maximum
            // normal distance.
            raythickness = core_radius * 0.8;
            raydir = new vec2(0, 1);
            // Fraction of the ray length shown by Draw; 1 means the full ray is shown.
            debug_ray_q = 1;
        }

        public void Tick(Metaphysics sim, SimpleInput input)
        {
            CollisionSystem colSys = sim.GetCollisionSystem();
            DynamicsSystem dynSys = sim.GetDynamicsSystem();
            DOF dof = bod.GetDOF();
            vec2 pos = dof.GetPos();
            uint colGroup = bod.GetCollisionShape().GetCollisionGroup();

            vec2 ray = raydir.Clone();
            ray.Scale(raylen);
            QueryResult_Ray hit = colSys.RayQuery_FirstIntersection(colGroup, pos.x, pos.y, pos.x + ray.x, pos.y + ray.y, raythickness);
            if (hit != null)
            {
                Body hitBody = hit.GetBody();
                DOF hitDOF = hitBody.GetDOF();
                double q = hit.GetRayParameter();
                debug_ray_q = q;

                vec2 offset = ray.Clone();
                // Scaling by q + raythickness/raylen moves the contact exactly one ray thickness
                // past the hit parameter. For example, with raylen 64, q 0.25 and thickness 8, the
                // contact is 0.375 × 64 = 24 along the ray.
                offset.Scale(q + raythickness / raylen);
                vec2 contact = pos.Plus(offset);

                vec2 anchorLocal = dof.TransformPosition_BoneToSolver(0, 0);
                vec2 contactLocal = hitDOF.GlobalToLocal(contact.x, contact.y);

                //spring along the ray
                ConfigurationOfDOF_Axial normalConfig = new ConfigurationOfDOF_Axial(dof, hitDOF, worldframe,
                    anchorLocal.x, anchorLocal.y, contactLocal.x, contactLocal.y, 0, -1);
                double normalState = normalConfig.CalcCurrentState();
                // Closes 5% of the gap to the rest distance each tick. If the world frame is
                // unrotated and the anchor is the body position, a state of 24 gives a delta of
                // (38.4 − 24) × 0.05 = 0.72 and a target of 24.72.
                double normalDelta = rest_normal_dist - normalState;
                normalDelta *= 0.05;
                double normalTarget = normalState + normalDelta;
                // The motor is added only when the body is closer than the rest distance, so this
                // spring only pushes apart.
                if (normalDelta > 0)
                {
                    Constraint_PairDOF_Motor normalMotor = new Constraint_PairDOF_Motor(normalConfig, normalTarget, motorlimit_neg, motorlimit_pos);
                    dynSys.AddTransientConstraint(normalMotor);
                }

                //walking across the ray
                ConfigurationOfDOF_Axial tangentConfig = new ConfigurationOfDOF_Axial(dof, hitDOF, worldframe,
                    anchorLocal.x, anchorLocal.y, contactLocal.x, contactLocal.y, 1, 0);
                double tangentStep = 0;
                double walkSpeed = 3;
                double tangentLimit = 0.5;
                // Left wins when both arrows are held, because right is checked only in the else
                // branch.
                if (input.IsKeyDown(SimpleInput.VK_LEFT)) //left arrow
                {
                    tangentStep -= walkSpeed;
                }
                else if (input.IsKeyDown(SimpleInput.VK_RIGHT)) //right arrow
                {
                    tangentStep += walkSpeed;
                }
                double tangentState = tangentConfig.CalcCurrentState();
                // With no key held the target equals the current state, so the motor holds the
                // tangent position rather than leaving it free; the step is bounded by the ±0.5
                // limits passed here.
                Constraint_PairDOF_Motor tangentMotor = new Constraint_PairDOF_Motor(tangentConfig, tangentStep + tangentState, -tangentLimit, tangentLimit);
                dynSys.AddTransientConstraint(tangentMotor);
            }
            else
            {
                // A miss resets the drawn ray to full length.
                debug_ray_q = 1;
            }
        }

        public void Draw(SimpleRenderer rend)
        {
            vec2 pos = bod.GetDOF().GetPos();
            rend.SetStyle(1, 0, 0, 0, 1);
            rend.DrawCross(pos.x, pos.y, 2);
            rend.DrawCircle(pos.x, pos.y, core_radius);

            vec2 ray = raydir.Clone();
            ray.Scale(raylen * debug_ray_q);
            vec2 rayEnd = pos.Plus(ray);
            rend.SetStyle(1, 0, 0, 0, 0.3);
            rend.DrawCircle(rayEnd.x, rayEnd.y, raythickness);
            rend.DrawLine(pos.x, pos.y, rayEnd.x, rayEnd.y);

            rend.SetStyle(1, 0, 0, 0, 0.1);
            // Faint circles mark the rest distance and the maximum distance around the body.
            rend.DrawCircle(pos.x, pos.y, rest_normal_dist);
            rend.DrawCircle(pos.x, pos.y, max_normal_dist);
        }
    }
}
