using System;
using System.Collections.Generic;
using System.Linq;
using TestApp.math;
using TestApp.editor.ExportedData;


namespace TestApp.editor.DCEL
{
    //Class representing the doubly-connected edge list
    public partial class DCEL_Model
    {
        //-- Geometry Generation --
        private void GenerateAllContourGeometry(List<ExportedGeometryContour> exportedContourList, List<ExportedGeometryGroup_Base> groupList)
        {
            // Squared once so distance checks can compare LenSq() without a square root.
            double coincidentContourPointDistanceThresholdSq = coincidentContourPointDistanceThreshold * coincidentContourPointDistanceThreshold;

            List<DCEL_Vertex> vertList = vertMan.GetObjectList();
            List<DCEL_Contour> contourList = contourMan.GetObjectList();

            // Groups are processed in component order, so groupList must hold at least
            // numComponents entries indexed by component ID.
            for (int c = 0; c < numComponents; c++)
            {
                ExportedGeometryGroup_Base group = groupList[c];
                List<vec2> groupPointList = group.pointList;
                // Each group records a contiguous range of exportedContourList; numContours is
                // derived from the count change after the loop.
                group.startingContourIndex = exportedContourList.Count;

                //Add all vertices in the component to the group's starting index
                for (int i = 0; i < vertList.Count; i++)
                {
                    DCEL_Vertex vert = vertList[i];
                    if (vert.groupID == c)
                    {
                        vert.pointIndex = groupPointList.Count;
                        groupPointList.Add(vert.pos.Clone());
                    }
                }

                //Foreach contour (in the component) --
                for (int i = 0; i < contourList.Count; i++)
                {
                    DCEL_Contour contour = contourList[i];
                    DCEL_Halfedge contourEdge = contour.referenceEdge;

                    // A contour belongs to the group of its reference edge's start vertex;
                    // contours of other groups are skipped in this pass.
                    if (contourEdge.startvert.groupID == c)
                    {
                        // Contour points are stored contiguously after the vertex points, as the
                        // range [startingIndex, startingIndex + numPoints).
                        contour.startingIndex = groupPointList.Count;
                        contour.numPoints = 0;

                        DCEL_Halfedge start = contourEdge;
                        DCEL_Halfedge e = start;
                        do
                        {
                            if (e.solver_thickness < minEdgeThickness)
                            {
                                Console.WriteLine("WARNING! DCEL_Model.GenerateAllContourGeometry() found an overly-thin edge!: " + e.UID + " .. " + e.solver_thickness + "," + minEdgeThickness);
                            }

                            //Add geometry
                            List<vec2> ptList = null;
                            if (contour.contourType == ContourType.regular)
                            {
                                //Regular contour
                                ptList = GenerateAllContourGeometryHelper_GenerateHalfedgeContourPoints_Regular(e);
                                // An empty list here means the joint helper bailed out, for
                                // example on a parallel joint.
                                if (ptList.Count == 0)
                                {
                                    Console.WriteLine("WARNING! DCEL_Model.GenerateAllContourGeometry() found an edge without generated geometry!: " + e.UID);
                                }
                                else if (ptList.Count == 2)
                                {
                                    vec2 a = ptList[0];
                                    vec2 b = ptList[1];
                                    vec2 ab = a.To(b);
                                    if (ab.LenSq() < coincidentContourPointDistanceThresholdSq)
                                    {
                                        //eliminate the second point
                                        ptList.RemoveAt(1);
                                    }
                                    else
                                    {
                                        //keep both
                                    }
                                }

                                //Add and eliminate duplicate points
                                int numCoincidentPoints = 0;
                                // Record where this edge's points start relative to the contour,
                                // before coincident-point trimming adjusts it.
                                e.firstContourPointIndex = contour.numPoints;
#region addRemoveLogic
                                // Trimming only applies once the contour already has points; the
                                // first edge's points are always kept.
                                if (contour.numPoints > 0 && ptList.Count > 0)
                                {
                                    //Check if the contour already has geometry
                                    //Remove the first point if it's coincident
                                    vec2 p = groupPointList[groupPointList.Count - 1]; //the last contour point
                                    vec2 first = ptList[0];
                                    vec2 pFirst = p.To(first);
                                    // The new edge's first point duplicates the previous edge's
                                    // last point, so it is dropped; the count is kept in
                                    // numCoincidentPoints so fills still link through the shared
                                    // point.
                                    if (pFirst.LenSq() < coincidentContourPointDistanceThresholdSq)
                                    {
                                        ptList.RemoveAt(0);
                                        // We have removed points at the beginning of ptList that used to hang off
                                        // the beginning of e, so make sure the first contour point remains the
                                        // first point in the new ptList.
                                        e.firstContourPointIndex -= 1;
                                        numCoincidentPoints += 1;
                                    }
                                }
                                if (contour.numPoints > 0 && ptList.Count > 0)
                                {
                                    //If the contour already has geometry, and the new geometry segment isn't empty
                                    //then check if we should remove the last point
                                    //Remove the last point if it's coincident
                                    vec2 p = groupPointList[contour.startingIndex]; //the first contour point
                                    vec2 last = ptList[ptList.Count - 1];
                                    vec2 pLast = p.To(last);
                                    if (pLast.LenSq() < coincidentContourPointDistanceThresholdSq)
                                    {
                                        ptList.RemoveAt(ptList.Count - 1);
                                        // Only when nothing was trimmed at the front and nothing
                                        // is left does the index reset to zero, because the
                                        // remaining point is the contour's first point.
                                        if (ptList.Count == 0 && numCoincidentPoints == 0)
                                        {
                                            // If we are certain this was the first non-coincident point in this contour,
                                            // we want the firstContourPointIndex to stay at zero.
                                            e.firstContourPointIndex = 0;
                                        }
                                        numCoincidentPoints += 1;
                                    }
                                }
                                // Counts include trimmed points: the fills index through the
                                // shared points, wrapping modulo the contour's numPoints.
                                e.numContourPoints = numCoincidentPoints + ptList.Count;
                                // Zero means no point was generated for this joint; the edge still
                                // stays in the loop.
                                if (e.numContourPoints == 0)
                                {
                                    Console.WriteLine("WARNING! DCEL_Model.GenerateAllContourGeometry() found a point-less joint: " + e.UID + "," + e.numContourPoints);
                                }
#endregion
                            }
                            else
                            {
                                // Filled contour
                                ptList = GenerateAllContourGeometryHelper_GenerateHalfedgeContourPoints_Filled(e);
                                // Filled contours skip coincidence trimming, so every generated
                                // point is added and counted.
                                e.firstContourPointIndex = contour.numPoints;
                                e.numContourPoints = ptList.Count;
                            }
                            for (int j = 0; j < ptList.Count; j++)
                            {
                                groupPointList.Add(ptList[j]);
                            }
                            contour.numPoints += ptList.Count;

                            //Next edge
                            e = e.next;
                        } while (e.UID != start.UID);

                        //Add the generated contour
                        int windingDir = 0;
                        if (contour.contourType == ContourType.filled)
                        {
                            windingDir = 1;
                        }
                        else if (contour.contourType == ContourType.border)
                        {
                            windingDir = -1;
                        }
                        contour.exportedContourIndex = exportedContourList.Count;
                        ExportedGeometryContour exportedContour = new ExportedGeometryContour(contour.startingIndex, contour.numPoints, windingDir);
                        exportedContourList.Add(exportedContour);
                    }
                }

                //Finished adding contours to the exported component struct
                group.numContours = exportedContourList.Count - group.startingContourIndex;
            }
        }

