/*
 * Removes self-intersections from a planar half-edge model, reclassifies contours by area, and
 * relabels vertex groups and half-edge contours after edits. SanitizeSelfIntersections runs a
 * worklist: each vertex or segment leaves a dirty list, is tested against the clean lists only,
 * and on its first hit a Process helper rewrites the geometry and pushes the merged vertex and its
 * segments back onto the dirty lists. Items with no hit move to the clean lists, so each item
 * enters a clean list only after passing a test against every item already there.
 * UpdateGroupsAndContours labels connected components, then half-edge next-cycles, and reconciles
 * the group and contour objects with those labels in a fixed order.
 * SanitizeModel_EnforceContourRules compares each contour's signed area with its
 * length-times-thickness area to choose its type.
 */
using System;
using System.Collections.Generic;
using TestApp.math;

namespace TestApp.editor.DCEL
{
   public partial class DCEL_Model
   {
      /// <summary>
      /// The caller's lists are only read; their items are copied into local dirty lists so the
      /// removals below never touch them. Dirty vertices are always drained before any dirty
      /// segment is looked at, and each iteration handles exactly one item taken from the front of
      /// a list.
      /// </summary>
      private void SanitizeSelfIntersections( List<DCEL_Vertex> vertList, List<DCEL_Lineseg> segList, double r, bool showDebugMessages ) 
      {
         List<DCEL_Vertex> _dirtyVerts = new List<DCEL_Vertex>();
         List<DCEL_Lineseg> _dirtySegs = new List<DCEL_Lineseg>();
         List<DCEL_Vertex> _cleanVerts = new List<DCEL_Vertex>();
         List<DCEL_Lineseg> _cleanSegs = new List<DCEL_Lineseg>();
         for (int i = 0; i < vertList.Count; i++)
         {
            _dirtyVerts.Add( vertList[i] );
         }
         for (int i = 0; i < segList.Count; i++)
         {
            _dirtySegs.Add( segList[i] );
         }

         if (showDebugMessages)
         {
            Console.WriteLine( "Sanitizing self-intersections: " + vertList.Count + "," + segList.Count + " .. " + r );
         }
         // pop off the back, process collisions, add new ones, repeat, until clean.
         while (_dirtyVerts.Count > 0 || _dirtySegs.Count > 0)
         {
            if (showDebugMessages)
            {
               Console.WriteLine( " processing dirty lists: " + _dirtyVerts.Count + "," + _dirtySegs.Count );

               Console.WriteLine( " dirty verts:" );
               for (int i = 0; i < _dirtyVerts.Count; i++)
               {
                  Console.WriteLine( "            : " + _dirtyVerts[i].UID );
               }
               Console.WriteLine( "  dirty segs:" );
               for (int i = 0; i < _dirtySegs.Count; i++)
               {
                  Console.WriteLine( "            : " + SanitizeSelfIntersections_DebugHelper_GetSegVertIDsString( _dirtySegs[i] ) );
               }
               Console.WriteLine( " clean verts:" );
               for (int i = 0; i < _cleanVerts.Count; i++)
               {
                  Console.WriteLine( "            : " + _cleanVerts[i].UID );
               }
               Console.WriteLine( "  clean segs:" );
               for (int i = 0; i < _cleanSegs.Count; i++)
               {
                  Console.WriteLine( "            : " + SanitizeSelfIntersections_DebugHelper_GetSegVertIDsString( _cleanSegs[i] ) );
               }
            }

            if (_dirtyVerts.Count > 0)
            {
               // Removal comes before testing, so the popped vertex is in no list while the
               // Process helpers edit the lists.
               DCEL_Vertex vert = _dirtyVerts[0];
               _dirtyVerts.RemoveAt( 0 );
               if (showDebugMessages)
               {
                  Console.WriteLine( "\ttesting vert: " + vert.UID );
               }

               // After the first hit the scan stops, because the Process helper removes entries
               // from the clean lists that the for loop is walking.
               bool hitSomething = false;
               // test vert vs clean verts.
               for (int i = 0; i < _cleanVerts.Count; i++)
               {
                  DCEL_Vertex cleanVert = _cleanVerts[i];
                  if (SanitizeSelfIntersectionsHelper_TestVertVert( vert, cleanVert, r ) == true)
                  {
                     if (showDebugMessages)
                     {
                        Console.WriteLine( "\t\t-hit vert: " + cleanVert.UID );
                     }
                     SanitizeSelfIntersectionsHelper_ProcessVertVert( vert, cleanVert, _dirtyVerts, _dirtySegs, _cleanVerts, _cleanSegs );
                     hitSomething = true;
                     break;
                  }
               }
               if (hitSomething == true)
               {
                  continue;
               }

               // test vert vs clean segs.
               for (int i = 0; i < _cleanSegs.Count; i++)
               {
                  DCEL_Lineseg seg = _cleanSegs[i];
                  // TestVertSeg returns the hit position along the segment, strictly between 0 and
                  // 1, or -1 for no hit, so any t >= 0 is a collision.
                  double t = SanitizeSelfIntersectionsHelper_TestVertSeg( vert, seg, r );
                  if (t >= 0)
                  {
                     if (showDebugMessages)
                     {
                        Console.WriteLine( "\t\t-hit seg: " + SanitizeSelfIntersections_DebugHelper_GetSegVertIDsString( seg ) );
                     }
                     // false marks the segment as the clean item that must be pulled from
                     // cleanSegs; the vertex was already popped.
                     SanitizeSelfIntersectionsHelper_ProcessVertSeg( vert, seg, false, t, _dirtyVerts, _dirtySegs, _cleanVerts, _cleanSegs );
                     hitSomething = true;
                     break;
                  }
               }
               if (hitSomething == true)
               {
                  continue;
               }

               if (showDebugMessages)
               {
                  Console.WriteLine( "\t..no hits, vert is clean." );
               }
               // Reached only after the vertex missed every clean vertex and clean segment, so it
               // joins the clean set.
               _cleanVerts.Add( vert );
            } // if there's dirty verts to process..
            else if (_dirtySegs.Count > 0)
            {
               DCEL_Lineseg seg = _dirtySegs[0];
               _dirtySegs.RemoveAt( 0 );
               if (showDebugMessages)
               {
                  Console.WriteLine( "\ttesting seg: " + SanitizeSelfIntersections_DebugHelper_GetSegVertIDsString( seg ) );
               }

               bool hitSomething = false;
               // test seg vs clean verts.
               for (int i = 0; i < _cleanVerts.Count; i++)
               {
                  DCEL_Vertex cleanVert = _cleanVerts[i];
                  // The clean vertex goes first so the shared vertex-versus-segment test can be
                  // reused for a dirty segment.
                  double t = SanitizeSelfIntersectionsHelper_TestVertSeg( cleanVert, seg, r );
                  if (t >= 0)
                  {
                     if (showDebugMessages)
                     {
                        Console.WriteLine( "\t\t-hit vert: " + cleanVert.UID );
                     }
                     // true tells the helper that the vertex is the clean item to remove from
                     // cleanVerts, because this segment was popped.
                     SanitizeSelfIntersectionsHelper_ProcessVertSeg( cleanVert, seg, true, t, _dirtyVerts, _dirtySegs, _cleanVerts, _cleanSegs );
                     hitSomething = true;
                     break;
                  }
               }
               if (hitSomething == true)
               {
                  continue;
               }

               // test seg vs clean segs
               for (int i = 0; i < _cleanSegs.Count; i++)
               {
                  DCEL_Lineseg cleanSeg = _cleanSegs[i];
                  // The returned t is the parameter along the dirty segment seg, which
                  // ProcessSegSeg uses to place the new vertex on seg.
                  double t = SanitizeSelfIntersectionsHelper_TestSegSeg( seg, cleanSeg, r );
                  if (t >= 0)
                  {
                     if (showDebugMessages)
                     {
                        Console.WriteLine( "\t\t-hit seg: " + SanitizeSelfIntersections_DebugHelper_GetSegVertIDsString( cleanSeg ) );
                     }
                     SanitizeSelfIntersectionsHelper_ProcessSegSeg( seg, cleanSeg, t, _dirtyVerts, _dirtySegs, _cleanVerts, _cleanSegs );
                     hitSomething = true;
                     break;
                  }
               }
               if (hitSomething == true)
               {
                  continue;
               }

               if (showDebugMessages)
               {
                  Console.WriteLine( "\t..no hits, seg is clean." );
               }
               _cleanSegs.Add( seg );
            } // else if there's a dirty seg to process..
            else
            {
               // error!!
            }

         } //while dirty list is non-empty ..
      }
      /// <summary>
      /// Puts the smaller UID first, so a segment prints the same way whichever direction its
      /// stored halfedge runs. For example, start 7 and end 3 give "3 - 7".
      /// </summary>
      private string SanitizeSelfIntersections_DebugHelper_GetSegVertIDsString( DCEL_Lineseg seg )
      {
         int id0 = seg.halfedge.startvert.UID;
         int id1 = seg.halfedge.twin.startvert.UID;
         if (id0 < id1)
         {
            return "" + id0 + " - " + id1;
         }
         return "" + id1 + " - " + id0;
      }
      /// <summary>
      /// Every segment touching either vertex is taken out of both segment lists, and vB is taken
      /// out of cleanVerts. vA was popped, so it is already in no list. Whatever CollapseVertexPair
      /// returns, if it is not null, is queued as dirty along with its segments.
      /// </summary>
      private void SanitizeSelfIntersectionsHelper_ProcessVertVert( DCEL_Vertex vA, DCEL_Vertex vB, List<DCEL_Vertex> dirtyVerts, List<DCEL_Lineseg> dirtySegs, List<DCEL_Vertex> cleanVerts, List<DCEL_Lineseg> cleanSegs )
      {
         SanitizeSelfIntersectionsHelper_ProcessHelper_RemoveVertSegsFromLists( vA, cleanSegs, dirtySegs );
         SanitizeSelfIntersectionsHelper_ProcessHelper_RemoveVertSegsFromLists( vB, cleanSegs, dirtySegs );
         SanitizeSelfIntersectionsHelper_ProcessHelper_RemoveVertFromCleanList( vB.UID, cleanVerts );
         DCEL_Vertex vC = CollapseVertexPair( vA, vB );
         if (vC != null)
         {
            SanitizeSelfIntersectionsHelper_ProcessHelper_AddVertAndSegsToDirtyList( vC, dirtyVerts, dirtySegs );
         }
      }
      /// <summary>
      /// Exactly one of the pair was popped, and isVertClean says which of the other two must be
      /// removed from its clean list. The hit point is start + t·vector. For example, a segment
      /// from (0,0) with vector (10,0) and t = 0.3 gives (3,0). A vertex is inserted there and then
      /// collapsed with vA.
      /// </summary>
      private void SanitizeSelfIntersectionsHelper_ProcessVertSeg( DCEL_Vertex vA, DCEL_Lineseg sB, bool isVertClean, double collisionT, List<DCEL_Vertex> dirtyVerts, List<DCEL_Lineseg> dirtySegs, List<DCEL_Vertex> cleanVerts, List<DCEL_Lineseg> cleanSegs )
      {
         // vA's segments are removed from both lists because collapsing vA changes them.
         SanitizeSelfIntersectionsHelper_ProcessHelper_RemoveVertSegsFromLists( vA, cleanSegs, dirtySegs );
         if (isVertClean == true)
         {
            SanitizeSelfIntersectionsHelper_ProcessHelper_RemoveVertFromCleanList( vA.UID, cleanVerts );
         }
         else
         {
            SanitizeSelfIntersectionsHelper_ProcessHelper_RemoveSegFromCleanList( sB.UID, cleanSegs );
         }
         vec2 off = GetLinesegVector( sB );
         off.Scale( collisionT );
         vec2 pos = GetLinesegStartPos( sB ).Plus( off );
         DCEL_Vertex vC = CreateVertexOnLineseg( pos.x, pos.y, sB );
         DCEL_Vertex vD = CollapseVertexPair( vC, vA );
         if (vD != null)
         {
            SanitizeSelfIntersectionsHelper_ProcessHelper_AddVertAndSegsToDirtyList( vD, dirtyVerts, dirtySegs );
         }
      }
      /// <summary>
      /// sA was popped from the dirty list, so only sB has to leave cleanSegs. A vertex is inserted
      /// on each segment at the same crossing point, and the two are collapsed into one.
      /// </summary>
      private void SanitizeSelfIntersectionsHelper_ProcessSegSeg( DCEL_Lineseg sA, DCEL_Lineseg sB, double collisionT, List<DCEL_Vertex> dirtyVerts, List<DCEL_Lineseg> dirtySegs, List<DCEL_Vertex> cleanVerts, List<DCEL_Lineseg> cleanSegs )
      { // v0*-----*v1..v2*-----*v3
         SanitizeSelfIntersectionsHelper_ProcessHelper_RemoveSegFromCleanList( sB.UID, cleanSegs );
         // collisionT is measured along sA, because TestSegSeg returned the first segment's
         // parameter, so the point must be built from sA's start and vector.
         vec2 off = GetLinesegVector( sA );
         off.Scale( collisionT );
         vec2 pos = GetLinesegStartPos( sA ).Plus( off );
         DCEL_Vertex vv4 = CreateVertexOnLineseg( pos.x, pos.y, sA );
         DCEL_Vertex vv5 = CreateVertexOnLineseg( pos.x, pos.y, sB );
         DCEL_Vertex vv6 = CollapseVertexPair( vv4, vv5 );
         if (vv6 != null)
         {
            SanitizeSelfIntersectionsHelper_ProcessHelper_AddVertAndSegsToDirtyList( vv6, dirtyVerts, dirtySegs );
         }
      }
      /// <summary>
      /// Queues the vertex together with every segment around it, so the rewritten neighbourhood is
      /// tested again against the clean lists.
      /// </summary>
      private void SanitizeSelfIntersectionsHelper_ProcessHelper_AddVertAndSegsToDirtyList( DCEL_Vertex vert, List<DCEL_Vertex> dirtyVerts, List<DCEL_Lineseg> dirtySegs )
      {
         List<DCEL_Lineseg> vSegs = GetVertexLinesegs( vert );
         for (int i = 0; i < vSegs.Count; i++)
         {
            dirtySegs.Add( vSegs[i] );
         }
         dirtyVerts.Add( vert );
      }
      /// <summary>
      /// Linear search by UID that removes the first match. If nothing matches, only a warning is
      /// printed and the list is unchanged.
      /// </summary>
      private void SanitizeSelfIntersectionsHelper_ProcessHelper_RemoveVertFromCleanList( int vID, List<DCEL_Vertex> vList )
      {
         for (int i = 0; i < vList.Count; i++)
         {
            if (vList[i].UID == vID)
            {
               vList.RemoveAt( i );
               return;
            }
         }
         Console.WriteLine( "WARNING! DCEL_Model.SanitizeSelfIntersectionsHelper_ProcessHelper_RemoveVertFromCleanList() couldn't find the specified vert!!: " + vID );
      }
      private void SanitizeSelfIntersectionsHelper_ProcessHelper_RemoveSegFromCleanList( int sID, List<DCEL_Lineseg> sList )
      {
         for (int i = 0; i < sList.Count; i++)
         {
            if (sList[i].UID == sID)
            {
               sList.RemoveAt( i );
               return;
            }
         }
         Console.WriteLine( "WARNING! DCEL_Model.SanitizeSelfIntersectionsHelper_ProcessHelper_RemoveSegFromCleanList() couldn't find the specified seg!!: " + sID );
      }
      /// <summary>
      /// Each segment around the vertex is removed from whichever list holds it. A segment found in
      /// neither list is skipped without any message.
      /// </summary>
      private void SanitizeSelfIntersectionsHelper_ProcessHelper_RemoveVertSegsFromLists( DCEL_Vertex vert, List<DCEL_Lineseg> cleanList, List<DCEL_Lineseg> dirtyList )
      {
         List<DCEL_Lineseg> vSegs = GetVertexLinesegs( vert );
         for (int i = 0; i < vSegs.Count; i++)
         {
            SanitizeSelfIntersectionsHelper_ProcessHelper_RemoveSegFromLists( vSegs[i].UID, cleanList, dirtyList );
         }
      }
      /// <summary>
      /// The clean list is searched first, and the method returns after one removal, so at most one
      /// copy of the UID is removed per call.
      /// </summary>
      private void SanitizeSelfIntersectionsHelper_ProcessHelper_RemoveSegFromLists( int sID, List<DCEL_Lineseg> cleanList, List<DCEL_Lineseg> dirtyList )
      {
         for (int i = 0; i < cleanList.Count; i++)
         {
            if (cleanList[i].UID == sID)
            {
               cleanList.RemoveAt( i );
               return;
            }
         }
         for (int i = 0; i < dirtyList.Count; i++)
         {
            if (dirtyList[i].UID == sID)
            {
               dirtyList.RemoveAt( i );
               return;
            }
         }
      }
      private bool SanitizeSelfIntersectionsHelper_TestVertVert( DCEL_Vertex vA, DCEL_Vertex vB, double r )
      {
         // A vertex tested against itself would always be within r, so it is reported as no hit.
         if (vA.UID == vB.UID)
         {
            Console.WriteLine( "WARNING!! DCEL_Model.SanitizeSelfIntersectionsHelper_TestVertVert() is testing a vert vs itself!!" + vA.UID );
            return false;
         }
         // The test counter is incremented only for real distance tests, not for the self-test
         // early exit.
         vvTestCount += 1;

         // Squared lengths are compared so no square root is needed. With r = 2 the limit is 4: a
         // distance of √3 gives 3 < 4, a hit, while a distance of exactly 2 is not a hit.
         double rr = r * r;
         vec2 v0 = vA.pos;
         vec2 v1 = vB.pos;
         vec2 n = v0.To( v1 );
         if (n.LenSq() < rr)
         {
            return true;
         }

         return false;
      }
      private double SanitizeSelfIntersectionsHelper_TestVertSeg( DCEL_Vertex vert, DCEL_Lineseg seg, double r )
      {
         DCEL_Vertex vA = GetLinesegStartVert( seg );
         DCEL_Vertex vB = GetLinesegEndVert( seg );
         // A segment's own endpoints never count as hitting it.
         if (vert.UID == vA.UID || vert.UID == vB.UID)
         {
            return -1;
         }
         vsTestCount += 1;

         vec2 p = vert.pos;
         vec2 v0 = vA.pos;
         vec2 v1 = vB.pos;
         vec2 n = v0.To( v1 );
         double vecLen = n.Len();
         n.Scale( 1 / vecLen );
         vec2 perp = n.Perp();

         vec2 v0p = v0.To( p );
         // The projection onto the unit direction is divided by the length again, so t is a
         // fraction of the segment. For a segment from (0,0) to (10,0) and p = (4,1), t is 0.4.
         double t = v0p.Dot( n ) / vecLen;
         // Strict bounds skip the end caps; points near the endpoints are left to the
         // vertex-versus-vertex test.
         if (t > 0 && t < 1)
         {
            // d is the offset of p across the segment's line; the hit needs |d| < r.
            double d = v0p.Dot( perp );
            if (Math.Abs( d ) < r)
            {
               return t;
            }
         }
         return -1;
      }
      private double SanitizeSelfIntersectionsHelper_TestSegSeg( DCEL_Lineseg segA, DCEL_Lineseg segB, double r )
      {
         DCEL_Vertex vA0 = GetLinesegStartVert( segA );
         DCEL_Vertex vA1 = GetLinesegEndVert( segA );
         DCEL_Vertex vB0 = GetLinesegStartVert( segB );
         DCEL_Vertex vB1 = GetLinesegEndVert( segB );
         // Segments that share a vertex are not tested.
         if (vA0.UID == vB0.UID || vA0.UID == vB1.UID || vA1.UID == vB0.UID || vA1.UID == vB1.UID)
         {
            return -1;
         } // don't test, due to half-radius assumption
         ssTestCount += 1;

         vec2 p1 = GetLinesegStartPos( segA );
         vec2 v1 = GetLinesegVector( segA );
         vec2 p2 = GetLinesegStartPos( segB );
         vec2 v2 = GetLinesegVector( segB );
         // As this method uses it, t0 is the parameter on segA and t1 the parameter on segB, each
         // in [0,1] when the crossing lies on that segment.
         InflatedSurfaceIntersectionPoint pt = IntersectLineLine( p1, v1, p2, v2 );
         if (pt.isParallel == true)
         {
            return -1;
         }
         if (pt.t0 < 0 || pt.t0 > 1 || pt.t1 < 0 || pt.t1 > 1)
         {
            return -1;
         }

         double d0 = v1.Len();
         // Crossings within 0.9·r of an endpoint are refused. For a segment of length 10 and r =
         // 1, t0_range is 0.09, so only t0 in [0.09, 0.91] is accepted.
         double t0_range = (0.9 * r) / d0;
         double t0_min = t0_range;
         double t0_max = 1 - t0_range;
         double d1 = v2.Len();
         double t1_range = (0.9 * r) / d1;
         double t1_min = t1_range;
         double t1_max = 1 - t1_range;
         // A crossing this close to an endpoint is logged as a collision the vertex tests did not
         // catch, with the distance to the nearer endpoint of each segment, and it is reported as
         // no hit.
         if (pt.t0 < t0_min || pt.t0 > t0_max || pt.t1 < t1_min || pt.t1 > t1_max)
         {
            Console.WriteLine( "WARNING!! DCEL_Model.SanitizeModel_SegSeg() found a missed collision: " + pt.t0 + " [" + t0_min + "," + t0_max + "] .. " + pt.t1 + " [" + t1_min + "," + t1_max + "]" );
            double d0_left = pt.t0 * d0;
            double d0_right = (1 - pt.t0) * d0;
            double d1_left = pt.t1 * d1;
            double d1_right = (1 - pt.t1) * d1;
            Console.WriteLine( "\t\t\t--double-check: " + Math.Min( d0_left, d0_right ) + " .. " + Math.Min( d1_left, d1_right ) );
            return -1;
         }

         return pt.t0;
      }
      /// <summary>
      /// The ratio of signed area to length-times-thickness area decides the type. A border contour
      /// with a positive ratio becomes regular. A filled contour with a ratio at or below zero
      /// becomes regular. Any other contour with a positive ratio becomes filled once the ratio
      /// reaches contourAutoFillThresholdRatio.
      /// </summary>
      private void SanitizeModel_EnforceContourRules()
      {
         List<DCEL_Contour> contours = contourMan.GetObjectList();
         double threshRatio = contourAutoFillThresholdRatio;
         for (int i = 0; i < contours.Count; i++)
         {
            DCEL_Contour c = contours[i];
            DCEL_Halfedge refEdge = c.referenceEdge;
            vec2 areapair = SanitizeModel_EnforceContourRulesHelper_CalcSignedAndApproximateArea( refEdge );
            double signedArea = areapair.x;
            double approxArea = areapair.y;
            // Handled first so the ratio below never divides by zero.
            if (approxArea == 0)
            {
               Console.WriteLine( "WARNING! DCEL_Model.SanitizeModel_EnforceContourRules() found a 0-approx-area contour!: " + i );
               // treat as regular contour, for safety.
               c.contourType = ContourType.regular;
               continue;
            }
            if (Math.Abs( signedArea ) < 0.1) // float error residue..
            {
               c.contourType = ContourType.regular;
               continue;
            }

            // Example: a signed area of 50 and an approximate area of 100 give 0.5. With a
            // threshold of 0.4 such a contour would become filled.
            double ratio = signedArea / approxArea;
            // This branch also takes ratio == 0 for border contours. For other types, zero falls
            // through to the ratio <= 0 branch and is left unchanged unless the contour is filled.
            if (ratio >= 0 && c.contourType == ContourType.border)
            {
               c.contourType = ContourType.regular;
            }
            else if (ratio <= 0)
            {
               if (c.contourType == ContourType.filled)
               {
                  c.contourType = ContourType.regular;
               }
            }
            else
            { // ratio is in (0,1]
               if (ratio >= threshRatio)
               {
                  c.contourType = ContourType.filled;
               }
            }
         }
      }
      /// <summary>
      /// Walks the next-cycle from the given edge until it comes back to the same UID. The returned
      /// vec2 packs the signed area into x and the approximate area into y.
      /// </summary>
      private vec2 SanitizeModel_EnforceContourRulesHelper_CalcSignedAndApproximateArea( DCEL_Halfedge edge )
      {
         DCEL_Halfedge firstEdge = edge;
         DCEL_Halfedge nextEdge = firstEdge;
         double signedArea = 0;
         double approxArea = 0;
         do
         {
            vec2 aOld = GetHalfedgeStartPos( nextEdge ).Clone();
            vec2 aNew = GetHalfedgeEndPos( nextEdge ).Clone();
            vec2 dif = aOld.To( aNew );
            double len = dif.Len();
            double wid = nextEdge.thickness;
            // Each edge adds a strip of its length times its thickness, so a thin closed loop has
            // a large approximate area but a small signed area.
            approxArea += len * wid;
            // Shoelace terms are summed as twice the signed area and halved once after the loop.
            signedArea += TwiceSignedEdgeArea( aOld, aNew );
            nextEdge = nextEdge.next;
         } while (nextEdge.UID != firstEdge.UID);

         signedArea *= 0.5;
         return new vec2( signedArea, approxArea );
      }
      private void UpdateGroupsAndContours()
      {
         // Component labels must exist before groups are matched to them, and contour labels
         // before contours are matched. The flag is cleared only after all four steps have run.
         if (areGroupsAndContoursDirty == true)
         {
            UpdateGroupsAndContoursHelper_IdentifyConnectedComponents();
            UpdateGroupsAndContoursHelper_UpdateGroups();
            UpdateGroupsAndContoursHelper_IdentifyDistinctContours();
            UpdateGroupsAndContoursHelper_UpdateContours();
            areGroupsAndContoursDirty = false;
         }
      }
      private void UpdateGroupsAndContoursHelper_IdentifyConnectedComponents()
      {
         List<DCEL_Vertex> vertList = vertMan.GetObjectList();
         for (int i = 0; i < vertList.Count; i++)
         {
            DCEL_Vertex v = vertList[i];
            // The previous label is kept so UpdateGroups can give a newly created group the
            // settings of the group whose component it came from.
            v.groupID_old = v.groupID;
            v.groupID = -1;
         }
         numComponents = 0;
         // One pass of the for loop labels everything, because each DFS labels a whole component.
         // The second pass finds nothing and breaks. With no vertices, numComponents stays 0.
         while (true)
         {
            bool didFindUnvisitedComponent = false;
            for (int i = 0; i < vertList.Count; i++)
            {
               if (vertList[i].groupID == -1)
               {
                  // Components are numbered 0, 1, 2… in the order their first vertex appears in
                  // the vertex list.
                  UpdateGroupsAndContoursHelper_IdentifyConnectedComponentsHelper_DFS( vertList[i], numComponents );
                  numComponents += 1;
                  didFindUnvisitedComponent = true;
               }
            }
            if (didFindUnvisitedComponent == false)
            {
               break;
            }
         }
      }
      private void UpdateGroupsAndContoursHelper_IdentifyConnectedComponentsHelper_DFS( DCEL_Vertex startVert, int id )
      {
         Stack<DCEL_Vertex> vStack = new Stack<DCEL_Vertex>();
         vStack.Push( startVert );
         // A vertex can be pushed again before it is popped. Relabeling it with the same id does
         // no harm, and the -1 check stops it from being pushed once it is labeled.
         do
         {
            DCEL_Vertex v = vStack.Pop();
            v.groupID = id;
            List<DCEL_Halfedge> hList = GetVertexHalfedges( v );
            for (int i = 0; i < hList.Count; i++)
            {
               // The end of each outgoing halfedge is a neighbour across one segment.
               DCEL_Vertex nextVert = GetHalfedgeEndVert( hList[i] );
               if (nextVert.groupID == -1)
               {
                  vStack.Push( nextVert );
               }
            }
         } while (vStack.Count > 0);
      }
      /// <summary>
      /// Each component should end with exactly one group. A component with no group gets a new one
      /// whose reference is its first vertex. A component with several groups is merged in the
      /// second loop.
      /// </summary>
      private void UpdateGroupsAndContoursHelper_UpdateGroups()
      {
         List<DCEL_Group> groups = groupMan.GetObjectList();
         for (int ccID = 0; ccID < numComponents; ccID++)
         {
            // count groups found within component
            int numGroupsInsideComponent = 0;
            for (int i = 0; i < groups.Count; i++)
            {
               // A group belongs to the component that its reference vertex is in.
               if (groups[i].referenceVert.groupID == ccID)
               {
                  numGroupsInsideComponent += 1;
               }
            }

            if (numGroupsInsideComponent == 1)
            {
               // group wasn't split.
            }
            else if (numGroupsInsideComponent == 0)
            {
               // test if the component just came into existence.
               DCEL_Group newGroup = groupMan.Allocate();
               // The early returns below leave the whole update unfinished, and the merge loop
               // does not run.
               bool foundVertInComponent = false;
               List<DCEL_Vertex> verts = vertMan.GetObjectList();
               for (int i = 0; i < verts.Count; i++)
               {
                  if (verts[i].groupID == ccID)
                  {
                     foundVertInComponent = true;
                     newGroup.referenceVert = verts[i];
                     break;
                  }
               }
               if (foundVertInComponent == false)
               {
                  Console.WriteLine( "WARNING!! DCEL_Model.TickHelper_UpdateGroups() couldn't find a reference vert..?!? " + ccID );
                  return;
               }
               // A new group copies isStatic from the group whose reference vertex had the same
               // old component label. An old label of -1 means this vertex had no label before
               // this pass.
               if (newGroup.referenceVert.groupID_old != -1)
               {
                  int oldGroupIndex = -1;
                  for (int i = 0; i < groups.Count; i++)
                  {
                     if (groups[i].referenceVert.groupID_old == newGroup.referenceVert.groupID_old)
                     {
                        oldGroupIndex = i;
                        break;
                     }
                  }
                  if (oldGroupIndex < 0)
                  {
                     Console.WriteLine( "WARNING!! DCEL_Model.TickHelper_UpdateGroups() couldn't find an old pre-split group!" + newGroup.referenceVert.groupID_old );
                     return;
                  }
                  newGroup.isStatic = groups[oldGroupIndex].isStatic;
               }
               else
               {
                  // recent split, so ...
                  newGroup.isStatic = true;
               }
            }
            else
            {
               // there's more than one group in this ccID, so it split during update.
            }
         }

         for (int groupIndex = 0; groupIndex < groups.Count; groupIndex++)
         {
            // Groups that now share a component are merged into the earliest one in the list, and
            // it becomes static if any group merged into it was static.
            int newGroupID = groups[groupIndex].referenceVert.groupID;
            for (int i = groupIndex + 1; i < groups.Count; i++)
            {
               if (groups[i].referenceVert.groupID == newGroupID)
               {
                  if (groups[i].isStatic == true)
                  {
                     groups[groupIndex].isStatic = true;
                  }
                  groupMan.Deallocate( groups[i] );
                  groups.RemoveAt( i );
                  // Stepping back keeps the element that slid into index i from being skipped.
                  i -= 1;
               }
            }
         }

      }
      private void UpdateGroupsAndContoursHelper_IdentifyDistinctContours()
      {
         List<DCEL_Halfedge> hList = edgeMan.GetObjectList();
         numContours = 0;
         for (int i = 0; i < hList.Count; i++)
         {
            DCEL_Halfedge h = hList[i];
            // Saving the old label lets a new contour find the contour whose cycle it came from.
            h.contourID_old = h.contourID;
            h.contourID = -1;
         }
         for (int i = 0; i < hList.Count; i++)
         {
            DCEL_Halfedge h = hList[i];
            // Each halfedge lies on exactly one next-cycle, so each unlabeled halfedge starts a
            // new cycle, numbered in list order. The walk stops by UID once it is back at the
            // first edge.
            if (h.contourID == -1)
            {
               DCEL_Halfedge firstEdge = h;
               DCEL_Halfedge nextEdge = firstEdge;
               do
               {
                  nextEdge.contourID = numContours;
                  nextEdge = nextEdge.next;
               } while (nextEdge.UID != firstEdge.UID);
               numContours += 1;
            }
         }
      }
      private void UpdateGroupsAndContoursHelper_UpdateContours()
      {
         List<DCEL_Contour> contours = contourMan.GetObjectList();
         for (int ccID = 0; ccID < numContours; ccID++)
         {
            // Each contour is matched to the cycle of its reference edge. A cycle with no contour
            // gets a new one, and cycles with several contours are merged below.
            int numContoursInsideComponent = 0;
            for (int i = 0; i < contours.Count; i++)
            {
               if (contours[i].referenceEdge.contourID == ccID)
               {
                  numContoursInsideComponent += 1;
               }
            }
            if (numContoursInsideComponent == 1)
            {
               // static
            }
            else if (numContoursInsideComponent == 0)
            {
               // create
               DCEL_Contour nc = contourMan.Allocate();
               bool foundRefEdge = false;
               List<DCEL_Halfedge> hList = edgeMan.GetObjectList();
               for (int i = 0; i < hList.Count; i++)
               {
                  if (hList[i].contourID == ccID)
                  {
                     nc.referenceEdge = hList[i];
                     foundRefEdge = true;
                     break;
                  }
               }
               if (foundRefEdge == false)
               {
                  Console.WriteLine( "WARNING!! DCEL_Model.TickHelper_UpdateContours() couldn't find a reference edge..?!? " + ccID );
                  return;
               }
               // A new contour copies contourType from the contour whose reference edge had the
               // same old cycle label.
               if (nc.referenceEdge.contourID_old != -1)
               {
                  int oldIndex = -1;
                  for (int i = 0; i < contours.Count; i++)
                  {
                     if (contours[i].referenceEdge.contourID_old == nc.referenceEdge.contourID_old)
                     {
                        oldIndex = i;
                        break;
                     }
                  }
                  if (oldIndex < 0)
                  {
                     Console.WriteLine( "WARNING!! DCEL_Model.TickHelper_UpdateContours() couldn't find an old pre-split contour!" + nc.referenceEdge.contourID_old );
                     return;
                  }
                  nc.contourType = contours[oldIndex].contourType;
               }
               else
               { // this is a special case where a cw contour is split by adding an edge within its interior,
                 // and it's ambiguous how to split the cw contour into 2, since they share the substrate.
                 // circumventing the issue by generating the contour clean, until author manually fills it back in.
                  nc.contourType = ContourType.regular;
               }
            }
            else
            {
               // split
            }
         }

         for (int contourIndex = 0; contourIndex < contours.Count; contourIndex++)
         {
            // Duplicates for the same cycle are deallocated, and the earliest contour keeps its
            // type. Unlike groups, nothing is copied from the removed contours.
            int newContourID = contours[contourIndex].referenceEdge.contourID;
            for (int i = contourIndex + 1; i < contours.Count; i++)
            {
               if (contours[i].referenceEdge.contourID == newContourID)
               {
                  contourMan.Deallocate( contours[i] );
                  contours.RemoveAt( i );
                  i -= 1;
               }
            }
         }
      }


