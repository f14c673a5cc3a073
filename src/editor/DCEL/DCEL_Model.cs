using System;
using System.Collections.Generic;
using System.Linq;

using TestApp.math;
using TestApp.simpleFramework;


namespace TestApp.editor.DCEL
{
    public partial class DCEL_Model
    {

        private DCEL_ObjectManager<DCEL_Vertex> vertMan;
        private DCEL_ObjectManager<DCEL_Lineseg> segMan;
        private DCEL_ObjectManager<DCEL_Halfedge> edgeMan;
        private DCEL_ObjectManager<DCEL_Group> groupMan;
        private DCEL_ObjectManager<DCEL_Contour> contourMan;
        
        
        
        private List<Endcap> endcapList;            // library of standard endcap templates
                                                    // (Endcap.endcapID is an index into this list)

        private int numComponents;					// number of connected components
        private int numContours;					// number of outline contours 
        private bool areGroupsAndContoursDirty;		// lazy-invalidation flag
        

        // ============================================================
        //
        //  USER-EDITABLE SKELETON PARAMETERS
        // 
        // ============================================================
        
        private double minEdgeThickness;			// slider -- minimum edge thickness
        private double maxEdgeThickness;			// slider -- maximum edge thickness
        private double thicknessBevelThreshold;		// slider -- when to pinch off contours

        private double parametricConvexBevelOffset; // convex bevel offset amount
        private double parametricConcaveBevelOffset;// concave notch offset amount


        // ============================================================
        //
        //  USER-EDITABLE COMPOSITE CONTOUR PARAMETERS
        // 
        // ============================================================

        private double maxRelativeMiterLength;              // slider -- how sharp to let miter corners get

        private double coincidentContourPointDistanceThreshold;


        private double filledContourConvexInflationAmount;          // slider -- how much of an outward offset
                                                                    // to apply to filled contours

        private double filledContourConcaveParametricOffsetAmount;  // slider -- how much of an outward parametric offset
                                                                    // to apply to concave points when building
                                                                    // composite filled contours

        private double contourAutoFillThresholdRatio;       // slider -- what proportion of the max-width
                                                            // of a composite contour is considered "interior",
                                                            // and therefore worth filling in

    
        private double maxCompositeBridgeDistance;         // max distance between a Hull Point and an Intruder Point
                                                           // for us to bother building a composite contour
    
    
    
    
        // stats
        private int vvTestCount;
        private int vsTestCount;
        private int ssTestCount;




        // ============================================================
        //
        //  TEMP
        //
        // ============================================================


        public bool DEBUG_DrawJointPointLines;		// draw lines to visualize joint points
        public bool DEBUG_DrawHalfedgeJointFlags;	// draw colors along halfedges visualizing joint points

        
    

        /// <summary>
        /// constructor
        /// </summary>
        public DCEL_Model()
        {

            vertMan = new DCEL_ObjectManager<DCEL_Vertex>();
            segMan = new DCEL_ObjectManager<DCEL_Lineseg>();
            edgeMan = new DCEL_ObjectManager<DCEL_Halfedge>();
            groupMan = new DCEL_ObjectManager<DCEL_Group>();
            contourMan = new DCEL_ObjectManager<DCEL_Contour>();

            numComponents = 0;
            numContours = 0;
            // Starts dirty so the first query rebuilds groups and contours.
            areGroupsAndContoursDirty = true;


            endcapList = new List<Endcap>();


            minEdgeThickness = 4.0;
            maxEdgeThickness = 96.0;
            thicknessBevelThreshold = 0.40;

            parametricConvexBevelOffset = 0.5;
            parametricConcaveBevelOffset = 0.5;
        
            maxRelativeMiterLength = 1.0;

            coincidentContourPointDistanceThreshold = 2.0;

            filledContourConvexInflationAmount = 1.0 * 1.0;
            filledContourConcaveParametricOffsetAmount = 0.1;


            contourAutoFillThresholdRatio = 1.0;


            // Derived from the initial minEdgeThickness (4.0 gives 8.0); it is not recomputed here
            // if the thickness changes later.
            maxCompositeBridgeDistance = minEdgeThickness * 2.0;


            vvTestCount = 0;
            vsTestCount = 0;
            ssTestCount = 0;



            DEBUG_DrawJointPointLines = false;
            DEBUG_DrawHalfedgeJointFlags = false;
        

            // Must run after endcapList is created, since the templates are appended to it.
            TEMP_GenerateEndcapDefinitions();

        }






        //
        // 
        // object creation:
        //
        //