        /// <summary>
        /// Builds the outline points at the joint where prevEdge meets edge, at edge's start
        /// position p1. The shape depends on the joint type, and the list can be empty.
        /// </summary>
        private List<vec2> GenerateAllContourGeometryHelper_GenerateHalfedgeContourPoints_Regular(DCEL_Halfedge edge)
        {
            //Generates the point geometry part of a contour
            DCEL_Halfedge prevEdge = edge.prev;
            DCEL_Halfedge ourEdge = edge;

            vec2 p0 = GetHalfedgeStartPos(prevEdge);
            vec2 p1 = GetHalfedgeStartPos(ourEdge);

            /*
             * So that we don't have to do too much math
             * We do something unintuitive: we make the thickness adjust the points along the normals
             */

            //First let's calculate the normal vectors (note it's just a perp, no need to check for 0-length edges)
            vec2 ourOrigEdgeDir = prevEdge.solver_edgedir;
            vec2 nextOrigEdgeDir = ourEdge.solver_edgedir;
            vec2 ourNorm = ourOrigEdgeDir.Perp();
            vec2 nextNorm = nextOrigEdgeDir.Perp();
            double t0 = prevEdge.solver_thickness;
            double t1 = ourEdge.solver_thickness;
            // The offset of the joint position along the outgoing edge's normal, scaled by its
            // thickness; several branches build on it.
            vec2 basicMiter = new vec2(p1.x + t1*nextNorm.x, p1.y + t1*nextNorm.y);

            //Allocate the coincidence points
            List<vec2> res = new List<vec2>();

            if (ourEdge.solver_jointtype == HalfedgeJointType.colinear)
            {
                //theoretically, t0 == t1, since we ensured beforehand that all thicknesses >= threshold 
                //and this is a joint where 2 Lineseg edges join each other.
                //Due to floating-point error we may get cases where t0 != t1 but they are still considered to be colinear..
                double thicknessDiff = t0 - t1;
                // Thicknesses more than 0.1 apart are only reported; the point still uses t1.
                if (Math.Abs(thicknessDiff) > 0.1)
                {
                    Console.WriteLine("WARNING! DCEL_Model.GenerateAllContourGeometryHelper_GenerateHalfedgeContourPoints() found a fucked-up colinear joint: " + edge.UID + " .. " + t0 + "," + t1);
                }

                //Actually, they just compute the same basic miter anyway
                //But the thicknesses will be different
                vec2 basicMiter2 = new vec2(p1.x + t1*nextNorm.x, p1.y + t1*nextNorm.y);
                res.Add(basicMiter2);
            }
            else if (ourEdge.solver_jointtype == HalfedgeJointType.endcap)
            {
                //Get the endcap based on endcap ID
                //Pass in our edge, use the edge's own parameters to determine how to generate the geometry
                Endcap endcap = LookupEndcap(GetHalfedgeStartVert(ourEdge));
                endcap.GenerateAndAddGeometry(ourEdge, res);
            }
            else if (ourEdge.solver_jointtype == HalfedgeJointType.thickness_bevel || ourEdge.solver_jointtype == HalfedgeJointType.concave_bevel)
            {
                //2 full parametric bevels
                double t = ourEdge.solver_bevelT*prevEdge.solver_edgelen;
                double s = ourEdge.solver_bevelS*ourEdge.solver_edgelen;
                vec2 a = new vec2(p1.x + t0*ourNorm.x - t*ourOrigEdgeDir.x, p1.y + t0*ourNorm.y - t*ourOrigEdgeDir.y);
                vec2 b = new vec2(p1.x + t1*nextNorm.x + s*nextOrigEdgeDir.x, p1.y + t1*nextNorm.y + s*nextOrigEdgeDir.y);
                res.Add(a);
                res.Add(b);
            }
            else
            {
                // This is the cross product of the two directions; near zero means the edges are
                // parallel and no miter intersection exists.
                double parallelDiag = ourOrigEdgeDir.Dot(nextOrigEdgeDir.Perp());
                if (Math.Abs(parallelDiag) < 1e-06)
                {
                    Console.WriteLine("WARNING!! DCEL_Model.GenerateAllContourGeometryHelper_GenerateHalfedgeContourPoints() hit an unhandled parallel joint (prev)!: " + parallelDiag + "," + edge.UID);
                    return res;
                }

                //Other cases (2+ bevels, half-parametric bevels)
                vec2 offsetPointA = new vec2(p0.x + t0*ourNorm.x, p0.y + t0*ourNorm.y); //might be used below
                vec2 ab = offsetPointA.To(basicMiter);
                // Distance along the outgoing direction from basicMiter to where the incoming
                // offset line crosses it, so basicMiter + lineLengthA * dir is the true miter
                // point.
                double lineLengthA = ab.Dot(ourOrigEdgeDir.Perp()) / parallelDiag;

                if (ourEdge.solver_jointtype == HalfedgeJointType.convex_bevel)
                {
                    //Extra geometry (convex), using parametric extension of the miter corner

                    //Say that we want to shoot a point out of the basic miter from a parametric amount based on the thicknesses
                    vec2 p = new vec2(p1.x + t1*nextNorm.x + lineLengthA*nextOrigEdgeDir.x, p1.y + t1*nextNorm.y + lineLengthA*nextOrigEdgeDir.y);
                    vec2 offsetPtoBM = p1.To(p);
                    // The miter offset is shrunk by parametricConvexBevelOffset, then capped at
                    // maxRelativeMiterLength * (t0 + t1). For example, a cap of 2 with thicknesses
                    // 1 and 1 limits it to length 4.
                    offsetPtoBM.Scale(parametricConvexBevelOffset);
                    //Clamp this to the max relative miter length
                    double maxLength = maxRelativeMiterLength * (t0 + t1);
                    if (offsetPtoBM.LenSq() > maxLength*maxLength)
                    {
                        offsetPtoBM.Normalize();
                        offsetPtoBM.Scale(maxLength);
                    }

                    //Perform 2 intersections
                    vec2 ray = ourOrigEdgeDir.Plus(nextOrigEdgeDir);
                    InflatedSurfaceIntersectionPoint intA = IntersectLineLine(offsetPointA, ourOrigEdgeDir, p1.Plus(offsetPtoBM), ray);
                    InflatedSurfaceIntersectionPoint intB = IntersectLineLine(basicMiter, nextOrigEdgeDir, p1.Plus(offsetPtoBM), ray);

                    if (intA.isParallel || intB.isParallel)
                    {
                        Console.WriteLine("WARNING!! DCEL_Model.GenerateAllContourGeometryHelper_GenerateHalfedgeContourPoints() hit a parallel miter/bevel (prev)..?! " + intA.isParallel + "," + intB.isParallel);
                        return res;
                    }
                    vec2 intAVec = new vec2(intA.x, intA.y);
                    vec2 intBVec = new vec2(intB.x, intB.y);

                    res.Add(intAVec);
                    res.Add(intBVec);
                }
                else
                {
                    //It's a miter, just add this point (in this case, your point IS your miter)
                    vec2 miter = new vec2(p1.x + t1 * nextNorm.x + lineLengthA * nextOrigEdgeDir.x, p1.y + t1 * nextNorm.y + lineLengthA * nextOrigEdgeDir.y);
                    res.Add(miter);
                }
            }

            return res;
        }