      /* ..................................... DCEL Accessor Functions for external callers ------*/
      public DCEL_Vertex GetLinesegStartVert( DCEL_Lineseg seg )
      {
         // The stored halfedge runs from start to end; its twin runs back.
         return seg.halfedge.startvert;
      }
      public DCEL_Vertex GetLinesegEndVert( DCEL_Lineseg seg )
      {
         return seg.halfedge.twin.startvert;
      }
      public DCEL_Halfedge GetLinesegRightEdge( DCEL_Lineseg seg )
      {
         // The stored halfedge is treated as the right side and its twin as the left side.
         return seg.halfedge;
      }
      public DCEL_Halfedge GetLinesegLeftEdge( DCEL_Lineseg seg )
      {
         return seg.halfedge.twin;
      }
      public DCEL_Vertex GetHalfedgeStartVert( DCEL_Halfedge h )
      {
         return h.startvert;
      }
      public DCEL_Vertex GetHalfedgeEndVert( DCEL_Halfedge h )
      {
         // A halfedge ends where its twin starts.
         return h.twin.startvert;
      }
      public List<DCEL_Lineseg> GetVertexLinesegs( DCEL_Vertex vert )
      {
         // Steps around the vertex with twin.next, which goes from one outgoing halfedge to the
         // next. It stops on reference equality with vert.halfedge and adds one segment per
         // outgoing halfedge.
         List<DCEL_Lineseg> lineSegs = new List<DCEL_Lineseg>();
         DCEL_Halfedge firstEdge = vert.halfedge;
         DCEL_Halfedge nextEdge = firstEdge;
         do
         {
            lineSegs.Add( nextEdge.lineseg );
            nextEdge = nextEdge.twin.next;
         } while (nextEdge != firstEdge);
         return lineSegs;
      }
      public List<DCEL_Halfedge> GetVertexHalfedges( DCEL_Vertex vert )
      {
         // Uses the same twin.next rotation as GetVertexLinesegs, but returns the outgoing
         // halfedges themselves.
         List<DCEL_Halfedge> halfedges = new List<DCEL_Halfedge>();
         DCEL_Halfedge firstEdge = vert.halfedge;
         DCEL_Halfedge nextEdge = firstEdge;
         do
         {
            halfedges.Add( nextEdge );
            nextEdge = nextEdge.twin.next;
         } while (nextEdge != firstEdge);
         return halfedges;
      }
   }
}
