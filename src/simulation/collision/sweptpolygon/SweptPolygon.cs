/*
 * Tracks a polygon's vertices over time for swept collision. It keeps the local-space vertices,
 * each vertex's previous (p0) and current (p1) world position, and one SweptPoint per vertex built
 * from those same vec2 objects. InitCollisionData must run first: it links every point to the body
 * and to its two ring neighbours, then fills both positions. After that, each UpdatePoints call
 * shifts current into previous, transforms the local vertices into current, and refits every
 * point's AABB around its p0-to-p1 segment.
 */
using System;
using System.Collections.Generic;

using TestApp.math;
using TestApp.simpleFramework;

using TestApp.simulation.collision.queryresults;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.collision.aabb;

namespace TestApp.simulation.collision.sweptpolygon {
	public class SweptPolygon {

        List<vec2> posList_Local;
        List<vec2> p0List; // last position
        List<vec2> p1List; // current position

        // NOTE: all swept polygons contain SweptPoints, not just DynRopeSweptPoly
        List<SweptPoint> pointList;


		public SweptPolygon( List<vec2> pList ) {

            this.posList_Local = new List<vec2>();
            this.p0List = new List<vec2>();
            this.p1List = new List<vec2>();
            this.pointList = new List<SweptPoint>();

            // Every vertex is cloned separately for the local, previous and current lists, so none
            // of the lists alias the caller's vectors or each other.
            for( int i=0; i<pList.Count; i++ ) {
                this.posList_Local.Add( pList[i].Clone() );
                this.p0List.Add( this.posList_Local[i].Clone() );
                this.p1List.Add( this.posList_Local[i].Clone() );

                this.pointList.Add( new SweptPoint( this.posList_Local[i], this.p0List[i], this.p1List[i] ) );
            }
        }

        public void InitCollisionData( vec2 p, double orn, Body bod ) {
            LinkFeaturesToBody( bod );
            InitPoints( p, orn );
        }

        void LinkFeaturesToBody( Body bod ) {
            for( int i=0; i<pointList.Count; i++ ) {
                // The indices wrap so the polygon is closed. With 4 points, i=0 gets previous
                // index (−1+4)%4=3, and i=3 gets next index 0.
                SweptPoint prev = pointList[ ((i-1 + pointList.Count) % pointList.Count) ];
                SweptPoint next = pointList[ ((i+1) % pointList.Count) ];
                pointList[i].SetBodyAndLinkToNeighbors( bod, prev, next );
            }
        }

        void InitPoints( vec2 origin, double rot ) {
            // Runs twice. The first pass transforms p1 into world space; the second copies that
            // into p0 and transforms again, so p0 and p1 both start at the initial world pose and
            // the first swept segment has zero length.
            this.UpdateGeometry( origin, rot );
            this.UpdateGeometry( origin, rot );
            this.UpdateAABBs();
        }
        

        public List<SweptPoint> GetSweptPoints() {
            return pointList;
        }


        public void UpdatePoints( vec2 origin, double rot ) {
            this.UpdateGeometry( origin, rot );
            this.UpdateAABBs();
        }

        void UpdateGeometry( vec2 origin, double rot ) {
            for( int i=0; i<this.p0List.Count; i++ ) {
                // Components are copied rather than list elements reassigned, so the vec2 objects
                // given to the SweptPoints in the constructor stay the ones being updated.
                this.p0List[i].x = this.p1List[i].x;
                this.p0List[i].y = this.p1List[i].y;
            }

            GeomHelper.TransformVertList( origin, rot, this.posList_Local, this.p1List );
        }

        void UpdateAABBs() {
            // Padding on every side, so even a motionless point gets a box 0.2 wide and 0.2 tall.
            double eps = 0.1;

            for( int i=0; i<pointList.Count; i++ ) {
                SweptPoint sp = pointList[i];

                AABB aabb = sp.GetAABB();

                vec2 p0 = sp.GetP0();
                vec2 p1 = sp.GetP1();

                double minx = Math.Min( p0.x, p1.x );
                double maxx = Math.Max( p0.x, p1.x );
                double miny = Math.Min( p0.y, p1.y );
                double maxy = Math.Max( p0.y, p1.y );
                
                aabb.Set_MinMax( minx - eps, miny - eps, maxx + eps, maxy + eps );    
            }
        }

        public void DrawPoints( SimpleRenderer rend ) {
            for( int i=0; i<pointList.Count; i++ ) {
                SweptPoint p = pointList[i];
                vec2 p0 = p.GetP0();
                vec2 p1 = p.GetP1();

                // Draws the segment each point travelled during the last update.
                rend.DrawLine( p0.x, p0.y, p1.x, p1.y );
            }
        }

        public void DrawAABBs( SimpleRenderer rend ) {
            for( int i=0; i<pointList.Count; i++ ) {
                SweptPoint p = pointList[i];
                AABB aabb = p.GetAABB();

                aabb.Draw( rend );
            }
        }
	}
}
