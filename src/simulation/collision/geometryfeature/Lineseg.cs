/*
 * A line segment collision feature joined to a previous and a next vertex, with endpoints kept in
 * both world and local coordinates. It is built in two steps: LinkPrevVert sets the start and
 * LinkNextVert sets the end, each accepted once, and VerifyCorrect reports whether both have
 * happened. The tangent and its perpendicular drive the backfacing test and the drawn normal
 * markers, while the region test uses only the local endpoints.
 */
using System;

using TestApp.simpleFramework;
using TestApp.math;

namespace TestApp.simulation.collision.geometryfeature
{
	public class Lineseg : GeometryFeature_Base
    {
        protected Vertex_Base prevvert;
        protected Vertex_Base nextvert;
        
        protected vec2 startv;
        protected vec2 endv;
        
        protected vec2 startv_local;
        protected vec2 endv_local;
        
        /// <summary>
        /// Each flag is -1 until its matching Link call succeeds, then 1.
        /// </summary>
        protected int validPrev;
        protected int validNext;
		
		


        public Lineseg()
        {
            validPrev = -1;
            validNext = -1;
        }

        /// <summary>
        /// Only the first call takes effect; later calls print a warning and keep the first vertex
        /// and positions. LinkNextVert follows the same rule.
        /// </summary>
        public void LinkPrevVert(Vertex_Base v, vec2 s, vec2 sS)
        {            
            if(validPrev < 0)
            {
                prevvert = v;
                
                startv = s;
                startv_local = sS;
                
                validPrev = 1;
            }
            else
            {
                Console.WriteLine("WARNING! Lineseg.LinkPrevVert() was called more than once!!");
            }
        }
        
        public void LinkNextVert(Vertex_Base v, vec2 e, vec2 eS)
        {
            if(validNext < 0)
            {
                nextvert = v;
                
                endv = e;
                endv_local = eS;

                validNext = 1;
            }
            else
            {
                Console.WriteLine("WARNING! Lineseg.LinkNextVert() was called more than once!!");
            }
        }

        public bool VerifyCorrect()
        {
            return validPrev > 0 && validNext > 0;
        }
        
        public vec2 GetTangent()
        {
            return startv.To(endv);
        }
		
		public vec2 GetTangent_Local()
        {
            return startv_local.To(endv_local);
        }

        public Vertex_Base GetPrevVert()
        {
            return prevvert;
        }

        public Vertex_Base GetNextVert()
        {
            return nextvert;
        }

        public override uint GetFeatureType()
        {
            return GeomHelper.GEOMETRYFEATURE_LINESEG;
        }

        /// <summary>
        /// True when p lies on the opposite side of the start point from the tangent's
        /// perpendicular. For a segment (0,0)-(10,0), p is backfacing when (p - start) has a
        /// negative dot product with Perp of (10,0). Points exactly on the segment's line give 0
        /// and are not backfacing.
        /// </summary>
        public override bool IsBackfacing(vec2 p)
        {
            vec2 n = startv.To( p );
            vec2 v = GetTangent().Perp();
            
            if(v.Dot(n) < 0)
            {
                return true;
            }
            
            return false;
        }
		
		/// <summary>
		/// Tests v against a slab built from the local-space tangent, so v is expected in that same
		/// local space.
		/// </summary>
		public override bool IsInVR(vec2 v)
        {
            return GeomHelper.IsInVRBounds_Slab( v, startv_local.To(endv_local) );
        }
		
		/// <summary>
		/// Draws the segment in black, a tick of length r along the unit normal at each end, and a
		/// normal of fixed length 4 at the midpoint.
		/// </summary>
		private void Draw_Private(SimpleRenderer rend, double r)
		{
			rend.SetStyle(0, 0, 0, 0, 1.0);//black opaque
            rend.DrawLine(startv.x, startv.y, endv.x, endv.y);
            
            vec2 pathCenterVec = startv.Plus( endv );
            pathCenterVec.Scale( 0.5 );

            double d = 4.0;

            
            vec2 v = GetTangent().Perp();
            v.Normalize();

            
            vec2 v0 = v.Clone();
            
            // v becomes the fixed-length midpoint normal and v0 the end ticks of length r.
            v.Scale( d );
            v0.Scale( r );
            rend.DrawLine(startv.x, startv.y, startv.x + v0.x, startv.y + v0.y);
            rend.DrawLine(endv.x, endv.y, endv.x + v0.x, endv.y + v0.y);
            
            rend.DrawLine(pathCenterVec.x, pathCenterVec.y, pathCenterVec.x + v.x, pathCenterVec.y + v.y);
		}
		
        public override void Draw(SimpleRenderer rend)
        {
            Draw_Private( rend, 8.0 );
        }
		
		/// <summary>
		/// Adds a copy of the segment shifted by r along the unit normal, joining the tops of the
		/// end ticks.
		/// </summary>
		public override void Draw_Inflated(SimpleRenderer rend, double r)
        {
            Draw_Private( rend, r );
            
            vec2 v0 = GetTangent().Perp();
            v0.Normalize();
                    
            v0.Scale( r );
            
            rend.DrawLine(startv.x + v0.x, startv.y + v0.y, endv.x + v0.x, endv.y + v0.y);
        }
	}
}
