/*
 * Debug drawing for the half-edge model, plus small private data types. DrawHalfedge_Debug builds
 * every marker from GetHalfedgeStartPos_Offset and GetHalfedgeEndPos_Offset, which shift a
 * half-edge's endpoints inward and sideways so a half-edge can be drawn apart from its twin, prev
 * and next. The markers are an arrow for the half-edge, a faint link to its twin, arrows to prev
 * and next, and faint lines to its line segment's midpoint and to its start vertex.
 * DrawGroup_Debug draws faint spokes from a group's vertex centroid to each vertex. The nested
 * classes and structs only hold data and do not call the drawing code.
 */
using System.Collections.Generic;
using System;

using TestApp.simpleFramework;
using TestApp.math;



namespace TestApp.editor.DCEL
{
    public partial class DCEL_Model
    {
        private void DrawHalfedge_Debug(SimpleRenderer rend, DCEL_Halfedge h)
        {
            // offsetD pulls each end of a marker in along the half-edge and offsetN pushes it
            // sideways along the perpendicular, both in drawing units.
            double offsetD = 4;
            double offsetN = 4;

            // Main arrow: the half-edge shortened by 4 at each end and moved 4 to its side. The
            // twin runs the opposite way, so the same sideways offset puts the twin's arrow on the
            // other side of the shared edge.
            vec2 pos0_a = GetHalfedgeStartPos_Offset(h, offsetD, offsetN);
            vec2 pos1_a = GetHalfedgeEndPos_Offset(h, offsetD, offsetN);
            rend.SetStyle(1.0, 0, 0, 0, 0.2);
            rend.DrawArrow(pos0_a.x, pos0_a.y, pos1_a.x, pos1_a.y, 4);

            vec2 v0 = pos0_a.To( pos1_a );

            vec2 pos0_b = GetHalfedgeStartPos_Offset( h.twin, offsetD, offsetN );
            vec2 pos1_b = GetHalfedgeEndPos_Offset( h.twin, offsetD, offsetN );

            vec2 v1 = pos0_b.To( pos1_b );
            v1.Scale( 0.75 );

            // Cloned so that v0 keeps its full length for the later midpoint and start-vertex
            // markers.
            vec2 v0_ = v0.Clone();
            v0_.Scale( 0.25 );

            // Twin link: joins the point 25% along this arrow to the point 75% along the twin's
            // arrow. Because the twin runs backwards, these two points sit across from each other.
            vec2 pos1_b_ = pos0_b.Plus( v1 );
            vec2 pos0_a_ = pos0_a.Plus( v0_ );
            rend.SetStyle(1.0, 0, 0, 0, 0.3);
            rend.DrawLine(pos0_a_.x, pos0_a_.y, pos1_b_.x, pos1_b_.y);

            // The prev and next arrows use 1.5 times the sideways offset (6 units), so they sit
            // outside the main arrow.
            vec2 pos0_c = GetHalfedgeStartPos_Offset(h, offsetD, offsetN * 1.5);
            vec2 pos1_c = GetHalfedgeEndPos_Offset(h, offsetD, offsetN * 1.5);

            vec2 v2 = pos0_c.To( pos1_c );
            v2.Scale( 0.2 );

            // Prev arrow: runs from 20% along this half-edge to 80% along h.prev. That is from
            // near this edge's start to near prev's end, where the two meet at the shared vertex.
            vec2 pos1_c_ = pos0_c.Plus( v2 );

            vec2 pos0_prev_c = GetHalfedgeStartPos_Offset(h.prev, offsetD, offsetN * 1.5);
            vec2 pos1_prev_c = GetHalfedgeEndPos_Offset(h.prev, offsetD, offsetN * 1.5);

            vec2 v3 = pos0_prev_c.To( pos1_prev_c );
            v3.Scale( 0.8 );

            vec2 pos1_prev_c_ = pos0_prev_c.Plus( v3 );

            rend.SetStyle(1.0, 0, 0, 0, 1.0);
            rend.DrawArrow(pos1_c_.x, pos1_c_.y, pos1_prev_c_.x, pos1_prev_c_.y, 2);

            vec2 v4 = pos0_c.To( pos1_c );
            v4.Scale( 0.8 );

            // Next arrow: runs from 80% along this half-edge to 20% along h.next, near the vertex
            // where this edge ends and next begins.
            vec2 pos0_c_ = pos0_c.Plus( v4 );

            vec2 pos0_next_c = GetHalfedgeStartPos_Offset(h.next, offsetD, offsetN * 1.5);
            vec2 pos1_next_c = GetHalfedgeEndPos_Offset(h.next, offsetD, offsetN * 1.5);

            vec2 v5 = pos0_next_c.To( pos1_next_c );
            v5.Scale( 0.2 );

            vec2 pos1_next_c_ = pos0_next_c.Plus( v5 );

            rend.SetStyle(1.0, 0, 0, 0, 1.0);
            rend.DrawArrow(pos0_c_.x, pos0_c_.y, pos1_next_c_.x, pos1_next_c_.y, 2);

            // Faint line from the middle of the main arrow to the midpoint of the half-edge's line
            // segment, showing which segment it belongs to.
            vec2 pos0_d = GetLinesegStartPos( h.lineseg );
            vec2 vec1_d = GetLinesegVector( h.lineseg );
            vec1_d.Scale( 0.5 );

            vec2 pos1_d = pos0_d.Plus( vec1_d );

            vec2 vec0_d = v0.Clone();
            vec0_d.Scale( 0.5 );
            vec2 pos0_a__ = pos0_a.Plus( vec0_d );

            rend.SetStyle(1.0, 0, 0, 0, 0.3);
            rend.DrawLine(pos0_a__.x, pos0_a__.y, pos1_d.x, pos1_d.y);

            // Faint line from 15% along the main arrow to the start vertex's actual position,
            // marking which vertex the half-edge starts at.
            vec2 pos1_f = GetVertexPosition( h.startvert );
                            
            vec2 vec0_f = v0.Clone();
            vec0_f.Scale( 0.15 );
            vec2 pos0_a___ = pos0_a.Plus( vec0_f );

            rend.SetStyle(1.0, 0, 0, 0, 0.3);
            rend.DrawLine(pos0_a___.x, pos0_a___.y, pos1_f.x, pos1_f.y);
        }
        