        /// <summary>
        /// For filled contours, returns two points pushed out along both normals at convex joints,
        /// or one point pulled inward along the edges at concave ones.
        /// </summary>
        private List<vec2> GenerateAllContourGeometryHelper_GenerateHalfedgeContourPoints_Filled(DCEL_Halfedge edge)
        {
            //Generates the point geometry part of a FILLED contour
            DCEL_Halfedge prevEdge = edge.prev;
            List<vec2> res = new List<vec2>();

            vec2 pStart = GetHalfedgeStartPos(edge);
            vec2 prevDir = prevEdge.solver_edgedir;
            vec2 dir = edge.solver_edgedir;
            vec2 prevNorm = prevDir.Perp();
            vec2 norm = dir.Perp();

            bool aba = false;
            // When the previous edge is this edge's twin, the path doubles back on itself and is
            // treated as convex.
            if (edge.twin.UID == prevEdge.UID)
            {
                aba = true;
            }
            double dot = prevDir.Dot(dir);
            double convexDot = norm.Dot(prevDir); //this is the real convexity check

            if (convexDot > 0.01 || aba)
            {
                //Convex, we can afford to make it more parallel

                double inflatedPointOffsetAmount = filledContourConvexInflationAmount;
                vec2 offsetA = prevNorm.Clone();
                vec2 offsetB = norm.Clone();
                offsetA.Scale(inflatedPointOffsetAmount);
                offsetB.Scale(inflatedPointOffsetAmount); 
                vec2 intersectionA = pStart.Plus(offsetA);
                vec2 intersectionB = pStart.Plus(offsetB);
                res.Add(intersectionA);
                res.Add(intersectionB);
            }
            else
            {
                // The concave pull-back is at most 0.9 of minEdgeThickness, and less on short
                // edges, because it is a fraction of each edge length.
                double constMaxUnconvexPointOffsetAmount = minEdgeThickness * 0.9;
                double unprojA = Math.Min( constMaxUnconvexPointOffsetAmount, filledContourConcaveParametricOffsetAmount * prevEdge.solver_edgelen);
                double unprojB = Math.Min( constMaxUnconvexPointOffsetAmount, filledContourConcaveParametricOffsetAmount * edge.solver_edgelen);
                vec2 offsetA = prevDir.Clone();
                offsetA.Scale(-1.0 * unprojA);
                vec2 offsetB = dir.Clone();
                offsetB.Scale(unprojB);
                vec2 offsetSum = offsetA.Plus(offsetB);
                // The point is the average of the backward and forward pulls, which puts it
                // between the two edges.
                offsetSum.Scale(0.5);
                vec2 res0 = pStart.Plus(offsetSum);
                res.Add(res0);
            }
            return res;
        }

