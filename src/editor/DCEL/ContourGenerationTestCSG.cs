/*
 * Builds an offset outline around a closed chain of DCEL halfedges, then traces a contour through
 * it, one step per Tick call. Phase 0 walks the chain via next and emits one or two offset corner
 * points per halfedge into vertList. A matching flag in nextConnectionList says whether a segment
 * joins each point to the following one. Once the walk returns to the start edge, phase 1 starts
 * at the lowest-x (then lowest-y) point and follows segments, jumping onto crossing segments and
 * appending points to contourList, until it returns to the start vertex. Reset reuses the instance
 * for another chain, and BatchProcess runs Tick to completion.
 */
using System;
using System.Collections.Generic;
using TestApp.math;
using TestApp.simpleFramework;

namespace TestApp.editor.DCEL
{
    /// <summary>
    /// Records the serialID of a line segment's halfedge at construction; only that integer is
    /// kept, not the segment.
    /// </summary>
    public class DCEL_LinesegRecord
    {
        public int halfedgeID;

        public DCEL_LinesegRecord(DCEL_Lineseg seg)
        {
            halfedgeID = seg.halfedge.serialID;
        }
    }

    public class ContourGenerationTestCSG
    {
        /// <summary>
        /// Result of IntersectLineLine: the crossing point and each line's parameter in units of
        /// its own direction vector; when isParallel is set the other fields are all zero.
        /// </summary>
        private struct InflatedSurfaceIntersectionPoint
        {
            public bool isParallel;
            public double x;
            public double y;
            public double t0;
            public double t1;
          
            public InflatedSurfaceIntersectionPoint(bool parallel, double intersectionPosX, double intersectionPosY, double parametricPos0, double parametricPos1)
            {
                isParallel = parallel;
                x = intersectionPosX;
                y = intersectionPosY;
                t0 = parametricPos0;
                t1 = parametricPos1;
            }
        }

        /// <summary>
        /// Phase of the Tick state machine: 0 builds the offset outline, 1 traces the contour, 2 is
        /// finished, 4 is failed. Any value other than 0, 1 or 2 makes Tick warn and return -1, so
        /// a failed instance keeps returning -1 until Reset.
        /// </summary>
        private int phaseFlag;
        
        private DCEL_Halfedge construction_startEdge;
        private DCEL_Halfedge construction_curEdge;
        /// <summary>
        /// vertList and nextConnectionList are parallel lists filled only through AddRawVertex;
        /// entry i says whether a segment runs from vertex i to vertex i+1, wrapping from the last
        /// vertex to the first.
        /// </summary>
        private List<vec2> vertList;
        private List<bool> nextConnectionList;
        
        /// <summary>
        /// Output points of the traced contour, appended in phase 1.
        /// </summary>
        private List<vec2> contourList;
        /// <summary>
        /// Phase 1 cursor: the segment being walked starts at currentVertIndex,
        /// currentParametricPos is the position along it in units of its length, prevVertIndex is
        /// the segment just left, and loopGuard counts steps.
        /// </summary>
        private int startingVertIndex;
        private int currentVertIndex;
        private int prevVertIndex;
        private double currentParametricPos;
        private int loopGuard;
        
        /// <summary>
        /// Starts in phase 0 at startEdge; the chain reached through next from it must come back to
        /// startEdge, or phase 0 never finishes.
        /// </summary>
        public ContourGenerationTestCSG(DCEL_Halfedge startEdge)
        {
            phaseFlag = 0;

            construction_startEdge = startEdge;
            construction_curEdge = startEdge;
            vertList = new List<vec2>();
            nextConnectionList = new List<bool>();
            contourList = new List<vec2>();
            startingVertIndex = 0;
            currentVertIndex = 0;
            prevVertIndex = 0;
            currentParametricPos = 0;
            loopGuard = 0;
        }
        
