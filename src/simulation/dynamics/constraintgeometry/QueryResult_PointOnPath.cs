/*
 * Result of locating a point on a path: its position, tangent and distance, and whether it lies
 * beyond the path's end.
 */
using System;
using TestApp.math;

namespace TestApp.simulation.dynamics.constraintgeometry
{
    public class QueryResult_PointOnPath
    {
        public vec2 position;
        public vec2 tangent;
        public double distance;
        public bool isBeyondEnd;

        public QueryResult_PointOnPath(vec2 p, vec2 t, double d, Boolean isPastEnd)
        {
            // Both vectors are stored through Clone rather than by reference.
            position = p.Clone();
            tangent = t.Clone();
            distance = d;
            isBeyondEnd = isPastEnd;
        }
    }
}