        /// <summary>
        /// Intersects p0 + tA*v0 with p1 + tB*v1. Near-parallel lines, where the determinant is
        /// below 1e-07, return isParallel with zero values.
        /// </summary>
        private InflatedSurfaceIntersectionPoint IntersectLineLine(vec2 p0, vec2 v0, vec2 p1, vec2 v1)
        {
            double det = v1.x * v0.y - v1.y * v0.x;
            if (Math.Abs(det) < 1e-07)
            {
                //parallel (this might be used as a fail-safe for other missed parallel cases)
                InflatedSurfaceIntersectionPoint badRes = new InflatedSurfaceIntersectionPoint(true, 0.0, 0.0, 0.0, 0.0);
                return badRes;
            }

            vec2 n = p0.Minus(p1);
            double tA = (v1.y * n.x - v1.x * n.y) / det;
            double tB = (v0.x * n.y - v0.y * n.x) / (-det);

            InflatedSurfaceIntersectionPoint res = new InflatedSurfaceIntersectionPoint(false, p0.x+tA*v0.x, p0.y+tA*v0.y, tA, tB);
            return res;
        }

        /// <summary>
        /// Builds fan triangles from each joint's vertex to its contour points, with one fill per
        /// contour. Filled contours also get a second, ear-clipped fill.
        /// </summary>
        private void GenerateFills(List<ExportedGeometryFill> fillList, List<IndexedTriangle> triList, List<ExportedGeometryContour> exportedContourList,
            List<ExportedGeometryGroup_Base> groupList)
        {
            List<DCEL_Contour> contourList = contourMan.GetObjectList();

            //Foreach group --
            for (int c = 0; c < groupList.Count; c++)
            {
                ExportedGeometryGroup_Base group = groupList[c];
                List<vec2> groupPointList = group.pointList;
                group.startingFillIndex = fillList.Count;

                for (int i = 0; i < contourList.Count; i++)
                {
                    DCEL_Contour contour = contourList[i];
                    DCEL_Halfedge contourEdge = contour.referenceEdge;

                    if (contourEdge.startvert.groupID == c)
                    {
                        int startingTriIndex = triList.Count;
                        int startingIndex = contour.startingIndex;
                        int numPoints = contour.numPoints;

                        //Foreach joint on the contour --
                        DCEL_Halfedge start = contourEdge;
                        DCEL_Halfedge e = start;
                        do
                        {
                            //Links the joint to the vertex at the origin
                            int origPoint_index = e.startvert.pointIndex;

                            //Link together
                            for (int j = 0; j < e.numContourPoints - 1; j++)
                            {
                                //Implicit ordering: Assuming you already know the geometry is supposed to be CCW
                                int p0 = startingIndex + (e.firstContourPointIndex + j)%numPoints;
                                int p1 = startingIndex + (e.firstContourPointIndex + j + 1)%numPoints;
                                triList.Add(new IndexedTriangle(origPoint_index, p0, p1));
                            }
#region linking logic
                            int p_0_last = startingIndex + (e.firstContourPointIndex+e.numContourPoints-1)%numPoints;
                            // The next joint's first point and its origin vertex close the gap
                            // between this joint's fan and the next one's.
                            int p_1_first = startingIndex + e.next.firstContourPointIndex;
                            int p_1_orig = e.next.startvert.pointIndex;

                            // Equal indices mean the two joints share a point, so the bridging
                            // triangle would be degenerate.
                            if (p_0_last == p_1_first)
                            {
                                // Our next edge is also our previous edge, so we only need to add one triangle for this section
                            }
                            else
                            {
                                triList.Add(new IndexedTriangle(origPoint_index, p_0_last, p_1_first));
                            }
                            triList.Add(new IndexedTriangle(origPoint_index, p_1_first, p_1_orig));
#endregion

                            //Next edge
                            e = e.next;
                        } while (e.UID != start.UID);

                        //Add the generated fill
                        int numTriAdded = triList.Count - startingTriIndex;
                        ExportedGeometryFill fillStruct = new ExportedGeometryFill(startingTriIndex, numTriAdded);
                        fillList.Add(fillStruct);

                        if (contour.contourType == ContourType.filled)
                        {
                            //It is a filled region! We need to triangulate
                            //Backup fill
                            //Fortunately, this is a (near?) monotone polygon

                            List<vec2> polyVertexList = new List<vec2>();
                            List<int> indexList = new List<int>();
                            // Points are fed in reverse order, and indexList maps the
                            // triangulator's local indices back to group point indices.
                            for (int j = numPoints - 1; j >= 0; j--) //Supposedly...
                            {
                                indexList.Add(startingIndex + j);
                                polyVertexList.Add(groupPointList[startingIndex + j]);
                            }
                            List<IndexedTriangle> triDecomposition = TriangulateCCWSimplePolygon(polyVertexList);
                            //Add the triangulation-based fill
                            int startingTriIndex_2 = triList.Count;
                            for (int j = 0; j < triDecomposition.Count; j++)
                            {
                                IndexedTriangle tOld = triDecomposition[j];
                                int index0 = indexList[tOld.i0];
                                int index1 = indexList[tOld.i1];
                                int index2 = indexList[tOld.i2];
                                triList.Add(new IndexedTriangle(index0, index1, index2));
                            }

                            //Update the fill statistics
                            int numTriAdded_2 = triList.Count - startingTriIndex_2;
                            ExportedGeometryFill fillStruct_2 = new ExportedGeometryFill(startingTriIndex_2, numTriAdded_2);
                            fillList.Add(fillStruct_2);
                        }
                    }
                }

                //Finished adding contours to the exported component struct
                group.numFills = fillList.Count - group.startingFillIndex;

            }
        }

