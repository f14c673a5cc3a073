/*
 * A straight path piece in local space, stored as copies of its endpoints, a unit direction d and
 * a length. Queries project a point onto d. A projection in [0, length) counts as inside, giving
 * the perpendicular distance or the closest point; anything else reports -1 or false. Draw maps
 * the endpoints into world space using a position and an orientation.
 */
using System;

using TestApp.simpleFramework;
using TestApp.simulation.collision;
using TestApp.math;

namespace TestApp.simulation.dynamics.constraintgeometry.pathsegment
{
	public class PathSegment_Lineseg : PathSegment
    {
        private vec2 p0;
        private vec2 p1;
        private vec2 d;

        private double length;
		

        /// <summary>
        /// d is measured before it is normalized, so length is the full endpoint distance. The
        /// tangent is the same at both ends.
        /// </summary>
        public PathSegment_Lineseg(vec2 startpos, vec2 endpos)
        {
            p0 = startpos.Clone();
            p1 = endpos.Clone();
            
            d = p0.To( p1 );
            
            length = d.Len();
            d.Normalize();
        }
		
        public double GetLength()
        {
            return length;
        }

        public vec2 GetTangent_Start()
        {
            return d;
        }
        
        public vec2 GetTangent_End()
        {
            return d;
        }



        /// <summary>
        /// Accepts 0 through length inclusive; outside that range it warns and returns (0,0). For
        /// example, p0 (0,0), p1 (6,8), length 10 and distance 5 give param 0.5 and position (3,4).
        /// </summary>
        public vec2 GetLocalspacePosition(double dist_along_segment)
        {
            if( dist_along_segment < 0 || dist_along_segment > length )
            {
                Console.WriteLine("WARNING! PathSegment_Lineseg.GetLocalspacePosition() was passed an invalid distance: " + dist_along_segment);
                return new vec2(0, 0);
            }
            
            double param = dist_along_segment / length;
            
            vec2 temp = p0.To( p1 );
            temp.Scale( param );
            vec2 posOnSeg_local = p0.Plus( temp );
            
            return posOnSeg_local;
        }
        
        /// <summary>
        /// curPart is the signed distance of p's projection from p0. A return of -1 signals that p
        /// is outside, since a real distance is never negative.
        /// </summary>
        public double CalcDistanceInVR(vec2 p)
        {
            vec2 p0_to_p = p0.To(p);
            
            double curPart = d.Dot( p0_to_p );
        
            if(curPart >= 0)
            {
                if(curPart < length)
                {
                    return Math.Abs( d.Perp().Dot( p0_to_p ) );
                }
            }
        
            return -1.0;
        }

        /// <summary>
        /// Fills result only on success; when the method returns false, result is left as it was.
        /// </summary>
        public bool CalcClosestPointInfo(QueryResult_PathSegment result, vec2 p)
        {
            vec2 p0_to_p = p0.To( p );
            
            double curPart = d.Dot( p0_to_p );

            if(curPart >= 0)
            {
                if(curPart < length)
                {
                    vec2 posOnSeg_local = new vec2(p0.x + (curPart * d.x), p0.y + (curPart * d.y));
                    
                    result.SetValues( curPart, posOnSeg_local, d );
                    
                    return true;
                }
            }
            
            return false;
        }
		
		/// <summary>
		/// The start tick goes 4 along the perpendicular and the end tick 2 the other way, so the
		/// marks show the segment's direction and side.
		/// </summary>
		public void Draw(SimpleRenderer rend, vec2 pos, double orn)
        {
            vec2 v = d.Perp();
            vec2 v0 = v.Clone();
            v0.Scale( 4.0 );
            vec2 v1 = v.Clone();
            v1.Scale(-2.0 );
        
            vec2 p0_ = p0.Plus( v0 );
            vec2 p1_ = p1.Plus( v1 );

            vec2 p0_world = GeomHelper.TransformVert(pos, orn, p0);
            vec2 p1_world = GeomHelper.TransformVert(pos, orn, p1);

            p0_ = GeomHelper.TransformVert(pos, orn, p0_);
            p1_ = GeomHelper.TransformVert(pos, orn, p1_);

            rend.DrawLine(p0_world.x, p0_world.y, p1_world.x, p1_world.y);
            rend.DrawLine(p0_world.x, p0_world.y, p0_.x, p0_.y);
            rend.DrawLine(p1_.x, p1_.y, p1_world.x, p1_world.y);
        }
	}
}
