using System;

using TestApp.simpleFramework;
using TestApp.math;
using TestApp.simulation.dynamics.dof;

//phsyical motivation: simple 'hinge' constraint between 2 DOFs
//math: angular offset between 2 DOFs 

namespace TestApp.simulation.dynamics.constraint.configurationofdof
{
    /// <summary>
    /// Hinge-style constraint whose state is the orientation of the second DOF measured relative to
    /// the direction from its anchor to the first DOF's anchor.
    /// </summary>
    public class ConfigurationOfDOF_Angle : ConfigurationOfDOF_Pair_Base
    {
        public ConfigurationOfDOF_Angle(DOF b1, DOF b2, double r1x, double r1y, double r2x, double r2y) :
            base(b1, b2, r1x, r1y, r2x, r2y) { }

        //This is the 'actual' angular offset
        public override double CalcCurrentStateAndBuildGradients()
        {
            //Part 1 : construct a vector 'v' going from one point on the 2nd body to the location of a point on the first
            vec2 pA = dof1.LocalToGlobal_Solver(r1.x, r1.y);
            vec2 pB = dof2.LocalToGlobal_Solver(r2.x, r2.y);
            vec2 v = pB.To(pA);

            // When v.x is zero the slope v.y/v.x in the gradient denominator is undefined, so the
            // state is reported as 0 rather than dividing by zero.
            if (v.x == 0) { Console.WriteLine("Constraint_Angle.CalcStateAndGradients() has a null v.x: " + v.ToString()); return 0; } //have to return something, but this is arbitrary (might cause jitter at this configuration)

            //Part 2 : calculate the gradients of the angle
            double denom = (((v.y / v.x) * (v.y / v.x)) + 1) * (v.x * v.x);
            // The denominator expands to v.x*v.x + v.y*v.y, so g is the perpendicular of v divided
            // by its squared length. For v = (3, 4), denom = 25.
            vec2 g = v.Perp(); g.Scale(-1 / denom);

            proxy1.BuildGradients_UndirectedDistance(g.x, g.y, r1.x, r1.y);
            // Only the second proxy gets the angle gradient, and it gets it with the sign flipped,
            // because v runs from the second anchor toward the first.
            proxy2.BuildGradients_Angle(-g.x, -g.y, r2.x, r2.y);

            //Part 3 : construct the actual error signal
            double offOrn = Math.Atan2(v.y, v.x);
            double curOrn = dof2.GetOrn_Solver();
            double ret = curOrn - offOrn;
            // Wrapping keeps the error in one fixed range, so a target near the wrap point is not
            // read as a full turn away.
            ret = mathutils.WrapAngle_Pos(ret);

            //Implentation note: this corresponds to the error term C from the paper.
            return ret;
        }

        /// <summary>
        /// This uses the non-solver position and orientation, so it measures the committed state
        /// instead of the in-progress solver iterate. The gradient lines compute g but never use
        /// it.
        /// </summary>
        public override double CalcCurrentState() //a copy-pasted version that doesn't build gradients
        {
            //Part 1 : construct a vector 'v' going from one point on the 2nd body to the location of a point on the first
            vec2 pA = dof1.LocalToGlobal(r1.x, r1.y);
            vec2 pB = dof2.LocalToGlobal(r2.x, r2.y);
            vec2 v = pB.To(pA);

            if (v.x == 0) { Console.WriteLine("Constraint_Angle.CalcCurrentState() has a null v.x: " + v.ToString()); return 0; } //have to return something, but this is arbitrary (might cause jitter at this configuration)

            //copy-pasted gradient calc to get equivalent weights
            double denom = (((v.y / v.x) * (v.y / v.x)) + 1) * (v.x * v.x);
            vec2 g = v.Perp(); g.Scale(-1 / denom);

            //Part 2 : construct the state signal
            double offOrn = Math.Atan2(v.y, v.x);
            double curOrn = dof2.GetOrn();
            double ret = curOrn - offOrn;
            ret = mathutils.WrapAngle_Pos(ret);

            //Implentation note: this corresponds to the error term C from the paper.
            return ret;
        }

        /// <summary>
        /// Draws an arc between the anchor-to-anchor direction and the second DOF's local x axis,
        /// which shows the angle being constrained.
        /// </summary>
        public override void Draw(SimpleRenderer rend)
        {
            vec2 p1 = dof1.GetPos();
            vec2 p2 = dof2.GetPos();

            vec2 g1 = dof1.LocalToGlobal(r1.x, r1.y);
            vec2 g2 = dof2.LocalToGlobal(r2.x, r2.y);
            vec2 v = g2.To(g1);

            mat22 rot = mat22.BuildRotMatrix(dof2.GetOrn());
            vec2 dir = mat22.MatRotToGlobal(new vec2(1, 0), rot);

            rend.DrawCircularArc_Convex(g2.x, g2.y, g2.x + v.x, g2.y + v.y, g2.x + dir.x, g2.y + dir.y, 8);
            base.Draw(rend);
        }

        /// <summary>
        /// Draws a small bracket at the limit angle, 8 units out from the second anchor. The sign
        /// of dir selects which side of the spoke the bracket legs point to.
        /// </summary>
        public override void DrawLimit(SimpleRenderer rend, double limit, double dir)
        {
            vec2 gloc = dof2.LocalToGlobal(r2.x, r2.y);

            mat22 oriented = mat22.BuildRotMatrix(dof2.GetOrn() - limit);
            vec2 fwd = oriented.RotToGlobal(new vec2(1, 0));
            vec2 right = fwd.Perp(); right.Scale(-1);

            double width = 3;
            double height = dir * 2;
            vec2 c = new vec2(gloc.x + 8 * fwd.x, gloc.y + 8 * fwd.y);

            vec2 p1 = new vec2(c.x - width * fwd.x, c.y - width * fwd.y);
            vec2 p2 = new vec2(c.x + width * fwd.x, c.y + width * fwd.y);

            rend.DrawLine(p1.x, p1.y, p2.x, p2.y);
            rend.DrawLine(p1.x, p1.y, p1.x - height * right.x, p1.y - height * right.y);
            rend.DrawLine(p2.x, p2.y, p2.x - height * right.x, p2.y - height * right.y);
        }


    }
}