        /// <summary>
        /// Ear clipping over a circular prev/next linked list. n must be at least 3, because
        /// prev[0] and next[n-1] are set without a check. It runs in O(n^2).
        /// </summary>
        private List<IndexedTriangle> TriangulateCCWSimplePolygon(List<vec2> vList)
        {
            //Decomposes a simple polygon into triangles
            //Returns the result as a geometry set

            List<IndexedTriangle> res = new List<IndexedTriangle>();

            int n = vList.Count;
            // Prev and next arrays
            List<int> prev = new List<int>(n);
            List<int> next = new List<int>(n);
            for (int idx = 0; idx < n; idx++)
            {
                prev.Add(idx - 1);
                next.Add(idx + 1);
            }
            prev[0] = n - 1;
            next[n - 1] = 0;

            //Convex array, 1 if the vertex is convex, 0 otherwise
            List<int> convex = new List<int>(n);
            int numConvexAdded = 0;
            for (int idx = 0; idx < n; idx++)
            {
                // Despite its name, the helper returns 1 when the cross product is positive;
                // values of 1 are counted in numConvexAdded.
                int cv = TriangulateHelper_IsVertConcave(vList[prev[idx]], vList[idx], vList[next[idx]]);
                convex.Add(cv);
                numConvexAdded += cv;
            }

            // Find all possible triangles
            int i = 0, j = 0, verts = n * n;
            while (n > 3)
            {
                if (numConvexAdded > 0)
                {
                    int isVertexDiagonal = 1;

                    //If vertex is not convex, don't waste time
                    if (convex[i] == 0)
                    {
                        //Iterate over every vertex, starting at next[next[i]]
                        // and ending at next[i],
                        // testing for vertex-in-triangle overlap
                        int k = next[next[i]];
                        // Scans every remaining vertex except the ear's own three.
                        do
                        {
                            if (convex[k] == 1)
                            {
                                int result = TriangulateHelper_TestPointTriangle(vList[k], vList[prev[i]],
                                                                 vList[i], vList[next[i]]);
                                if (result == 1)
                                {
                                    // A point is inside, this is not a valid triangle
                                    isVertexDiagonal = 0;
                                    break;
                                }
                            }
                            k = next[k];
                        } while (k != prev[i]);
                    }
                    else
                    {
                        isVertexDiagonal = 0;
                    }

                    // If not inside, add this as a candidate for an ear
                    if (isVertexDiagonal == 1)
                    {
                        res.Add(new IndexedTriangle(i, prev[i], next[i]));

                        // Remove vertex from convex[] array.
                        next[prev[i]] = next[i];
                        prev[next[i]] = prev[i];

                        n--;

                        if (convex[next[i]] == 1) // Check new validity of vertex
                        {
                            int cv = TriangulateHelper_IsVertConcave(vList[prev[next[i]]], vList[next[i]], vList[next[next[i]]]);
                            convex[next[i]] = cv;
                            // A 1 flag can only stay or drop to 0, so cv - 1 keeps numConvexAdded
                            // equal to the number of 1 flags.
                            numConvexAdded += (cv - 1);
                        }
                        if (convex[prev[i]] == 1) // Check new validity of vertex
                        {
                            int cv = TriangulateHelper_IsVertConcave(vList[prev[prev[i]]], vList[prev[i]], vList[next[prev[i]]]);
                            convex[prev[i]] = cv;
                            numConvexAdded += (cv - 1);
                        }

                        // Step back so the previous vertex, whose angle changed, is tried next.
                        i = prev[i];
                    }
                    else
                    {
                        i = next[i];
                    }
                }
                else
                {
                    //We have run out of (local) areas/vertices that are valid to triangulate from
                    //Terminate early, this will end up with a fan-out triangle + some additional edges pointing to it
                    break;
                }
                j++;

                // Escape early
                if (j > verts)
                {
                    Console.WriteLine("WARNING! DCEL_Model.TriangulateCCWSimplePolygon() was in an infinite loop: " + j + "," + verts);
                    return res;
                }
            }

            // The specified "last" ear, which is the fan-out point from the vertJoint:
            int v = i;
            int a = next[v];
            int b = next[a];

            //Make a fan
            for (j = 0; j < n - 2; j++)
            {
                res.Add(new IndexedTriangle(v, a, b));
                a = b;
                b = next[a];
            }

            //This will triangulate the region in O(n^2) time, although it is possible to reduce it to O(nlogn) (significant?)

            return res;
        }