        /// <summary>
        /// constructor for the DCEL representation of a single linesegment.
        /// the more general case (see below) is where you are adding a linesegment
        /// to an already-existing structure. this 'loose' constructor is used as a
        /// convenience method for constructing test cases by hand.
        /// </summary>
        public DCEL_Lineseg CreateLineseg_Loose(double x0, double y0, double x1, double y1)
        {

            DCEL_Vertex endvert0 = vertMan.Allocate();
            DCEL_Vertex endvert1 = vertMan.Allocate();

            DCEL_Lineseg lineseg = segMan.Allocate();

            DCEL_Halfedge forward = edgeMan.Allocate();
            DCEL_Halfedge reverse = edgeMan.Allocate();


            // 
            // set edge-vertex:
            //

            vec2 v0 = new vec2(x0, y0);
            endvert0.pos.Copy(v0);
            endvert0.halfedge = forward;

            vec2 v1 = new vec2(x1, y1);
            endvert1.pos.Copy(v1);
            endvert1.halfedge = reverse;


            //
            // set edge-lineseg:
            //
            lineseg.halfedge = forward;


            //
            // set edge-edge:
            //
            forward.startvert = endvert0;
            forward.lineseg = lineseg;
            forward.twin = reverse;
            // A lone segment is its own face boundary: each halfedge's next and prev is its twin,
            // turning around at both tips.
            forward.next = reverse;
            forward.prev = reverse;

            reverse.startvert = endvert1;
            reverse.lineseg = lineseg;
            reverse.twin = forward;
            reverse.next = forward;
            reverse.prev = forward;


            //
            // mark data as stale
            //
            areGroupsAndContoursDirty = true;

            return lineseg;
        }





        /// <summary>
        /// constructor for the DCEL representation of a linesegment that references
        /// an already-existing graph structure.
        /// </summary>
        public DCEL_Lineseg CreateLineseg_Append(double x0, double y0, DCEL_Vertex v1)
        {
            DCEL_Vertex v0 = vertMan.Allocate();

            DCEL_Lineseg lineseg = segMan.Allocate();

            DCEL_Halfedge forward = edgeMan.Allocate();		// start -> end
            DCEL_Halfedge reverse = edgeMan.Allocate();		// end -> start


            // 
            // set edge-vertex:
            //

            vec2 v0pos = new vec2(x0, y0);
            v0.pos.Copy(v0pos);
            v0.halfedge = forward;


            //
            // set edge-lineseg:
            //
            lineseg.halfedge = forward;


            //
            // set edge-edge:
            //
            forward.startvert = v0;
            forward.lineseg = lineseg;
            forward.twin = reverse;
            // Left null until the splice below; v0 is a fresh degree-1 vertex so forward.prev =
            // reverse closes the tip there.
            forward.next = null;		// tbd
            forward.prev = reverse;

            reverse.startvert = v1;
            reverse.lineseg = lineseg;
            reverse.twin = forward;
            reverse.next = forward;
            reverse.prev = null;		// tbd

            //
            // connect up reverse-edge into graph structure:
            //

            DCEL_Halfedge connectionPoint = GetVertexHalfedge_ClosestCW(v0pos, v1).twin;
            //										                  ----connectionPoint----
            //										                  |					   ^
            //										                 / \				   |
            //										        /------/ \------\    reverse---
            //										       /				 \   ----->v1
            DCEL_Halfedge oldNext = connectionPoint.next;

            reverse.prev = connectionPoint;
            connectionPoint.next = reverse;

            forward.next = oldNext;
            oldNext.prev = forward;

        
        
            //
            // mark data as stale
            //
            areGroupsAndContoursDirty = true;

            return lineseg;
        }



        /// <summary>
        /// constructor for the DCEL representation of a linesegment that both
        /// references and connects to an already-existing graph structure
        /// </summary>
        public DCEL_Lineseg CreateLineseg_Join(DCEL_Vertex v0, DCEL_Vertex v1)
        {

            // Joining a vertex to itself or duplicating an existing segment would create a
            // degenerate loop or parallel edge, so both cases return null and allocate nothing.
            if (v0.UID == v1.UID)
            {
                Console.WriteLine("WARNING! DCEL_Model.CreateLineseg_Join() was passed the same vert twice!!: " + v0.UID + "," + v1.UID);
                return null;
            }


            // make sure these two verts aren't already connected!
            List<DCEL_Vertex> v0AdjacentVerts = GetVertexAdjacentVerts(v0);
            for (int i = 0; i < v0AdjacentVerts.Count; ++i)
            {
                if (v0AdjacentVerts[i].UID == v1.UID)
                {
                    Console.WriteLine("WARNING! DCEL_Model.CreateLineseg_Join() was passed two verts that are already joined!!: " + v0.UID + "," + v1.UID);
                    return null;
                }
            }


            DCEL_Lineseg lineseg = segMan.Allocate();

            DCEL_Halfedge ab = edgeMan.Allocate();		// ab
            DCEL_Halfedge ba = edgeMan.Allocate();		// ba


            //
            // set edge-lineseg:
            //
            lineseg.halfedge = ab;


            //
            // set edge-edge:
            //
            ab.startvert = v0;
            ab.lineseg = lineseg;
            ab.twin = ba;
            ab.next = null;
            ab.prev = null;

            ba.startvert = v1;
            ba.lineseg = lineseg;
            ba.twin = ab;
            ba.next = null;
            ba.prev = null;




            //
            // connect up halfedge 'ab'
            //
            DCEL_Halfedge ab_conn_a = GetVertexHalfedge_ClosestCW(GetVertexPosition(v1), v0).twin;
            DCEL_Halfedge ab_conn_b = ab_conn_a.next;

            

            ab.prev = ab_conn_a;
            ab_conn_a.next = ab;
            
            ba.next = ab_conn_b;
            ab_conn_b.prev = ba;



            //
            // connect up reverse-halfedge 'ba':
            //
            DCEL_Halfedge ba_conn_a = GetVertexHalfedge_ClosestCW(GetVertexPosition(v0), v1).twin;
            DCEL_Halfedge ba_conn_next = ba_conn_a.next;
            


            ba.prev = ba_conn_a;
            ba_conn_a.next = ba;

            ab.next = ba_conn_next;
            ba_conn_next.prev = ab;



            //
            // mark data as stale
            //
            areGroupsAndContoursDirty = true;

            return lineseg;
        }