        /// <summary>
        /// Sets the same state as the constructor but clears and reuses the existing lists.
        /// </summary>
        public void Reset(DCEL_Halfedge startEdge)
        {
            phaseFlag = 0;

            construction_startEdge = startEdge;
            construction_curEdge = startEdge;
            vertList.Clear();
            nextConnectionList.Clear();
            contourList.Clear();
            startingVertIndex = 0;
            currentVertIndex = 0;
            prevVertIndex = 0;
            currentParametricPos = 0;
            loopGuard = 0;
        }

        //returns 1 on success, 0 on incomplete, -1 on error
        public int Tick(bool trace)
        {
            // Phase 0 handles one halfedge per call.
            if (phaseFlag == 0)
            {
                //ATTEMPT TO CONSTRUCT CONTOUR
                if(trace)
                    Console.WriteLine("constructing edge: " + construction_curEdge.UID);

                // The corner at startvert joins the previous edge (prev_prev_position to
                // prev_position, offset by prev_radius) and this edge (prev_position to position,
                // offset by radius).
                vec2 prev_prev_position = construction_curEdge.prev.startvert.pos;
                vec2 prev_position = construction_curEdge.startvert.pos;
                vec2 position = construction_curEdge.next.startvert.pos;
                double prev_radius = construction_curEdge.prev.thickness;
                double radius = construction_curEdge.thickness;

                vec2 prevDir = prev_prev_position.To(prev_position);
                vec2 Dir = prev_position.To(position);
                vec2 prevDirNorm = prevDir.Clone();
                prevDirNorm.Normalize();
                vec2 prevPerp = prevDirNorm.Perp();
                vec2 prevPerpScaled = prevPerp.Clone();
                prevPerpScaled.Scale(prev_radius);
                vec2 DirNorm = Dir.Clone();
                DirNorm.Normalize();
                vec2 perp = DirNorm.Perp();
                vec2 perpScaled = perp.Clone();
                perpScaled.Scale(radius);

                //NOTE: on the inside of the strip offsets, we need to do a line-line intersect routine
                //so that the corners match perfectly and don't leave gaps when high-curvature edges transition to lower-curvature edges.
                vec2 prevPrevOffsetHigh = prev_prev_position.Plus(prevPerpScaled);
                // The previous edge's offset line runs from prevPrevOffsetHigh to prevOffsetHigh,
                // and this edge's from prevOffsetLow to offsetLow, both on the side given by Perp.
                vec2 prevOffsetHigh = prev_position.Plus(prevPerpScaled);

                vec2 prevOffsetLow = prev_position.Plus(perpScaled);
                vec2 offsetLow = position.Plus(perpScaled);

                //corner case: the previous edge was lonely and there was no room for it. Give up
                if (construction_curEdge.twin.UID == construction_curEdge.prev.UID)
                {
                    // When prev is this edge's twin the chain doubles back along one edge, so both
                    // offset ends at the corner are emitted and joined without any intersection.
                    AddRawVertex(prevOffsetHigh, true);
                    AddRawVertex(prevOffsetLow, true);
                }
                else
                {
                    vec2 nextDir = Dir.Clone();
                    nextDir.Scale(-1);

                    //constrain the change in thickness from this strip to the next so that the strip offsets don't go over 90 degrees
                    double dotProd = prevDirNorm.Dot(DirNorm);
                    // crossProd's sign tells which side the chain turns toward; dotProd < 0 means
                    // the two edge directions are more than 90 degrees apart.
                    double crossProd = DirNorm.Perp().Dot(prevDirNorm);
                    //if there the next half-circle would be longer than 90 degrees on either side, don't do the intersection-correction algorithm. just do the basic algorithm.
                    if (dotProd < 0 && crossProd < 0)
                    {
                        // Each offset line is intersected with the other edge's own centerline:
                        // the previous offset with the line from position back toward
                        // prev_position, and this edge's offset (walked backwards) with the
                        // previous edge's line.
                        InflatedSurfaceIntersectionPoint intersectionL = IntersectLineLine(prevOffsetHigh, prevDir, position, position.To(prev_position));
                        InflatedSurfaceIntersectionPoint intersectionR = IntersectLineLine(offsetLow, nextDir, prev_prev_position, prev_prev_position.To(prev_position));

                        // Both points are pushed 2 units outward along their own edge, and p0 is
                        // flagged unconnected, so no segment joins p0 to p1 in drawing or tracing.
                        double expandAmount = 2.0;
                        vec2 p0 = new vec2(intersectionL.x - (expandAmount * prevDirNorm.x), intersectionL.y - (expandAmount * prevDirNorm.y));
                        vec2 p1 = new vec2(intersectionR.x + (expandAmount * DirNorm.x), intersectionR.y + (expandAmount * DirNorm.y));
                        AddRawVertex(p0, false);
                        AddRawVertex(p1, true);
                    }
                    else
                    {

                        // t0 is measured from prevPrevOffsetHigh in units of prevDir, so t0 = 1 at
                        // prevOffsetHigh; t1 runs from offsetLow along -Dir, so t1 = 1 at
                        // prevOffsetLow.
                        InflatedSurfaceIntersectionPoint intersection = IntersectLineLine(prevPrevOffsetHigh, prevDir, offsetLow, nextDir);
                        vec2 intersectionPos = new vec2(intersection.x, intersection.y);

                        //need to make sure that the intersection position does not go over the 90-degree threshold
                        if (dotProd < 0)
                        {
                            // Normalised DirNorm minus prevDirNorm; the cap line through clampPos
                            // runs along its perpendicular vrOrth.
                            vec2 bisector = prevDirNorm.Minus(DirNorm);
                            bisector.Normalize();
                            bisector.Scale(-1);
                            vec2 vrOrth = bisector.Perp();

                            double capScale = 0.5;
                            vec2 intersectedBisector = intersectionPos.To(prev_position);
                            double intersectedBisectorLen = intersectedBisector.Len();

                            // The cap moves along the bisector by the larger of half the distance
                            // from the intersection to the corner and that distance minus the
                            // summed radii. With distance 10 and radii 1 and 2 this is max(5, 7) =
                            // 7; with distance 4 it is max(2, 1) = 2.
                            double newBisectorLen = capScale * intersectedBisectorLen;
                            //new: make sure that if the clamping is about to cause too big of an intersection, we don't shrink the tangents so much that it becomes visibile.
                            double tangentsMaxAngularChange = 1.0;
                            double tangentsMaxPosDelta = tangentsMaxAngularChange * (radius + prev_radius);
                            double tangentsCurPosDelta = intersectedBisectorLen - tangentsMaxPosDelta;
                            newBisectorLen = Math.Max(tangentsCurPosDelta, newBisectorLen);

                            vec2 scaledBisector = bisector.Clone();
                            scaledBisector.Scale(newBisectorLen);
                            vec2 clampPos = intersectionPos.Plus(scaledBisector);

                            // The cap line cuts each offset line, giving two joined corner points
                            // instead of the single intersection.
                            intersection = IntersectLineLine(prevOffsetHigh, prevDir, clampPos, vrOrth);
                            InflatedSurfaceIntersectionPoint intersection2 = IntersectLineLine(offsetLow, nextDir, clampPos, vrOrth);

                            vec2 p0 = new vec2(intersection.x, intersection.y);
                            vec2 p1 = new vec2(intersection2.x, intersection2.y);
                            AddRawVertex(p0, true);
                            AddRawVertex(p1, true);
                        }
                        else
                        {
                        
                            //keep going until a small area at the center of the turtle shell
                            double minParametricPos = 0.7;

                            //parallel strips whose offsets don't rise above the previous offset line are simply joined
                            bool isJoinedParallel = false;
                            if (intersection.isParallel)
                            {
                                // Parallel case: these are the signed distances of both ends of
                                // this edge's offset line from the previous offset line, along its
                                // unit normal. If both are below 0.001 the lines join with no
                                // step, so only prevOffsetHigh is emitted.
                                vec2 offsetNormal = prevPrevOffsetHigh.To(prevOffsetHigh).Perp();
                                offsetNormal.Normalize();
                                vec2 toPrevOffsetLow = prevPrevOffsetHigh.To(prevOffsetLow);
                                vec2 toOffsetLow = prevPrevOffsetHigh.To(offsetLow);
                                double prevOffsetLowDist = offsetNormal.Dot(toPrevOffsetLow);
                                double offsetLowDist = offsetNormal.Dot(toOffsetLow);
                                double parallelEpsilon = 0.001;
                                if (prevOffsetLowDist < parallelEpsilon && offsetLowDist < parallelEpsilon)
                                    isJoinedParallel = true;
                            }

                            if (isJoinedParallel)
                            {
                                AddRawVertex(prevOffsetHigh, true);
                            }
                            else if (dotProd > 0 && (intersection.isParallel || intersection.t0 < minParametricPos || intersection.t1 < minParametricPos))
                            {
                                // When the edges face the same way but the intersection is missing
                                // or lies before 0.7 along either offset line, both lines are cut
                                // at 0.7 instead. With prevDir = (10, 0), p0 is prevPrevOffsetHigh
                                // + (7, 0), and p1 lies 0.3 of Dir past prevOffsetLow.
                                vec2 p0 = new vec2((prevPrevOffsetHigh.x + (minParametricPos * prevDir.x)), (prevPrevOffsetHigh.y + (minParametricPos * prevDir.y)));
                                vec2 p1 = new vec2((offsetLow.x + (minParametricPos * nextDir.x)), (offsetLow.y + (minParametricPos * nextDir.y)));
                                AddRawVertex(p0, true);
                                AddRawVertex(p1, true);                            
                            }
                            else
                            {
                                // Otherwise the single intersection becomes the corner, which also
                                // covers dotProd exactly 0.
                                AddRawVertex(intersectionPos, true);
                            }
                        
                        }
                    }
                }

                //move on to the next edge in the chain
                construction_curEdge = construction_curEdge.next;

                //if we've completed a loop, begin next phase
                if (construction_curEdge.UID == construction_startEdge.UID)
                {
                    //guard against straggler geometry features
                    if (vertList.Count < 4)
                    {
                        // Fewer than 4 points ends the run as success with an empty contourList
                        // and no phase 1.
                        phaseFlag = 2;
                        return 1;
                    }

                    //find a starting point to be the top-left-most point
                    int minVertIdx = 0;
                    // Picks the smallest x, breaking ties by smaller y; the warning fires only for
                    // a point equal to the current best.
                    for (int i = 1; i < vertList.Count; i++)
                    {
                        vec2 prev = vertList[minVertIdx];
                        vec2 cur = vertList[i];
                        if (cur.x < prev.x)
                            minVertIdx = i;
                        else
                        {
                            if (cur.x == prev.x)
                            {
                                if (cur.y < prev.y)
                                    minVertIdx = i;
                                else
                                {
                                    if (cur.y == prev.y)
                                    {
                                        Console.WriteLine("WARNING! ContourGenerationTest.Tick() phase1 found coincident verts! ");                                        
                                    }
                                }
                            }
                        }
                    }

                    startingVertIndex = minVertIdx;
                    currentVertIndex = startingVertIndex;
                    // -1 matches no segment index on the first trace step, and loopGuard restarts
                    // for phase 1.
                    prevVertIndex = -1;
                    currentParametricPos = 0;
                    phaseFlag = 1;
                    loopGuard = 0;
                    if(trace)
                        Console.WriteLine("-construction complete! starting on vert " + startingVertIndex);
                }

                return 0;
            }
            else if (phaseFlag == 1)
            {
                // Allows vertList.Count + 1 steps: loopGuard goes up once per step that does not
                // finish, and the check fails once it passes Count.
                if (loopGuard > vertList.Count)
                {
                    Console.WriteLine("CONTOUR GENERATION FAILED: infloop");
                    phaseFlag = 4;
                    return -1;
                }

                // A segment flagged unconnected cannot be walked, for example one reached by
                // advancing onto the gap after p0 in the sharp-turn case.
                if (!nextConnectionList[currentVertIndex])
                {
                    Console.WriteLine("CONTOUR GENERATION FAILED: dead end");
                    phaseFlag = 4;
                    return -1;
                }

                //explore until closest intersection. Backtracking is allowed.
                vec2 p0 = vertList[currentVertIndex];
                vec2 p1 = vertList[(currentVertIndex + 1) % vertList.Count];
                vec2 v0 = p0.To(p1);

                int closestIdx = -1;
                // Starting at 2 means any accepted crossing, which needs t0 < 1, beats the initial
                // value.
                double closestLinesegT0 = 2; 
                double closestLinesegT1 = 2;
                // Starts at 0, so a crossing at the current position is taken only with a positive
                // angular change.
                double closestAngularChange = 0;

                // Tests every segment except the current one and its two neighbours: indexes run
                // from currentVertIndex + 2 to currentVertIndex + Count - 2 and are wrapped with %
                // when used. With 6 points and currentVertIndex 4 they are 6..8, i.e. 0..2.
                for (int testIdx = currentVertIndex + 2; testIdx < currentVertIndex - 1 + vertList.Count; testIdx++)
                {
                    if (!nextConnectionList[testIdx % vertList.Count])
                        continue;

                    if(testIdx == prevVertIndex)
                        continue;

                    vec2 p2 = vertList[testIdx % vertList.Count];
                    vec2 p3 = vertList[(testIdx + 1) % vertList.Count];
                    vec2 v1 = p2.To(p3);

                    // Only crossings where v0 · Perp(v1) is below -0.001 are kept; positive and
                    // near-zero values are skipped, so the trace can only turn one way onto
                    // another segment.
                    double dotprod = v0.Dot(v1.Perp());
                    if (dotprod > 0.001)
                        continue; //parallel facing the same way

                    if(Math.Abs(dotprod) < 0.001)
                        continue; //segments are coincident

                    // t0 is the position along the current segment and t1 along the tested one,
                    // both in segment-length units; t1 must lie in [0, 1) to hit the tested
                    // segment itself.
                    InflatedSurfaceIntersectionPoint intersection = IntersectLineLine(p0, v0, p2, v1);
                    //NOTE: my parametric positions are being calculated around the intersection point, not around the line segment. Need to take that into account here.
                    if (intersection.t1 >= 0 && intersection.t1 < 1)
                    {
                        //calculate the angular change between segments, wrapped to the allowed range
                        double old_theta = Math.Atan2(v0.y, v0.x);
                        double new_theta = Math.Atan2(v1.y, v1.x);
                        double angular_change = mathutils.WrapAngle_Shortest(new_theta - old_theta);

                        double parametricPosEpsilon = 0.0001;
                        // A crossing at the point just arrived at (within 0.0001 of
                        // currentParametricPos) is chosen by largest angular change; other
                        // crossings must lie ahead on the current segment, and the nearest one
                        // wins.
                        if (Math.Abs(currentParametricPos - intersection.t0) < parametricPosEpsilon)
                        {
                            if (closestAngularChange < angular_change)
                            {
                                closestLinesegT0 = intersection.t0;
                                closestLinesegT1 = intersection.t1;
                                closestAngularChange = angular_change;
                                closestIdx = testIdx;
                            }
                        }
                        else
                        {
                            if (intersection.t0 >= currentParametricPos && intersection.t0 < 1)
                            {
                                if (intersection.t0 < closestLinesegT0)
                                {
                                    closestLinesegT0 = intersection.t0;
                                    closestLinesegT1 = intersection.t1;
                                    closestAngularChange = angular_change;
                                    closestIdx = testIdx;                                
                                }
                            }
                        }                        
                    }
                }

                prevVertIndex = currentVertIndex;

                if (closestIdx < 0)
                {
                    //if no more intersections, add the ending point and move on to the next segment
                    contourList.Add(p1);
                    // With no crossing, the segment's end point is emitted and tracing continues
                    // at the start of the next segment.
                    currentVertIndex = (currentVertIndex + 1) % vertList.Count;
                    currentParametricPos = 0;
                }
                else
                {
                    //add the intersection point to the contour list
                    vec2 closestIntersectPos = new vec2(p0.x + (closestLinesegT0 * v0.x), p0.y + (closestLinesegT0 * v0.y));
                    contourList.Add(closestIntersectPos);
                    currentVertIndex = (closestIdx %vertList.Count);
                    currentParametricPos = closestLinesegT1;
                }

                // Finishing only checks the vertex index, so jumping onto the start segment also
                // ends the trace.
                if (currentVertIndex == startingVertIndex)
                {
                    if(trace)
                        Console.WriteLine("CONTOUR GENERATION SUCCEEDED!");
                    phaseFlag = 2;
                    return 1;
                }

                loopGuard++;

                return 0;
            }
            else if (phaseFlag == 2)
            {
                // The finished state returns 1 on every later call without changing anything.
                return 1;
            }
            else
            {
                Console.WriteLine("WARNING! ContourGenerationTest.Tick() has an invalid phase: " + phaseFlag);
                return -1;
            }
        }