        // Helper methods for triangulation
        private int TriangulateHelper_IsVertConcave(vec2 a, vec2 b, vec2 c)
        {
            // Positive 2D cross product of (c-b) and (b-a), with a strict comparison, so collinear
            // points return 0.
            if ((0d < ((c.x - b.x) * (a.y - b.y) + (c.y - b.y) * (b.x - a.x))))
            {
                return 1;
            }
            return 0;
        }

        private int TriangulateHelper_TestPointTriangle(vec2 p, vec2 a, vec2 b, vec2 c)
        {
            // Returns 1 only when p is on the non-positive side of all three edges, so points on
            // an edge count as inside.
            if ((0d < ((p.x - a.x) * (a.y - b.y) + (p.y - a.y) * (b.x - a.x))))
            {
                return 0;
            }
            if ((0d < ((p.x - b.x) * (b.y - c.y) + (p.y - b.y) * (c.x - b.x))))
            {
                return 0;
            }
            if ((0d < ((p.x - c.x) * (c.y - a.y) + (p.y - c.y) * (a.x - c.x))))
            {
                return 0;
            }
            return 1;
        }

        //-- SAVING/LOADING --
        public void ClearModel()
        {
            // After clearing, groups and contours must be rebuilt, hence the dirty flag.
            vertMan.ClearAll();
            segMan.ClearAll();
            edgeMan.ClearAll();
            groupMan.ClearAll();
            contourMan.ClearAll();
            areGroupsAndContoursDirty = true;
        }

