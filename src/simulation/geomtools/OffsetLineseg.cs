/*
 * A line given by a normal (normalX, normalY) and an offset d, made of the points whose dot
 * product with the normal equals d. The intersection methods project a DOF or a body and this line
 * onto the normal, ask the dynamics system for overlaps, and keep only overlap points that lie
 * within the contour self-intersection threshold of the line.
 */
using System;
using System.Collections.Generic;

using TestApp.math;
using TestApp.simulation.dynamics;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.collision;
using TestApp.simulation.collision.geometryfeature;
using TestApp.simulation.geomtools;
using TestApp.simulation.error;

namespace TestApp.simulation.geomtools
{
    public class OffsetLineseg
    {
        public double normalX;
        public double normalY;
        public double d;

        public OffsetLineseg(double nx, double ny, double _d)
        {
            normalX = nx;
            normalY = ny;
            d = _d;
        }

        public vec2 Projection(vec2 p)
        {
            // The first component is the coordinate along the line, and the second is d. With
            // normal (0,1) and d=5, the point (3,7) maps to (3,5).
            return new vec2(p.x * normalY - p.y * normalX, d);
        }

        Projection GetProjectionResult()
        {
            return new Projection(0, 0, 0, 0, 0, d);
        }

        List<Overlap> FilterDistances(List<Overlap> inputResults)
        {
            List<Overlap> results = new List<Overlap>();
            for (int i = 0; i < inputResults.Count; ++i)
            {
                Overlap r = inputResults[i];
                // For normal (0,1) and d=5, a point (2,5) gives a distance of 5 and is kept; a
                // point at y=9 is dropped unless the threshold exceeds 4.
                double dist = normalX * r.point.x + normalY * r.point.y;
                if (Math.Abs(d - dist) < GeomHelper.CONTOUR_SELF_INTERSECTION_THRESHOLD)
                {
                    results.Add(r);
                }
            }
            return results;
        }
        public List<Overlap> Intersection_DOF(DOF dof, DynamicsSystem sys)
        {
            Projection projDOF = dof.Projection(normalX, normalY);
            Projection projOffset = GetProjectionResult();
            List<Overlap> tempOverlapList = sys.GetOverlapsMagically(projOffset, projDOF, normalX, normalY);
            return FilterDistances(tempOverlapList);
        }
        public List<Overlap> Intersection_Body(Body bod, DynamicsSystem sys)
        {
            Projection projBody = bod.Projection(normalX, normalY);
            Projection projOffset = GetProjectionResult();
            List<Overlap> tempOverlapList = sys.GetOverlapsMagically(projOffset, projBody, normalX, normalY);
            return FilterDistances(tempOverlapList);
        }
    }
}
