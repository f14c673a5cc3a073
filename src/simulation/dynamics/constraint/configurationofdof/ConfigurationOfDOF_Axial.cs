/*
 * Measures a signed distance along an axis. It is the vector from the point on dof2 to the point
 * on dof1, dotted with a direction held in dof3's frame. The solver path evaluates through the
 * _Solver transforms and writes each side's gradient into its proxy. The plain path uses the
 * ordinary transforms and only returns the value, which DrawLimit and Draw also use to show the
 * geometry.
 */
using System;

// project-specific includes
using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.dof;

namespace TestApp.simulation.dynamics.constraint.configurationofdof {
    public class ConfigurationOfDOF_Axial : ConfigurationOfDOF_Pair_Base {
        private DOF dof3;
        /// <summary>
        /// Used as given, without normalising, so the value is a true distance only when this
        /// vector has unit length.
        /// </summary>
        private vec2 n_local;

        public ConfigurationOfDOF_Axial(DOF b1, DOF b2, DOF b3, double r1x, double r1y, double r2x, double r2y, double nx, double ny) 
        : base(b1, b2, r1x, r1y, r2x, r2y) { 
            dof3 = b3;
            n_local = new vec2(nx, ny);
        }

        public override double CalcCurrentStateAndBuildGradients() {
            vec2 p1 = dof1.LocalToGlobal_Solver(r1.x, r1.y);
            vec2 p2 = dof2.LocalToGlobal_Solver(r2.x, r2.y);
            vec2 n = dof3.RotToGlobal_Solver(n_local.x, n_local.y);
            // For example, p1=(10,5), p2=(4,1) and n=(0,-1) give dp=(6,4) and a state of -4.
            vec2 dp = p2.To(p1);

            // gradient components: perform cross product of the local attachment point with the local dir, and the dir to obtain the sign!
            proxy1.BuildGradients_UndirectedDistance(n.x, n.y, r1.x, r1.y);
            // The second side gets the negated direction because moving p2 along n shrinks the
            // value.
            proxy2.BuildGradients_UndirectedDistance(-n.x, -n.y, r2.x, r2.y);

            // return the signed error
            return dp.Dot(n);
        }

        public override double CalcCurrentState() {
            vec2 p1 = dof1.LocalToGlobal(r1.x, r1.y);
            vec2 p2 = dof2.LocalToGlobal(r2.x, r2.y);
            vec2 n = dof3.RotToGlobal(n_local.x, n_local.y);
            vec2 dp = p2.To(p1);
            return dp.Dot(n);
        }

        public override void Draw(SimpleRenderer rend) {
            // get points
            vec2 p0 = dof1.GetPos();
            vec2 p1 = dof2.GetPos();
            vec2 p2 = dof1.LocalToGlobal(r1.x, r1.y);
            vec2 p3 = dof2.LocalToGlobal(r2.x, r2.y);
            vec2 n = dof3.RotToGlobal(n_local.x, n_local.y);

            // draw normal
            double mag = p3.To(p2).Dot(n);
            // Draws the projection of the dof1 attachment onto the axis through the dof2
            // attachment.
            rend.DrawLine(p3.x, p3.y, p3.x + mag * n.x, p3.y + mag * n.y);

            // draw rest
            base.Draw(rend);
        }

        public override void DrawLimit(SimpleRenderer rend, double limit, double dir) {
            vec2 p2 = dof1.LocalToGlobal(r1.x, r1.y);
            vec2 p3 = dof2.LocalToGlobal(r2.x, r2.y);
            vec2 n = dof3.RotToGlobal(n_local.x, n_local.y);
            // Normalised only for drawing, so the tick marks keep their size whatever the length
            // of n_local.
            n.Normalize();
            vec2 p = n.Perp();

            double w = 3.0;
            // The sign of dir decides which way the two short legs point: toward -n for positive
            // dir, toward +n for negative.
            double h = dir * 2.0;

            vec2 o = new vec2(p3.x + limit * n.x, p3.y + limit * n.y);
            vec2 p4 = new vec2(o.x - w * p.x, o.y - w * p.y);
            vec2 p5 = new vec2(o.x + w * p.x, o.y + w * p.y);

            rend.DrawLine(p4.x, p4.y, p5.x, p5.y);

            rend.DrawLine(p4.x, p4.y, p4.x - h * n.x, p4.y - h * n.y);
            rend.DrawLine(p5.x, p5.y, p5.x - h * n.x, p5.y - h * n.y);
        }
    }
}