        public void ResetModelFromRecord(DCEL_ModelRecord record)
        {
            // Record IDs are positions in the record lists, so the model is cleared first to keep
            // the new objects unlinked from old ones.
            ClearModel();
            AddModelFromRecord(record);
        }

        public void AddModelFromRecord(DCEL_ModelRecord record)
        {
            // Set before validation, so even an aborted load forces a rebuild.
            areGroupsAndContoursDirty = true;

            List<DCEL_VertexRecord> vertRecords = record.vertRecords;
            List<DCEL_LinesegRecord> segRecords = record.segRecords;
            List<DCEL_HalfedgeRecord> edgeRecords = record.edgeRecords;
            List<DCEL_GroupRecord> groupRecords = record.groupRecords;
            List<DCEL_ContourRecord> contourRecords = record.contourRecords;

            // Each segment owns exactly two halfedges; any other ratio aborts the load before
            // anything is allocated.
            if (2 * segRecords.Count != edgeRecords.Count)
            {
                Console.WriteLine("WARNING! DCEL_Model.AddModelFromRecord() found an inconsistant set of segs/edges: " + segRecords.Count + "," + edgeRecords.Count);
                return;
            }

            //First pass - object allocation
            List<DCEL_Vertex> vertList = AddModelFromRecordHelper_AllocateVertexList(vertRecords.Count);
            List<DCEL_Lineseg> segList = AddModelFromRecordHelper_AllocateLinesegList(segRecords.Count);
            List<DCEL_Halfedge> edgeList = AddModelFromRecordHelper_AllocateHalfedgeList(edgeRecords.Count);
            List<DCEL_Group> groupList = AddModelFromRecordHelper_AllocateGroupList(groupRecords.Count);
            List<DCEL_Contour> contourList = AddModelFromRecordHelper_AllocateContourList(contourRecords.Count);

            //Second pass - set pointers
            //Verts only point to halfedges
            for (int i = 0; i < vertList.Count; i++)
            {
                DCEL_Vertex v = vertList[i];
                DCEL_VertexRecord vRecord = vertRecords[i];
                v.pos.x = vRecord.x;
                v.pos.y = vRecord.y;
                v.endcapID = vRecord.endcapID;
                v.endcapOrn = vRecord.endcapOrn;
                v.isSecretBridge = vRecord.isBridge;
                // The ID must be a valid index into edgeRecords, or this throws.
                v.halfedge = edgeList[vRecord.halfedgeID];
            }

            //Lineseg
            for (int i = 0; i < segList.Count; i++)
            {
                DCEL_Lineseg seg = segList[i];
                DCEL_LinesegRecord sRecord = segRecords[i];
                seg.halfedge = edgeList[sRecord.halfedgeID];
            }

            //Halfedge
            for (int i = 0; i < edgeList.Count; i++)
            {
                DCEL_Halfedge edge = edgeList[i];
                DCEL_HalfedgeRecord eRecord = edgeRecords[i];
                edge.startvert = vertList[eRecord.startvertID];
                edge.lineseg = segList[eRecord.linesegID];
                edge.twin = edgeList[eRecord.twinID];
                edge.prev = edgeList[eRecord.prevID];
                edge.next = edgeList[eRecord.nextID];
                // Only thickness is restored; solver fields and contour point data are left for
                // later passes.
                edge.thickness = eRecord.thickness;
            }

            //Group
            for (int i = 0; i < groupList.Count; i++)
            {
                DCEL_Group group = groupList[i];
                DCEL_GroupRecord gRecord = groupRecords[i];
                group.referenceVert = vertList[gRecord.refvertID];
                group.isStatic = gRecord.isStatic;
            }

            //Contour
            for (int i = 0; i < contourList.Count; i++)
            {
                DCEL_Contour contour = contourList[i];
                DCEL_ContourRecord cRecord = contourRecords[i];
                contour.referenceEdge = edgeList[cRecord.refedgeID];
                // A typeflag other than 0, 1 or -1 leaves the contour type at whatever Allocate
                // gave it.
                if (cRecord.typeflag == 0)
                {
                    contour.contourType = ContourType.regular;
                }
                else if (cRecord.typeflag == 1)
                {
                    contour.contourType = ContourType.filled;
                }
                else if (cRecord.typeflag == -1)
                {
                    contour.contourType = ContourType.border;
                }
            }
        }

