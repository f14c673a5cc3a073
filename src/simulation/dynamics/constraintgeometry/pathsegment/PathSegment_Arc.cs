/*
 * Describes a circular arc path segment in local space. The constructor turns the given start, end
 * and center points into a radius, a start angle, a signed sweep and an arc length. Positions
 * along the arc are found by interpolating the angle. Point queries accept only points inside the
 * wedge bounded by the two end tangents, and return either the distance to the arc or the closest
 * point with its distance from the start. Draw transforms the points by a position and
 * orientation, then draws the arc with short end ticks.
 */
using System;

using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation.collision;

namespace TestApp.simulation.dynamics.constraintgeometry.pathsegment {
    public class PathSegment_Arc : PathSegment {

        //--private members--
        //local space data
        private vec2 p0;
        private vec2 p1;
        private vec2 pC;
        private vec2 n0;
        private vec2 n1;
        private vec2 d0;
        private vec2 d1;
        /// <summary>
        /// Angle of the start point around the center, as returned by Atan2.
        /// </summary>
        private double angle0;
        /// <summary>
        /// Signed sweep from start to end after wrapping; it is positive when the angle increases
        /// from start to end.
        /// </summary>
        private double angledelta;
        private double radius;
        private double length;
        /// <summary>
        /// Holds +1 or -1 from the sign of angledelta, and orients the end tangents and the query's
        /// returned perpendicular to match the sweep.
        /// </summary>
        private double curvedir;

        //--public methods--
        //constructor
        public PathSegment_Arc( vec2 startpos, vec2 endpos, vec2 centerpos ) {

            p0 = startpos.Clone();
            p1 = endpos.Clone();
            pC = centerpos.Clone();

            n0 = pC.To( p0 );
            double len0 = n0.Len();
            n0.Scale( 1.0 / len0 );

            n1 = pC.To( p1 );
            double len1 = n1.Len();
            n1.Scale( 1.0 / len1 );

            // Start and end should be equally far from the center. A mismatch only warns, and the
            // radius is taken from the start point.
            if ( Math.Abs( len0 - len1 ) > 0.0000001 ) {
                Console.WriteLine( "WARNING! PathSegment_Arc() was passed inconsistant points!: " + len0 + "," + len1 );
            }

            radius = len0;
            angle0 = Math.Atan2( n0.y, n0.x );
            double delta = Math.Atan2( n1.y, n1.x ) - angle0;
            angledelta = mathutils.WrapAngle_Shortest( delta );

            double absangledelta = Math.Abs( angledelta );

            // Sweeps larger than 0.9*pi (162 degrees) only print a warning; the segment is still
            // built.
            if (absangledelta > 0.9*Math.PI) {
                Console.WriteLine( "WARNING! Someone is making a PathSegment_Arc with angle approaching 180deg.. split it up into multiple arcs please!!" );
            }

            // Example: a sweep of pi/2 on radius 10 gives a length of about 15.71.
            length = absangledelta * radius;

            if (angledelta < 0) {
                curvedir = -1;
            }
            else {
                curvedir = 1;
            }

            d0 = n0.Perp();
            d0.Scale( curvedir );

            d1 = n1.Perp();
            d1.Scale( curvedir );
        }

        public double GetLength() {
            return length;
        }

        public vec2 GetTangent_Start() {
            return d0;
        }

        public vec2 GetTangent_End() {
            return d1;
        }

        public vec2 GetLocalspacePosition( double dist_along_segment ) {
            // Out-of-range distances print a warning and return the origin instead of being
            // clamped.
            if (dist_along_segment < 0 || dist_along_segment > length) {
                Console.WriteLine( "WARNING! PathSegment_Arc.GetLocalspacePosition() was passed an invalid distance: " + dist_along_segment );
                return new vec2( 0, 0 );
            }

            // The angle is interpolated linearly, so half the length gives angle0 + angledelta/2,
            // the arc's midpoint.
            double fraction = dist_along_segment / length;
            double angle = fraction * angledelta;
            angle += angle0;

            vec2 d = new vec2( Math.Cos( angle ), Math.Sin( angle ) );
            d.Scale( radius );
            vec2 p = pC.Plus( d );

            return p;
        }

        //local space query functions
        public double CalcDistanceInVR( vec2 p ) {
            vec2 n = pC.To( p );

            // A point counts only inside the wedge where it lies on the non-negative side of the
            // start tangent and the negative side of the end tangent. -1 signals outside, since
            // real distances are never negative.
            if (d0.Dot(n) >= 0) {
                if (d1.Dot(n) < 0) {
                    double dist = n.Len();
                    // Absolute gap between the point's distance from the center and the radius.
                    // For example, radius 10 and a point 13 away give 3.
                    double dtoarc = Math.Abs( radius - dist );

                    return dtoarc;
                }
            }

            return -1.0;
        }

        public bool CalcClosestPointInfo( QueryResult_PathSegment result, vec2 p ) {
            vec2 n = pC.To( p );

            if (d0.Dot( n ) >= 0) {
                if (d1.Dot( n ) < 0) {
                    // The normalized radial direction is reused twice: its perpendicular becomes
                    // the returned direction, and scaled by the radius it gives the closest point
                    // on the arc.
                    n.Normalize();

                    //normal
                    vec2 perp = n.Perp();
                    perp.Scale( curvedir );

                    //position
                    n.Scale( radius );
                    vec2 point = n.Plus( pC );

                    //tangent distance
                    double global_angle = Math.Atan2( n.y, n.x );
                    double angle_from_angle0 = global_angle - angle0;
                    // The wrapped absolute angle times the radius gives the distance from the
                    // start along the arc; for example, 0.3 radians on radius 10 gives 3.
                    double angle_from_angle0_short = Math.Abs( mathutils.WrapAngle_Shortest( angle_from_angle0 ) );
                    double d = angle_from_angle0_short * radius;

                    result.SetValues( d, point, perp );
                    return true;
                }
            }

            return false;
        }

        //(debug draw)
        public void Draw(SimpleRenderer rend, vec2 pos, double orn) {

            //build a visibly different path from the real one
            vec2 n0_s = n0.Clone();
            // The ticks are offset along the end radial directions, 4 outward at the start and 2
            // inward at the end, so the drawn path looks different from the real one.
            n0_s.Scale( 4.0 );

            vec2 n1_s = n1.Clone();
            n1_s.Scale( -2.0 );

            vec2 p0_s = p0.Plus( n0_s );
            vec2 p1_s = p1.Plus( n1_s );

            //translate the path to Solver space
            vec2 p0_t = GeomHelper.TransformVert( pos, orn, p0 );
            vec2 p1_t = GeomHelper.TransformVert( pos, orn, p1 );
            vec2 pC_t = GeomHelper.TransformVert( pos, orn, pC );

            //build different
            vec2 p0_s_t = GeomHelper.TransformVert( pos, orn, p0_s );
            vec2 p1_s_t = GeomHelper.TransformVert( pos, orn, p1_s );

            //draw the arc of the pathsegment (Arc Mod)
            rend.DrawCircularArc( pC_t.x, pC_t.y, p0_t.x, p0_t.y, p1_t.x, p1_t.y, radius*-curvedir );
            
            //draw the lines at the ends of the segment (Arc Mod)
            rend.DrawLine( p0_t.x, p0_t.y, p0_s_t.x, p0_s_t.y );
            rend.DrawLine( p1_s_t.x, p1_s_t.y, p1_t.x, p1_t.y );
        }

    }
}