        /// <summary>
        /// inserts a new vertex into the model at the specified position,
        /// which must lie directly on an already-existing lineseg.
        /// the new vert takes the place of the old vert's halfedge.
        /// </summary>
        public DCEL_Vertex CreateVertexOnLineseg(double x0, double y0, DCEL_Lineseg oldSeg)
        {

            // get stuff
            DCEL_Halfedge A = oldSeg.halfedge;
            DCEL_Vertex B = A.startvert;

            // allocate new stuff
            DCEL_Vertex newVert = vertMan.Allocate();
            DCEL_Lineseg newSeg = segMan.Allocate();
            DCEL_Halfedge new_B = edgeMan.Allocate();
            DCEL_Halfedge new_A = edgeMan.Allocate();


            // set vertex
            vec2 newP = new vec2(x0, y0);
            newVert.pos.Copy(newP);
            // Overwritten below by new_A; this assignment has no lasting effect.
            newVert.halfedge = A;

            // set lineseg
            newSeg.halfedge = new_B;



            A.startvert = newVert;		// new meets old
            

            // update edge B
            new_B.startvert = B;
            // B's old outgoing halfedge A now starts at newVert, so B must be repointed or it
            // would reference an edge it no longer sources.
            B.halfedge = new_B;		        // grab a random edge leaving B
            new_B.lineseg = newSeg;

            // update edge new_A
            new_A.startvert = newVert;
            newVert.halfedge = new_A;
            new_A.lineseg = newSeg;

            // swap twin ptrs
            new_B.twin = new_A;
            new_A.twin = new_B;


            // fix prev ptrs
            new_B.prev = A.prev;
            A.prev.next = new_B;

            new_B.next = A;
            A.prev = new_B;

            // A.startvert was already changed to newVert, but A.twin still starts at the far end,
            // so A.twin.next is the old successor around the far vertex; new_A is spliced in there
            // before A.twin.next is overwritten.
            new_A.next = A.twin.next;       // careful with startvert-changed vs not-yet-changed copies . . .
            A.twin.next.prev = new_A;

            new_A.prev = A.twin;
            A.twin.next = new_A;



            // update properties
            CopyHalfedgeProperties(A, new_B);
            CopyHalfedgeProperties(A.twin, new_A);

            areGroupsAndContoursDirty = true;
            return newVert;
        }




