/*
 * Solver proxy for a stick made of two particles. The Build methods fill one gradient vector per
 * particle, and GetScaledSquaredGradientLength returns the weighted sum of their squared lengths.
 * Project and ProjectVel then apply a scalar d along those gradients to each particle's t or v.
 * Gradients must be built before projecting; the two vectors are allocated once and then
 * overwritten or added to by each call.
 */
using System;
using TestApp.simulation.dynamics.particle;
using TestApp.math;

namespace TestApp.simulation.dynamics.dof.dofsolverproxy
{
    public class DOFSolverProxy_Stick : DOFSolverProxy
    {
        Particle p1;
        Particle p2;

        double w1;
        double w2;

        vec2 g1; //current gradient
        vec2 g2;

        public DOFSolverProxy_Stick(Particle pA, Particle pB)
        {
            p1 = pA;
            p2 = pB;

            // The weights are read once here, so later changes to the particles' w are not seen.
            w1 = pA.w;
            w2 = pB.w;

            g1 = new vec2();
            g2 = new vec2();
        }

        public double GetScaledSquaredGradientLength()
        {
            double ret = (w1 * g1.LenSq()) + (w2 * g2.LenSq());
            return ret;
        }

        public void Project(double d)
        {
            p1.t.x += d * w1 * g1.x;
            p1.t.y += d * w1 * g1.y;

            p2.t.x += d * w2 * g2.x;
            p2.t.y += d * w2 * g2.y;
        }

        public void ProjectVel(double d)
        {
            p1.v.x += d * w1 * g1.x;
            p1.v.y += d * w1 * g1.y;

            p2.v.x += d * w2 * g2.x;
            p2.v.y += d * w2 * g2.y;
        }

        //------- gradient calcs  ---------

        public void ClearGradients()
        {
            g1.x = 0;
            g1.y = 0;

            g2.x = 0;
            g2.y = 0;
        }

        public void BuildGradients_UndirectedDistance(double x, double y, double a, double b)
        {
            // Splits (x,y) between the two particles by the local offset (a,b): a sets each
            // particle's share along the stick, and b adds a perpendicular turn. With a = 0 and b
            // = 0 everything goes to g1; with a = 1 and b = 0 everything goes to g2.
            g1.x = ((1 - a) * x) - (b * y);
            g1.y = ((1 - a) * y) + (b * x);

            g2.x = (a * x) + (b * y);
            g2.y = (a * y) - (b * x);
        }

        public void BuildGradients_DirectedDistance(double xD, double yD, double aD, double bD, double xN, double yN, double aN, double bN)
        {
            this.BuildGradients_UndirectedDistance(xD, yD, aD, bD);
            // Adds a second term for (xN,yN) on top of the distance gradients built from the first
            // set of arguments.
            g1.x += (-aN * xN) - (bN * yN);
            g1.y += (-aN * yN) + (bN * xN);

            g2.x += (aN * xN) + (bN * yN);
            g2.y += (aN * yN) - (bN * xN);
        }

        public void BuildGradients_Angle(double x, double y, double a, double b)
        {
            this.BuildGradients_UndirectedDistance(x, y, a, b);

            vec2 v = p2.t.To(p1.t);
            // When the particles coincide, the call leaves only the distance gradients in place
            // and skips the angle term.
            if (v.x == 0 && v.y == 0) { Console.WriteLine("DOFGradientProxy_Stick.BuildGradients_Angle() has a null v: " + v.ToString()); return; }

            double denom = (v.x * v.x) + (v.y * v.y);
            // This term is scaled by 1/|v|² and applied with opposite signs to the two particles.
            vec2 g = v.Perp(); g.Scale(-1 / denom);

            g1.x -= g.x; g1.y -= g.y;
            g2.x += g.x; g2.y += g.y;
        }

        public void BuildGradients_Orn(double scale)
        {
            vec2 v = p2.t.To(p1.t);
            if (v.x == 0 && v.y == 0) { Console.WriteLine("DOFGradientProxy_Stick.BuildGradients_Orn() has a null v: " + v.ToString()); return; }

            double denom = (v.x * v.x) + (v.y * v.y);
            vec2 g = v.Perp(); g.Scale(-1 / denom);
            
            // Unlike the other builders, this replaces both gradients instead of adding to
            // distance gradients.
            g1.x = scale * g.x; g1.y = scale * g.y;
            g2.x = scale * -g.x; g2.y = scale * -g.y;
        }

        public void BuildGradients_Rope(double xIn, double yIn, double xOut, double yOut, double a, double b)
        {
            this.BuildGradients_UndirectedDistance(xIn, yIn, a, b);

            // Subtracts the same split of the outgoing vector from the gradients built for the
            // incoming one.
            g1.x -= ((1 - a) * xOut) - (b * yOut);
            g1.y -= ((1 - a) * yOut) + (b * xOut);

            g2.x -= (a * xOut) + (b * yOut);
            g2.y -= (a * yOut) - (b * xOut);
        }
    }
}
