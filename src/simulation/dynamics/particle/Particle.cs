/*
 * Holds a point mass: position p, velocity v, a second position t that starts equal to p, mass m
 * and inverse mass w. It draws itself as a plus sign at p with a line from p along v.
 */
using System;
using TestApp.math;
using TestApp.simpleFramework;

namespace TestApp.simulation.dynamics.particle
{
    public class Particle
    {
        public int UID;

        public vec2 p;
        public vec2 v;
        public vec2 t;
        public double m;
        public double w;

        public Particle(double x, double y, double mass)
        {
            UID = -1;
            p = new vec2(x, y);
            v = new vec2(0, 0);
            t = new vec2(x, y);
            m = mass;
            // Positive mass gives w = 1/mass, so 4 gives 0.25; negative and zero mass both give w
            // = 0, and only zero also prints a warning.
            if (mass > 0)
            {
                w = 1 / mass;
            }
            else if (mass < 0)
            {
                w = 0;
            }
            else
            {
                Console.WriteLine("WARNING! Particle() constructor was passed a null mass: " + mass);
                w = 0;
            }
        }

        /// <summary>
        /// A particle at the origin.
        /// </summary>
        public Particle(double mass)
            : this(0, 0, mass)
        {
        }

        public void SetUID(int n)
        {
            UID = n;
        }

        public void Draw(SimpleRenderer rend)
        {
            rend.SetStyle(0, 34, 34, 136, 1);
            rend.DrawPlus(p.x, p.y, 2.5);

            rend.SetStyle(0, 153, 153, 153, 1);
            rend.DrawLine(p.x, p.y, p.x + v.x, p.y + v.y);
        }
    }
}