        //     
        //                                 ^
        //                                 /
        //                                 
        //                                    CONSUMED -----------------------\
        //                                /                  ^                \
        // 	                             |                 /                   \
        //                          /        <---------------                    >
        //                        /                                                  \
        //       CONSUMER                       \                                     \
        //                                          \                                 \
        //                                           \                                 |
        //                      \                      \                               /
        // 						v                           \ / <---------------------/
        //
        private DCEL_Vertex CollapseVertexPair(DCEL_Vertex consumer, DCEL_Vertex consumed)
        {

            // Merge the consumed vert into the consumer vert:
            areGroupsAndContoursDirty = true;

            DCEL_Vertex A = consumer;
            DCEL_Vertex B = consumed;

            if (A.UID == B.UID)
            {
                Console.WriteLine("WARNING! DCEL_Model.CollapseVertexPair() was passed the same vert twice: " + A.UID + "," + B.UID);
                return null;
            }


            // 1. get rid of any edges that directly connect the two verts:
            List<DCEL_Halfedge> consumerEdges = GetVertexHalfedges(A);
            List<DCEL_Halfedge> consumedEdges = GetVertexHalfedges(B);

            for (int i = 0; i < consumerEdges.Count; ++i)
            {
                if (consumerEdges[i].twin.startvert.UID == B.UID)
                {
                    // Deleting the A-B segment may also delete A or B if either was degree one,
                    // which is why the counts taken before deletion decide which vertex survives.
                    DeleteLineseg(consumerEdges[i].lineseg);
                    if (consumerEdges.Count == 1 && consumedEdges.Count == 1)
                    {
                        // there's nothing but one lineseg left, which we just deleted !?!
                        return null;
                    }

                    if (consumerEdges.Count == 1)
                    {
                        // consumee has an edge left over that connects back to the consumer
                        return B;
                    }
                    if (consumedEdges.Count == 1)
                    {
                        // consumer has an edge left over that connects back to the consumee
                        return A;
                    }
                    // there shouldn't have been any other lines that connect these two verts
                    break;
                }
            }

            // the setup might have shifted because of our edge-deletion, so get a refreshed list:
            consumerEdges = GetVertexHalfedges(A);
            consumedEdges = GetVertexHalfedges(B);


            // 2. delete any edges that will be shared after we transfer edges 'moving up' the chain.
            // these might be colinear edges, or just edges that are very nearly colinear, or even
            // backtracking edges that retrace line segments that we've already visited.

            // doing this in a separate pass nicely avoids a bunch of edge cases that might
            // otherwise confuse the logic inside the eventual edge transferral loop in step 3
            List<DCEL_Lineseg> edgesToDelete = new List<DCEL_Lineseg>();
            for (int i = 0; i < consumerEdges.Count; ++i)
            {
                for (int j = 0; j < consumedEdges.Count; ++j)
                {
                    // Two edges from A and B that reach the same third vertex would become
                    // parallel duplicates after the merge, so one of each pair is removed
                    // beforehand.
                    if (consumerEdges[i].twin.startvert.UID == consumedEdges[j].twin.startvert.UID)
                    {
                        // we found a companion edge

                        // first choose the reference edge that is pointing consumer->consumed

                        vec2 consumerEdgeDir = GetHalfedgeVector(consumerEdges[i]).Perp();
                        vec2 dirVec = GetVertexPosition(A).To(GetVertexPosition(B));

                        double dirDot = consumerEdgeDir.Dot(dirVec);

                        DCEL_Halfedge e0 = null;
                        DCEL_Halfedge e1 = null;

                        if (dirDot > 0.0)
                        {
                            e0 = consumerEdges[i];
                            e1 = consumedEdges[j];
                        }
                        else
                        {
                            e0 = consumerEdges[i].twin;
                            e1 = consumedEdges[j].twin;
                        }

                        // then transfer its properties onto all edges in the soon-to-be-deleted companion edge
                        CopyHalfedgeProperties(e1, e0);


                        // then mark the lineseg for deletion
                        edgesToDelete.Add(consumedEdges[j].lineseg);		// we choose [j] so that the logic below remains clean
                    }
                }
            }
            // now go ahead and delete all the edges that we just marked:
            for (int i = 0; i < edgesToDelete.Count; ++i)
            {
                DeleteLineseg(edgesToDelete[i]);
            }

            // the setup might have shifted because of our edge-deletion, so get a refreshed list:
            if (consumedEdges.Count == edgesToDelete.Count)
            {
                // there are no edges left that belong to the consumed vert,
                // so there's no need to do any more book-keeping.
                return A;
            }
            consumedEdges = GetVertexHalfedges(B);

            // 3. run around consumed vert's hub, transferring each outgoing edge to be sourced by the consumer vert:
            for (int i = 0; i < consumedEdges.Count; ++i)
            {
                DCEL_Halfedge thisHalfedge = consumedEdges[i];
                // Each edge is re-homed before its splice, so later iterations see it in A's fan
                // when searching for the clockwise neighbour.
                thisHalfedge.startvert = A;


                // find the closest consumer edge, and set up the new ordering of our outgoing edges:

                DCEL_Halfedge ihead_prevSeg = GetVertexHalfedge_ClosestCW(thisHalfedge.twin.startvert.pos, A).twin;
                DCEL_Halfedge ihead_nextSeg = ihead_prevSeg.next;

                thisHalfedge.prev = ihead_prevSeg;
                ihead_prevSeg.next = thisHalfedge;

                thisHalfedge.twin.next = ihead_nextSeg;
                ihead_nextSeg.prev = thisHalfedge.twin;
            }

            // all edges that were previously sourced by the consumed vert
            // are now sourced by the consumer. so we're free to let the consumed
            // vert retire out of service gracefully:
            DeleteVertexNicely(B);

            return A;
        }







        /// <summary>
        /// The simplest case of dual graph splitting:
        /// dual vert is of degree one, just insert a new vert on the clockwise side of the halfedge
        /// </summary>
        private DCEL_Vertex SplitVertexAtHalfedge(double newX, double newY, DCEL_Halfedge h)
        {
            // A degree-one vertex has nothing to split from; the check also stops the edge's tip
            // loop from being detached.
            if (IsVertexDegreeOne(h.startvert))
            {
                Console.WriteLine("WARNING! DCEL_Model.SplitVertexAtHalfedge() was passed a degree-1 vert: " + h.startvert.UID);
                return null;		// so we don't have to deal with forking edge trees downstream
            }


            // Removes h from its old vertex's fan while h.startvert is still set, then moves h
            // onto the new vertex as a dangling tip with prev = twin.
            DisconnectHalfedgeLineseg(h);

            DCEL_Vertex newGuy = vertMan.Allocate();

            vec2 newP = new vec2(newX, newY);
            newGuy.pos.Copy(newP);
            newGuy.halfedge = h;

            h.startvert = newGuy;

            h.prev = h.twin;
            h.twin.next = h;



            // ready for the 'reconnection' step
            //
            areGroupsAndContoursDirty = true;
            return newGuy;
        }






        //
        // 
        // object deletion
        //
        //
        public void DeleteLineseg(DCEL_Lineseg seg)
        {
            DCEL_Halfedge h0 = seg.halfedge;
            DCEL_Halfedge h1 = seg.halfedge.twin;


            // if the reference edge for the parent Group or Contour is about to
            // be deleted, then we have to pick a new reference edge. ideally this
            // will occur while we're standing on the edge that we're getting ready
            // to delete, but if the edge is interior to the Group or Contour then we'll
            // have to walk around the periphery until we find a suitable reference edge
            DeleteLinesegHelper_FixReferenceEdge(h0);
            DeleteLinesegHelper_FixReferenceEdge(h1);


            // A degree-one endpoint is removed together with the segment; otherwise only the
            // halfedge is unlinked from the fan. Both endpoints degree one deletes both vertices.
            DeleteLinesegHelper_ProcessEndpoint(h0);
            DeleteLinesegHelper_ProcessEndpoint(h1);

            // Deallocation comes last since both helpers read h0, h1 and their links.
            segMan.Deallocate(seg);
            edgeMan.Deallocate(h0);
            edgeMan.Deallocate(h1);

            areGroupsAndContoursDirty = true;
        }