        /// <summary>
        /// Moves the start inward by offsetD along the unit direction and sideways by offsetN along
        /// its perpendicular. For example, an edge from (0,0) to (10,0) with offsets 4 and 4 gives
        /// (4,0) plus 4 times the perpendicular.
        /// </summary>
        private vec2 GetHalfedgeStartPos_Offset( DCEL_Halfedge h, double offsetD, double offsetN )
        {
            vec2 pos0 = GetHalfedgeStartPos( h );
            vec2 vec0 = GetHalfedgeVector( h );
            vec0.Normalize();

            vec2 vec0_perp = vec0.Perp();
            
            vec2 pos0_ = new vec2(pos0.x + (offsetD * vec0.x) + (offsetN * vec0_perp.x),
                                  pos0.y + (offsetD * vec0.y) + (offsetN * vec0_perp.y));
                
            return pos0_;
        }
        
        /// <summary>
        /// Mirror of the start version: the end is pulled back by offsetD with the same sideways
        /// shift, so both ends lie on one side of the edge. For the (0,0)-(10,0) example this gives
        /// (6,0) plus 4 times the perpendicular.
        /// </summary>
        private vec2 GetHalfedgeEndPos_Offset( DCEL_Halfedge h, double offsetD, double offsetN )
        {
            vec2 pos0 = GetHalfedgeEndPos( h );
            vec2 vec0 = GetHalfedgeVector( h );
            vec0.Normalize();
                    
            vec2 vec0_perp = vec0.Perp();
        		
            vec2 pos0_ = new vec2(pos0.x - (offsetD * vec0.x) + (offsetN * vec0_perp.x),
                                    pos0.y - (offsetD * vec0.y) + (offsetN * vec0_perp.y));
                
            return pos0_;
        }
        
        private void DrawGroup_Debug(SimpleRenderer rend, DCEL_Group group)
        {
            List<DCEL_Vertex> group_verts = GetGroupVerts( group );
            
            // An empty vertex list only prints a warning, which also keeps the centroid from
            // dividing by zero.
            if( group_verts.Count == 0 )
            {
                Console.WriteLine("WARNING! DCEL_Model.DrawGroup_Debug() couldn't find any verts!!: " + group_verts.Count);
            }
            else
            {
                // The centroid is the plain average of the vertex positions; for example, (0,0),
                // (4,0) and (0,4) give (4/3, 4/3).
                vec2 centroid = new vec2( 0, 0 );
                
                for( int i = 0; i < group_verts.Count; i++ )
                {
                    centroid.x += group_verts[i].pos.x;
                    centroid.y += group_verts[i].pos.y;
                }
                centroid.x /= group_verts.Count;
                centroid.y /= group_verts.Count;

                // Spokes are drawn very faint (0.1 opacity) in dark blue.
                rend.SetStyle(1.0, 34, 34, 136, 0.1);
                
                for( int i = 0; i < group_verts.Count; i++ )
                {
                    rend.DrawLine(centroid.x, centroid.y, group_verts[i].pos.x, group_verts[i].pos.y);
                }
            }
            
        }
        