        private List<DCEL_Vertex> AddModelFromRecordHelper_AllocateVertexList(int num)
        {
            List<DCEL_Vertex> vertList = new List<DCEL_Vertex>();
            for (int i = 0; i < num; i++)
            {
                vertList.Add(vertMan.Allocate());
            }
            return vertList;
        }
        private List<DCEL_Lineseg> AddModelFromRecordHelper_AllocateLinesegList(int num)
        {
            List<DCEL_Lineseg> segList = new List<DCEL_Lineseg>();
            for (int i = 0; i < num; i++)
            {
                segList.Add(segMan.Allocate());
            }
            return segList;
        }
        private List<DCEL_Halfedge> AddModelFromRecordHelper_AllocateHalfedgeList(int num)
        {
            List<DCEL_Halfedge> edgeList = new List<DCEL_Halfedge>();
            for (int i = 0; i < num; i++)
            {
                edgeList.Add(edgeMan.Allocate());
            }
            return edgeList;
        }
        private List<DCEL_Group> AddModelFromRecordHelper_AllocateGroupList(int num)
        {
            List<DCEL_Group> groupList = new List<DCEL_Group>();
            for (int i = 0; i < num; i++)
            {
                groupList.Add(groupMan.Allocate());
            }
            return groupList;
        }
        private List<DCEL_Contour> AddModelFromRecordHelper_AllocateContourList(int num)
        {
            List<DCEL_Contour> contourList = new List<DCEL_Contour>();
            for (int i = 0; i < num; i++)
            {
                contourList.Add(contourMan.Allocate());
            }
            return contourList;
        }
    }
}