        private void DeleteLinesegHelper_ProcessEndpoint(DCEL_Halfedge h)
        {
            if (IsVertexDegreeOne(h.startvert))
            {
                DeleteVertexNicely(h.startvert);
            }
            else
            {
                DisconnectHalfedgeLineseg(h);
            }
        }





        private void DeleteLinesegHelper_FixReferenceEdge(DCEL_Halfedge h)
        {
            List<DCEL_Contour> contourList = contourMan.GetObjectList();
            for (int i = 0; i < contourList.Count; ++i)
            {
                DCEL_Contour theContour = contourList[i];
                // Searches the face loop from h.next for another halfedge with the same contourID,
                // skipping h and its twin. If none exists, the contour is removed and the method
                // returns, so any later contour referencing h is not checked.
                if (theContour.referenceEdge.UID == h.UID)
                {
                    bool foundNewRefEdge = false;


                    DCEL_Halfedge startEdge = h.next;
                    DCEL_Halfedge curEdge = startEdge;
                    do
                    {

                        if (curEdge.contourID == theContour.referenceEdge.contourID &&
                            curEdge.UID != h.UID &&
                            curEdge.UID != h.twin.UID)
                        {
                            theContour.referenceEdge = curEdge;
                            foundNewRefEdge = true;
                            break;
                        }

                        curEdge = curEdge.next;

                    } while (curEdge.UID != startEdge.UID);


                    if (!foundNewRefEdge)
                    {
                        // we couldn't come up with any valid new reference edge,
                        // which tells us that we have a degenerate edge case where
                        // the representative contour is actually being deleted entirely.
                        contourMan.Deallocate(theContour);
                        return;
                    }
                }
            }
        }



        private void DisconnectHalfedgeLineseg(DCEL_Halfedge h)
        {

            // the deletion of this vert is supposed to be handled like the 
            // deletion of a lineseg, so don't call this function directly for 
            // the deletion of a vert of degree 1
            if (IsVertexDegreeOne(h.startvert))
            {
                Console.WriteLine("WARNING! DCEL_Model.DetachHalfedge() was passed a degree-1 vert!: " + h.startvert.UID);
                return;
            }

            // Joins the edge arriving before h to the edge after h's twin, closing the gap left in
            // the start vertex's fan. The vertex's halfedge is moved to that neighbour so it never
            // references the detached edge.
            h.prev.next = h.twin.next;
            h.twin.next.prev = h.prev;
            h.startvert.halfedge = h.twin.next;

            // h.next and h.twin.prev stay set; the caller either reattaches h or deallocates it.
            h.prev = null;
            h.twin.next = null;
            h.startvert = null;

        }



        private void DeleteVertexNicely(DCEL_Vertex v)
        {

            // if the designated reference vert for a given group is being destroyed,
            // we have to elect a new reference vert in its place . . . but only if it exists!
            List<DCEL_Group> groupList = groupMan.GetObjectList();
            for (int i = 0; i < groupList.Count; ++i)
            {
                DCEL_Group theGroup = groupList[i];

                // The search compares groupID on the current reference vertex, so it must run
                // before the reference is replaced. Only the first matching group is handled when
                // a group is emptied, because the loop then breaks.
                if (theGroup.referenceVert.UID == v.UID)
                {
                    // this group's reference vert is about to be destroyed, so
                    // we have to elect a replacement ASAP:


                    List<DCEL_Vertex> vertList = vertMan.GetObjectList();
                    bool foundNewRefVert = false;

                    for (int j = 0; j < vertList.Count; ++j)
                    {
                        DCEL_Vertex curVert = vertList[j];

                        if (curVert.groupID == theGroup.referenceVert.groupID &&
                            curVert.UID != theGroup.referenceVert.UID)
                        {
                            theGroup.referenceVert = curVert;
                            foundNewRefVert = true;
                            break;
                        }
                    }

                    if (!foundNewRefVert)
                    {
                        // we didn't find any other new reference verts,
                        // which means this group is entirely empty now
                        groupMan.Deallocate(theGroup);
                        break;
                    }
                }
            }

            vertMan.Deallocate(v);
            areGroupsAndContoursDirty = true;
        }







        private void CopyHalfedgeProperties(DCEL_Halfedge sourceEdge, DCEL_Halfedge destEdge)
        {
            // Only thickness is copied; other halfedge fields are left as they are.
            destEdge.thickness = sourceEdge.thickness;
        }



        //
        // 
        // highly user-specific editing tools:
        //
        //




        public DCEL_Vertex MoveVerts_DEBUG_GetClosestVert(vec2 pos)
        {
            List<DCEL_Vertex> vertList = vertMan.GetObjectList();
            // Throws if the model has no vertices.
            DCEL_Vertex retGuy = vertList[0];
            double closestDistSq = pos.To(retGuy.pos).LenSq();
            for (int i = 1; i < vertList.Count; ++i)
            {
                double thisDistSq = pos.To(vertList[i].pos).LenSq();
                if (thisDistSq < closestDistSq)
                {
                    retGuy = vertList[i];
                    closestDistSq = thisDistSq;
                }
            }
            return retGuy;
        }