        /// <summary>
        /// The only place vertices are added, which keeps the two lists the same length.
        /// </summary>
        private void AddRawVertex(vec2 pos, bool IsConnectedToNextVert)
        {
            vertList.Add(pos);
            nextConnectionList.Add(IsConnectedToNextVert);
        }

        /// <summary>
        /// Draws the raw offset outline from phase 0, skipping segments flagged unconnected;
        /// contourList is not drawn.
        /// </summary>
        public void Draw(SimpleRenderer rend)
        {
            rend.SetStyle(1, 136, 136, 136, 1);

            //draw starting thickness segments
            for (int i = 0; i < vertList.Count; i++)
            {
                if (nextConnectionList[i])
                {
                    vec2 a = vertList[i];
                    vec2 b = vertList[(i + 1) % vertList.Count];
                    rend.DrawLine(a.x, a.y, b.x, b.y);
                }
            }
        }

        //returns 1 on success, 0 on incomplete, -1 on error
        public int BatchProcess()
        {
            // Runs Tick until it returns 1 or a negative result; phase 1 is bounded by loopGuard,
            // but phase 0 relies on the next chain returning to the start edge.
            while (true)
            {
                int result = Tick(false);
                if (result == 0)
                    continue;
                if (result < 0)
                    return -1;
                if (result == 1)
                    return 1;
            }
        }

