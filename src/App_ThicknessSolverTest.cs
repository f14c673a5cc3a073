/*
 * Interactive demo in which four polyline points are dragged and three per-edge target thicknesses
 * are changed from the keyboard. Each frame it solves for actual offsets r0..r2 that keep the
 * middle offset segment at least 20 units long. OnPaint does all the work: it reads input, updates
 * points and targets, and runs an eight-iteration weighted projection on the offsets. It then
 * draws the solved and target offset lines plus the polyline, and calls Invalidate so painting
 * repeats. Targets persist across frames, while the solved offsets restart from the targets every
 * frame.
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
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TestApp
{
    public class App_ThicknessSolverTest : Form
    {
        private SimpleInput input;
        private SimpleRenderer rend;
        /// <summary>
        /// p0 to p3 are the polyline points, moved with V, C, X and Z respectively; edges run p0 to
        /// p1 to p2 to p3, so p3 only sets the direction of the last edge and has no offset of its
        /// own.
        /// </summary>
        private vec2 p0, p1, p2, p3;
        /// <summary>
        /// Solved offsets for the three edges; they are reset to the targets before solving each
        /// frame, so no solver result carries over between frames.
        /// </summary>
        private double r0, r1, r2;
        /// <summary>
        /// Desired thicknesses, changed by 0.5 per frame while a key is held and floored at
        /// minThickness; they also weight how far the solver may move each offset, so thicker edges
        /// give way more.
        /// </summary>
        private double targ0, targ1, targ2;
        private double minThickness;

        public App_ThicknessSolverTest()
        {
            this.Text = ":: Thickness Solver Test ::";
            this.Size = new Size(800, 600);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.Fixed3D;

            this.DoubleBuffered = true;
            this.BackColor = Color.FromArgb(238, 238, 238);

            this.rend = new SimpleRenderer();
            this.input = new SimpleInput(this);

            this.p0 = new vec2(400.0, 100.0);
            this.p1 = new vec2(300.0, 200.0);
            this.p2 = new vec2(200.0, 200.0);
            this.p3 = new vec2(100.0, 100.0);

            this.targ0 = 16.0;
            this.targ1 = 32.0;
            this.targ2 = 8.0;

            this.r0 = targ0;
            this.r1 = targ1;
            this.r2 = targ2;

            this.minThickness = 4.0;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            this.rend.Clear(e.Graphics);
            this.input.Tick();
            vec2 mpos = this.input.GetMousePos();

            // Input behavior.

            if (this.input.IsKeyDown((int)Keys.Z)) // Left
            {
                // The else-if chain moves at most one point per frame, with Z taking priority over
                // X, C and V.
                p3.Copy(mpos);
            }
            else if (this.input.IsKeyDown((int)Keys.X)) // Mid-L
            {
                p2.Copy(mpos);
            }
            else if (this.input.IsKeyDown((int)Keys.C)) // Mid-R
            {
                p1.Copy(mpos);
            }
            else if (this.input.IsKeyDown((int)Keys.V)) // Right
            {
                p0.Copy(mpos);
            }

            double damt = 0.5;
            // Each target has its own if/else pair, so all three can change in one frame; holding
            // Q for 10 frames raises targ2 from 8 to 13.
            if(this.input.IsKeyDown((int)Keys.A)) // Left
            {
                targ2 -= damt;
            }
            else if(this.input.IsKeyDown((int)Keys.Q))
            {
                targ2 += damt;
            }
            if(this.input.IsKeyDown((int)Keys.S)) // Middle
            {
                targ1 -= damt;
            }
            else if(this.input.IsKeyDown((int)Keys.W))
            {
                targ1 += damt;
            }
            if(this.input.IsKeyDown((int)Keys.D)) // Right
            {
                targ0 -= damt;
            }
            else if(this.input.IsKeyDown((int)Keys.E))
            {
                targ0 += damt;
            }
            // Clamping here means holding A from targ2 = 8 stops at 4 after 8 frames instead of
            // going below the floor.
            targ0 = Math.Max(targ0, this.minThickness);
            targ1 = Math.Max(targ1, this.minThickness);
            targ2 = Math.Max(targ2, this.minThickness);

            // The algorithm itself.

            vec2 E0 = p0.To(p1);
            vec2 E1 = p1.To(p2);
            vec2 E2 = p2.To(p3);

            // E0..E2 keep their lengths for drawing, while the normalized clones e0..e2 and their
            // perpendiculars drive the solver.
            vec2 e0 = E0.Clone();
            vec2 e1 = E1.Clone();
            vec2 e2 = E2.Clone();

            e0.Normalize();
            e1.Normalize();
            e2.Normalize();

            vec2 e0perp = e0.Perp();
            vec2 e1perp = e1.Perp();
            vec2 e2perp = e2.Perp();

            // a0 and a1 are each edge direction dotted with the next edge's perpendicular;
            // dividing by them turns sideways offsets into distances along the middle edge.
            double a0 = e0.Dot(e1.Perp());
            double a1 = e1.Dot(e2.Perp());

            // c0, c1 and c2 are the partial derivatives of total_deviation (computed in the loop)
            // with respect to r0, r1 and r2; total_deviation is linear in the offsets, so these
            // stay fixed across iterations.
            double c0 = 1.0/a0;
            double c1 = -1.0 * ( e0.Dot(e1)/a0 + e1.Dot(e2)/a1 );
            double c2 = 1.0/a1;

            // u is the sum of squared gradients weighted by the targets; the tiny addend in v
            // keeps the division finite when u is zero.
            double u = targ0*c0*c0 + targ1*c1*c1 + targ2*c2*c2;
            double v = 1.0 / (u + 0.000001);

            // w scales each correction; at 1.0 a step applies the full computed amount.
            double w = 1.0;

            r0 = targ0;
            r1 = targ1;
            r2 = targ2;

            // Since the constraint is linear in r0..r2, one projection removes almost all the
            // error; later iterations matter when the minThickness clamp undoes part of a step.
            int LimitIterCount = 8;
            int IterIndex = 0;

            while(IterIndex < LimitIterCount)
            {
                // Each left_pos_i lies on edge i shifted sideways by r_i along its perpendicular.
                vec2 left_pos_0 = new vec2(p0.x + r0 * e0perp.x, p0.y + r0 * e0perp.y);
                vec2 left_pos_1 = new vec2(p1.x + r1 * e1perp.x, p1.y + r1 * e1perp.y);
                vec2 left_pos_2 = new vec2(p2.x + r2 * e2perp.x, p2.y + r2 * e2perp.y);

                vec2 left_E0 = left_pos_0.To(left_pos_1);
                vec2 left_E1 = left_pos_1.To(left_pos_2);

                // left_dist_prev is where the shifted line of edge 0 crosses the shifted line of
                // edge 1, measured along e1 from left_pos_1; left_dist_next is the same for edge
                // 2, so their difference is the length of the shifted middle segment between its
                // two corners.
                double left_dist_prev = left_E0.Dot(e0.Perp()) / a0;
                double left_dist_next = left_E1.Dot(e2.Perp()) / a1;

                double total_deviation = left_dist_next - left_dist_prev;
                double dist_desired = 20.0;

                // Only a middle segment shorter than 20 is corrected; longer ones are left alone,
                // so this is a one-sided minimum.
                double error = total_deviation - dist_desired;
                if(error < 0.0)
                {
                    double jerr = -error;
                    // Worked case: error -5 and u = 10 give jval about 0.5; each r_i moves by 0.5
                    // * targ_i * c_i, which changes total_deviation by 0.5 * u = 5 and closes the
                    // gap.
                    double jval = jerr * w * v;

                    r0 += jval*targ0*c0;
                    r1 += jval*targ1*c1;
                    r2 += jval*targ2*c2;
                }

                // Clamping after the step keeps offsets at least 4 but can leave part of the error
                // for the next iteration.
                r0 = Math.Max(this.minThickness, r0);
                r1 = Math.Max(this.minThickness, r1);
                r2 = Math.Max(this.minThickness, r2);
                IterIndex++;
            }

            // Solved offsets are drawn as thin translucent lines, each extended disp_len = 50 past
            // both ends of its edge.
            vec2 to0 = e0perp.Clone();
            vec2 to1 = e1perp.Clone();
            vec2 to2 = e2perp.Clone();

            to0.Scale(r0);
            to1.Scale(r1);
            to2.Scale(r2);

            vec2 pR0 = p0.Plus(to0);
            vec2 pR1 = p1.Plus(to1);
            vec2 pR2 = p2.Plus(to2);

            double disp_len = 50.0;

            this.rend.SetStyle(1.0, 0, 0, 0, 0.3);
            this.rend.DrawLine(pR0.x - disp_len * e0.x, pR0.y - disp_len * e0.y, pR0.x + disp_len * e0.x + E0.x, pR0.y + disp_len * e0.y + E0.y);
            this.rend.DrawLine(pR1.x - disp_len * e1.x, pR1.y - disp_len * e1.y, pR1.x + disp_len * e1.x + E1.x, pR1.y + disp_len * e1.y + E1.y);
            this.rend.DrawLine(pR2.x - disp_len * e2.x, pR2.y - disp_len * e2.y, pR2.x + disp_len * e2.x + E2.x, pR2.y + disp_len * e2.y + E2.y);

            // The same construction using the target thicknesses is drawn thicker in faint red, so
            // the gap between target and solved offset is visible per edge.
            to0 = e0perp.Clone();
            to1 = e1perp.Clone();
            to2 = e2perp.Clone();

            to0.Scale(targ0);
            to1.Scale(targ1);
            to2.Scale(targ2);

            pR0 = p0.Plus(to0);
            pR1 = p1.Plus(to1);
            pR2 = p2.Plus(to2);

            this.rend.SetStyle(3.0, 136, 34, 34, 0.1);
            this.rend.DrawLine(pR0.x - disp_len * e0.x, pR0.y - disp_len * e0.y, pR0.x + disp_len * e0.x + E0.x, pR0.y + disp_len * e0.y + E0.y);
            this.rend.DrawLine(pR1.x - disp_len * e1.x, pR1.y - disp_len * e1.y, pR1.x + disp_len * e1.x + E1.x, pR1.y + disp_len * e1.y + E1.y);
            this.rend.DrawLine(pR2.x - disp_len * e2.x, pR2.y - disp_len * e2.y, pR2.x + disp_len * e2.x + E2.x, pR2.y + disp_len * e2.y + E2.y);

            // Non-solution code.

            double boxHalfSize = 2.0;

            // Small squares mark the four points and solid lines join them into the polyline.
            this.rend.SetStyle(1.0, 0, 0, 0, 1.0);

            this.rend.DrawAABB(p0.x - boxHalfSize, p0.x + boxHalfSize, p0.y - boxHalfSize, p0.y + boxHalfSize);
            this.rend.DrawAABB(p1.x - boxHalfSize, p1.x + boxHalfSize, p1.y - boxHalfSize, p1.y + boxHalfSize);
            this.rend.DrawAABB(p2.x - boxHalfSize, p2.x + boxHalfSize, p2.y - boxHalfSize, p2.y + boxHalfSize);
            this.rend.DrawAABB(p3.x - boxHalfSize, p3.x + boxHalfSize, p3.y - boxHalfSize, p3.y + boxHalfSize);

            this.rend.DrawLine(p0.x, p0.y, p1.x, p1.y);
            this.rend.DrawLine(p1.x, p1.y, p2.x, p2.y);
            this.rend.DrawLine(p2.x, p2.y, p3.x, p3.y);

            // Invalidate requests another paint, so OnPaint keeps running as the frame loop.
            this.Invalidate();
        }
    }
}