        // moveVerts helper subroutines:

        public List<vec2> MoveVerts_GetVertexPositions(List<DCEL_Vertex> vertList)
        {
            List<vec2> ret = new List<vec2>();
            for (int i = 0; i < vertList.Count; ++i)
            {
                // Clones so the caller holds snapshots that later moves cannot change, letting
                // animations restore from the same base positions.
                ret.Add(vertList[i].pos.Clone());
            }
            return ret;
        }


        // some gui controls are animated, so we need versions that update positions 
        // in a repeatable, non-rigid manner:

        public void MoveVerts_SetVertexPositions_NonRigid(List<DCEL_Vertex> vertList, List<vec2> posList)
        {

            // update positions
            for (int i = 0; i < vertList.Count; ++i)
            {
                // Expects posList to be at least as long as vertList; positions are assigned by
                // index.
                vertList[i].pos.Copy(posList[i]);
            }

            // update topology
            List<DCEL_Vertex> allVertList = vertMan.GetObjectList();
            for (int i = 0; i < allVertList.Count; ++i)
            {
                UpdateVertexTopology(allVertList[i]);
            }

            areGroupsAndContoursDirty = true;
        }

        public void MoveVerts_TranslateVertexPositions(List<DCEL_Vertex> vertList, vec2 v)
        {

            for (int i = 0; i < vertList.Count; ++i)
            {
                vertList[i].pos.x += v.x;
                vertList[i].pos.y += v.y;
            }

            List<DCEL_Vertex> allVertList = vertMan.GetObjectList();
            for (int i = 0; i < allVertList.Count; ++i)
            {
                UpdateVertexTopology(allVertList[i]);
            }

            areGroupsAndContoursDirty = true;
        }


        public void MoveVerts_RotateVertexPositions(List<DCEL_Vertex> vertList, vec2 pivot, double degrees)
        {
            double radians = mathutils.DegToRad(degrees);
            mat22 rotMat = mat22.BuildRotMatrix(radians);

            for (int i = 0; i < vertList.Count; ++i)
            {
                // Rotates each point about pivot: p' = pivot + R(p - pivot). Example: pivot (0,0),
                // point (1,0), 90 degrees gives (0,1). The position object is replaced, not
                // mutated.
                vertList[i].pos = pivot.Plus( rotMat.RotToGlobal(pivot.To(vertList[i].pos)) );
            }

            List<DCEL_Vertex> allVertList = vertMan.GetObjectList();
            for (int i = 0; i < allVertList.Count; ++i)
            {
                UpdateVertexTopology(allVertList[i]);
            }

            areGroupsAndContoursDirty = true;
        }




        private void UpdateVertexTopology(DCEL_Vertex vert)
        {

            // fix up the book-keeping that we're trying to phase out . . .
            List<DCEL_Halfedge> fan = GetVertexHalfedges(vert);
            // With one or two edges every order around the vertex is the same cyclic order, so no
            // re-sort is needed.
            if (fan.Count < 3)
            {
                return;
            }

            List<int> ringIndices = new List<int>();
            List<double> angles = new List<double>();


            // make a list of edges sorted CCW
            for (int i = 0; i < fan.Count; ++i)
            {

                DCEL_Halfedge e = fan[i];

                // clean up these temp ptrs
                e.prev = null;
                e.twin.next = null;

                // collect data for sort
                vec2 v = GetHalfedgeVector(e);
                // Angles are wrapped to a positive range so sorting by value gives a consistent
                // counterclockwise order starting at the same axis.
                angles.Add(mathutils.WrapAngle_Pos(Math.Atan2(v.y, v.x)));
                ringIndices.Add(i);
            }



            // bubble sort
            int limit = ringIndices.Count;
            bool changesMade = false;
            do
            {
                changesMade = false;
                // Each pass moves the largest remaining angle to the end, so the scanned range
                // shrinks by one.
                limit--;
                for (int i = 0; i < limit; ++i)
                {
                    if (angles[i] > angles[i + 1])
                    {
                        // bubble up!
                        double theta = angles[i];
                        angles[i] = angles[i + 1];
                        angles[i + 1] = theta;

                        int idx = ringIndices[i];
                        ringIndices[i] = ringIndices[i + 1];
                        ringIndices[i + 1] = idx;

                        changesMade = true;
                    }
                }
            } while (changesMade);


            // rebuild temporary edge list book-keeping
            for (int i = 0; i < ringIndices.Count; ++i)
            {
                DCEL_Halfedge e0 = fan[ringIndices[i]];
                // Wraps with modulo so the last edge links back to the first, closing the ring.
                // The edge after e0 counterclockwise, arriving via e1.twin, becomes e0's prev.
                DCEL_Halfedge e1 = fan[ringIndices[(i + 1) % ringIndices.Count]];

                e0.prev = e1.twin;
                e1.twin.next = e0;
            }
        }






        //
        //
        //  queries (hide DCEL details as much as possible behind hash table structure)
        //
        //


        public List<DCEL_Vertex> TEMP_GetNearbyVerts(vec2 queryPos, double queryRadius)
        {
            // Ignores the query and returns every vertex.
            return vertMan.GetObjectList();
        }

        public List<DCEL_Lineseg> TEMP_GetNearbySegs(vec2 queryPos, double queryRadius)
        {
            return segMan.GetObjectList();
        }