        /// <summary>
        /// Solves p0 + alpha·v0 = p1 + beta·v1 with 2D cross products, and reports a cross product
        /// under 0.00001 in magnitude as parallel. For example, p0 (0, 0), v0 (2, 0), p1 (1, -1),
        /// v1 (0, 1) gives alpha 0.5, beta 1 and point (1, 0).
        /// </summary>
        private InflatedSurfaceIntersectionPoint IntersectLineLine(vec2 p0, vec2 v0, vec2 p1, vec2 v1)
        {
            //my intersection parameters are scaled by the length of the intersected line, which is obviously not ideal.
            double v1CrossV0 = v1.x * v0.y - v1.y * v0.x;
            if (Math.Abs(v1CrossV0) < 0.00001)
            {
                return new InflatedSurfaceIntersectionPoint(true, 0, 0, 0, 0);
            }

            vec2 v1prime = p0.Minus(p1);
            double alpha = (v1.y * v1prime.x - v1.x * v1prime.y) / v1CrossV0;
            double beta = (v0.x * v1prime.y - v0.y * v1prime.x) / -v1CrossV0;
            return new InflatedSurfaceIntersectionPoint(false, p0.x + (alpha * v0.x), p0.y + (alpha * v0.y), alpha, beta);
        }
    }
}