		/// <summary>
		/// Records a link through one vertex: the edge, parametric position and composite ID on the
		/// incoming side and on the outgoing side, plus a UID. The constructor leaves both sides
		/// unset, with null edges and -1 for positions and IDs.
		/// </summary>
		private class CompositeBridge
        {
            public DCEL_Halfedge inEdge;
            public double inT;
            public int inCompositeID;
            
            public DCEL_Halfedge outEdge;
            public double outT;
            public int outCompositeID;
            
            public DCEL_Vertex vert;
            
            public int UID;
            


            public CompositeBridge( int id, DCEL_Vertex v )
            {
                vert = v;
                
                UID = id;
                
                inEdge = null;
                inT = -1;
                inCompositeID = -1;

                outEdge = null;
                outT = -1;
                outCompositeID = -1;
            }
        }
        
        /// <summary>
        /// One point of a composite contour: a position on the clockwise (prev) edge and on the
        /// counterclockwise (cur) edge, the bridge it belongs to, and whether it is an outgoing
        /// link.
        /// </summary>
        private class CompositePoint
        {
            public DCEL_Halfedge prevEdge;
            public double prevT;
            public DCEL_Halfedge curEdge;
            public double curT;
            public int bridgeID;

            public bool isOutLink;
                        
            public CompositePoint(DCEL_Halfedge CW_edge, double CW_parametricPos, DCEL_Halfedge CCW_edge, double CCW_parametricPos, int bID, bool isThisAnOutLink, DCEL_Model model)
            {                
                prevEdge = CW_edge;
                prevT = CW_parametricPos;
                
                curEdge = CCW_edge;
                curT = CCW_parametricPos;
                
                bridgeID = bID;
                                
                isOutLink = isThisAnOutLink;
                
                if( bID >= 0 )
                {
                    vec2 prevStartV = model.GetHalfedgeStartPos( prevEdge );
                    vec2 prevVec = model.GetHalfedgeVector( prevEdge );
                
                    vec2 curStartV = model.GetHalfedgeStartPos( curEdge );
                    vec2 curVec = model.GetHalfedgeVector( curEdge );
                }
            }
        }        




        /// <summary>
        /// Ordered list of composite points; the most recently added point holds the contour's
        /// current edge and position.
        /// </summary>
        private class CompositeContour
        {
            private List<CompositePoint> pointList;





            public CompositeContour()
            {
                pointList = new List<CompositePoint>();
            }

            public void AddCompositePoint(CompositePoint p)
            {
                pointList.Add( p );
            }

            /// <summary>
            /// On an empty contour this warns and returns null, so callers must check the result.
            /// </summary>
            public CompositePoint GetLastPoint()
            {
                if( pointList.Count > 0 )
                {                    
                    return pointList[pointList.Count - 1];
                }
                else
                {
                    Console.WriteLine("WARNING! CompositeContour.GetLastPoint() was called on an empty contour!: " + pointList.Count);
                    return null;
                }
            }
            
            /// <summary>
            /// Unlike GetLastPoint, this does not check for an empty list. The contour must hold at
            /// least one point, or indexing at -1 throws ArgumentOutOfRangeException; the same
            /// holds for GetCurrentT.
            /// </summary>
            public DCEL_Halfedge GetCurrentEdge()//used to get the most recent CCW edge
            {
                return pointList[pointList.Count - 1].curEdge;
            }

            public double GetCurrentT()//used to get the most recent CCW parametric pos
            {
                return pointList[pointList.Count - 1].curT;
            }
            
            /// <summary>
            /// Returns the contour's own list, not a copy, so changes made through it change the
            /// contour.
            /// </summary>
            public List<CompositePoint> GetCompositePointList()
            {
                return pointList;
            }
        }

        /// <summary>
        /// Stores copies of the three corners, so later changes to the caller's vectors do not
        /// alter the triangle.
        /// </summary>
        private struct TempTriangle
        {
            public vec2 p0;
            public vec2 p1;
            public vec2 p2;




            public TempTriangle(vec2 pos0, vec2 pos1, vec2 pos2)
            {
                p0 = pos0.Clone();
                p1 = pos1.Clone();
                p2 = pos2.Clone();
            }
        }

        /// <summary>
        /// Holds an intersection result: the point, the parametric positions t0 and t1 on the two
        /// inputs, and whether the inputs were parallel.
        /// </summary>
        private struct InflatedSurfaceIntersectionPoint
        {
            public bool isParallel;
            public double x;
            public double y;
            public double t0;
            public double t1;
            
            public InflatedSurfaceIntersectionPoint(bool parallel, double intersectionPosX, double intersectionPosY, double parametricPos0, double parametricPos1 )
            {
                isParallel = parallel;
                
                x = intersectionPosX;
                y = intersectionPosY;
                t0 = parametricPos0;
                t1 = parametricPos1;
            }
        }
    }
}