        //
        //
        //  ENDCAP DEFINITIONS
        //
        //


        private void TEMP_GenerateEndcapDefinitions()
        {

            // endcapID = 0
            {
                // Regular templates appear to lie in a unit frame with end points at (x,0) and
                // (x,1). List order sets endcapID, so inserting or reordering entries changes
                // which cap existing vertices use.
                List<vec2> blockVertList = new List<vec2>();
                blockVertList.Add(new vec2(0.0, 0.0));
                blockVertList.Add(new vec2(0.0, 1.0));


                Endcap_Regular endcap = new Endcap_Regular(blockVertList);
                endcapList.Add(endcap);
            }

            // endcapID = 1
            {
                List<vec2> chevronVertList = new List<vec2>();
                chevronVertList.Add(new vec2(0.0, 0.0));
                chevronVertList.Add(new vec2(0.5, 0.5));
                chevronVertList.Add(new vec2(0.0, 1.0));

                Endcap_Regular endcap = new Endcap_Regular(chevronVertList);
                endcapList.Add(endcap);
            }

            // endcapID = 2
            {
                List<vec2> crownVertList = new List<vec2>();
                crownVertList.Add(new vec2(0.0, 0.0));
                crownVertList.Add(new vec2(0.325, 0.5));
                crownVertList.Add(new vec2(0.0, 1.0));

                Endcap_Regular endcap = new Endcap_Regular(crownVertList);
                endcapList.Add(endcap);
            }

            // endcapID = 3
            {
                List<vec2> thinCrownVertList = new List<vec2>();
                thinCrownVertList.Add(new vec2(0.0, 0.0));
                thinCrownVertList.Add(new vec2(0.2, 0.5));
                thinCrownVertList.Add(new vec2(0.0, 1.0));

                Endcap_Regular endcap = new Endcap_Regular(thinCrownVertList);
                endcapList.Add(endcap);
            }

            // endcapID = 4
            {
                List<vec2> barbelVertList = new List<vec2>();
                barbelVertList.Add(new vec2(0.0, 0.0));
                barbelVertList.Add(new vec2(0.43, 0.25));
                barbelVertList.Add(new vec2(0.43, 0.75));
                barbelVertList.Add(new vec2(0.0, 1.0));

                Endcap_Regular endcap = new Endcap_Regular(barbelVertList);
                endcapList.Add(endcap);
            }

            // endcapID = 5
            {
                List<vec2> crossbarVertList = new List<vec2>();
                crossbarVertList.Add(new vec2(0.0, 0.0));
                crossbarVertList.Add(new vec2(0.3, 0.3));
                crossbarVertList.Add(new vec2(0.3, 0.7));
                crossbarVertList.Add(new vec2(0.0, 1.0));

                Endcap_Regular endcap = new Endcap_Regular(crossbarVertList);
                endcapList.Add(endcap);
            }

            // endcapID = 6
            {
                List<vec2> thinCrossbarVertList = new List<vec2>();
                thinCrossbarVertList.Add(new vec2(0.0, 0.0));
                thinCrossbarVertList.Add(new vec2(0.2, 0.3));
                thinCrossbarVertList.Add(new vec2(0.2, 0.7));
                thinCrossbarVertList.Add(new vec2(0.0, 1.0));

                Endcap_Regular endcap = new Endcap_Regular(thinCrossbarVertList);
                endcapList.Add(endcap);
            }

            // endcapID = 7
            {
                List<vec2> horseshoeVertList = new List<vec2>();
                horseshoeVertList.Add(new vec2(0.0, 0.0));
                horseshoeVertList.Add(new vec2(0.35, 0.15));
                horseshoeVertList.Add(new vec2(0.5, 0.5));
                horseshoeVertList.Add(new vec2(0.35, 0.85));
                horseshoeVertList.Add(new vec2(0.0, 1.0));

                Endcap_Regular endcap = new Endcap_Regular(horseshoeVertList);
                endcapList.Add(endcap);
            }

            // endcapID = 8
            {
                List<vec2> centipedeVertList = new List<vec2>();
                centipedeVertList.Add(new vec2(0.0, 0.0));
                centipedeVertList.Add(new vec2(0.3, 0.1));
                centipedeVertList.Add(new vec2(0.48, 0.35));
                centipedeVertList.Add(new vec2(0.48, 0.65));
                centipedeVertList.Add(new vec2(0.3, 0.9));
                centipedeVertList.Add(new vec2(0.0, 1.0));

                Endcap_Regular endcap = new Endcap_Regular(centipedeVertList);
                endcapList.Add(endcap);
            }

            // endcapID = 9
            {
                List<vec2> notchVertList = new List<vec2>();
                notchVertList.Add(new vec2(0.0, 0.0));
                notchVertList.Add(new vec2(0.5, 0.5));
                notchVertList.Add(new vec2(0.5, 1.0));

                Endcap_Regular endcap = new Endcap_Regular(notchVertList);
                endcapList.Add(endcap);
            }

            // endcapID = 10
            {
                List<vec2> thinNotchVertList = new List<vec2>();
                thinNotchVertList.Add(new vec2(0.0, 0.0));
                thinNotchVertList.Add(new vec2(0.25, 0.5));
                thinNotchVertList.Add(new vec2(0.25, 1.0));

                Endcap_Regular endcap = new Endcap_Regular(thinNotchVertList);
                endcapList.Add(endcap);
            }

            // endcapID = 11
            {
                List<vec2> antiNotchVertList = new List<vec2>();
                antiNotchVertList.Add(new vec2(0.5, 0.0));
                antiNotchVertList.Add(new vec2(0.5, 0.5));
                antiNotchVertList.Add(new vec2(0.0, 1.0));

                Endcap_Regular endcap = new Endcap_Regular(antiNotchVertList);
                endcapList.Add(endcap);
            }

            // endcapID = 12
            {
                List<vec2> thinAntiNotchVertList = new List<vec2>();
                thinAntiNotchVertList.Add(new vec2(0.25, 0.0));
                thinAntiNotchVertList.Add(new vec2(0.25, 0.5));
                thinAntiNotchVertList.Add(new vec2(0.0, 1.0));

                Endcap_Regular endcap = new Endcap_Regular(thinAntiNotchVertList);
                endcapList.Add(endcap);
            }

        



            //
            // SWEPT TEMPLATES:
            //
            // endcapID = (the next available integer)
            {
                List<vec2> squareVerts = new List<vec2>();
                squareVerts.Add(new vec2(1.0, -1.0));
                squareVerts.Add(new vec2(-1.0, -1.0));
                squareVerts.Add(new vec2(-1.0, 1.0));
                squareVerts.Add(new vec2(1.0, 1.0));

                Endcap_Swept endcap = new Endcap_Swept(squareVerts);
                endcapList.Add(endcap);
            }

            // endcapID = (the next available integer)
            {
                List<vec2> hexagonVertList = new List<vec2>();

                hexagonVertList.Add(new vec2(1.0, 0.0));
                hexagonVertList.Add(new vec2(0.5, -0.87));
                hexagonVertList.Add(new vec2(-0.5, -0.87));

                hexagonVertList.Add(new vec2(-1.0, 0.0));
                hexagonVertList.Add(new vec2(-0.5, 0.87));
                hexagonVertList.Add(new vec2(0.5, 0.87));

                Endcap_Swept endcap = new Endcap_Swept(hexagonVertList);
                endcapList.Add(endcap);
            }
            // endcapID = (the next available integer)
            {
                List<vec2> octagonVertList = new List<vec2>();

                octagonVertList.Add(new vec2(0.92, -0.38));
                octagonVertList.Add(new vec2(0.38, -0.92));
                octagonVertList.Add(new vec2(-0.38, -0.92));
                octagonVertList.Add(new vec2(-0.92, -0.38));

                octagonVertList.Add(new vec2(-0.92, 0.38));
                octagonVertList.Add(new vec2(-0.38, 0.92));
                octagonVertList.Add(new vec2(0.38, 0.92));
                octagonVertList.Add(new vec2(0.92, 0.38));

                Endcap_Swept endcap = new Endcap_Swept(octagonVertList);
                endcapList.Add(endcap);
            }






            // this one is not auto-generated, so it has to be added in manually
            endcapList.Add(new Endcap_Aligned());
        }








        private Endcap LookupEndcap(DCEL_Vertex vert)
        {
            // Uses non-short-circuit | but both operands are plain comparisons. An out-of-range ID
            // is reset to 0 in the vertex itself, so the warning is printed only once per vertex.
            if (vert.endcapID < 0 | vert.endcapID >= endcapList.Count)
            {
                Console.WriteLine("WARNING! DCEL_Model.GetParametricEndcapGeometry() found a vert with an out-of-bounds endcapID: " + vert.endcapID + " .. " + endcapList.Count);
                vert.endcapID = 0;
            }

            return endcapList[vert.endcapID];
        }







        public void SanitizeModel(SimpleRenderer rend, bool showDebugMessages)
        {

            vvTestCount = 0;
            vsTestCount = 0;
            ssTestCount = 0;


            // Search radius is just over two minimum thicknesses: with the default 4.0 this gives
            // 8.1.
            double r = minEdgeThickness * 2.0 + 0.1;


            SanitizeSelfIntersections_AllGroups(r, showDebugMessages);

            // Draws the counters from this pass only, since they were reset at the top.
            rend.SetStyle(1.0, 0, 0, 0, 1.0);
            rend.DrawString(10.0, 510.0, "vv: " + vvTestCount);
            rend.DrawString(10.0, 530.0, "vs: " + vsTestCount);
            rend.DrawString(10.0, 550.0, "ss: " + ssTestCount);


            
            // Groups and contours are rebuilt after the intersection cleanup so contour rules run
            // on the repaired topology.
            UpdateGroupsAndContours();
            SanitizeModel_EnforceContourRules();


            



            // Marked dirty again because the contour rules may have edited the graph after the
            // rebuild.
            areGroupsAndContoursDirty = true;
        }



        private void SanitizeSelfIntersections_AllGroups(double r, bool showDebugMessages)
        {
            List<DCEL_Group> groupList = groupMan.GetObjectList();
            for (int i = 0; i < groupList.Count; ++i)
            {
                List<DCEL_Vertex> vertList = GetGroupVerts(groupList[i]);
                List<DCEL_Lineseg> segList = GetGroupSegs(groupList[i]);

                SanitizeSelfIntersections(vertList, segList, r, showDebugMessages);
            }
        }

    }
}
