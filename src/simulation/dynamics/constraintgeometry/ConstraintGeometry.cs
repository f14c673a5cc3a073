using System;
using System.Collections.Generic;
using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.constraintgeometry.pathsegment;

namespace TestApp.simulation.dynamics.constraintgeometry
{
    /// <summary>
    /// Path made of line, arc and vertex segments laid end to end. lengthList[i] holds the path
    /// distance at which segmentList[i] starts, so both lists always grow together and share
    /// indices.
    /// </summary>
    public class ConstraintGeometry
    {
        private double path_length;
        private List<double> lengthList;
        private List<PathSegment> segmentList;

        private vec2 current_pos;
        private vec2 first_pos;
        private bool isClosed;
        private bool isComplete;
    
        /// <summary>
        /// A looping path must end where it began; EndPathDefinition checks this and then adds the
        /// closing vertex.
        /// </summary>
        public ConstraintGeometry(bool isLooping)
        {
            path_length = 0;
            lengthList = new List<double>();
            segmentList = new List<PathSegment>();

            isClosed = isLooping;
            current_pos = new vec2(0,0);
            first_pos = new vec2(0,0);
            isComplete = false;
        }

        /// <summary>
        /// Call before adding any segment; every new segment starts at current_pos, which this
        /// sets.
        /// </summary>
        public void BeginPathDefinition(vec2 startpos)
        {
            //startpos is local space
            current_pos.Copy(startpos);
            first_pos.Copy(startpos);
        }

        public void AddPathSegment_Lineseg(vec2 endpos)
        {
            PathSegment_Lineseg seg = new PathSegment_Lineseg(current_pos, endpos);
            AddSegmentAndVertexIfNecessary(endpos, seg);
        }

        public void AddPathSegment_Arc(vec2 endpos, vec2 centerpos)
        {
            PathSegment_Arc seg = new PathSegment_Arc(current_pos, endpos, centerpos);
            AddSegmentAndVertexIfNecessary(endpos, seg);
        }

        /// <summary>
        /// The path only becomes usable for point queries once this sets isComplete, which needs at
        /// least 3 segments, vertices included.
        /// </summary>
        public void EndPathDefinition()
        {
            if (isClosed)
            {
                //validate if conditions are met
                //if path is closed, upon completion it must start and end at the same point!
                vec2 rem = first_pos.To(current_pos);
                // Squared tolerance, so the gap between the end and the start may be at most 0.001
                // units.
                if (rem.LenSq() > 0.000001)
                {
                    System.Console.WriteLine("WARNING! ConstraintGeometry.EndPathDefinition() found an unconnected closed path!");
                    // Returning here leaves isComplete false, so later PointOnPathQuery calls
                    // return null.
                    return;
                }
                //add a coincident vertex between the first and last vertices
                AddVertexIfNecessary(segmentList[segmentList.Count - 1], segmentList[0]);
            }
            else
            {
                //if path wasn't looping, add another vertex based off the last detected position
                PathSegment prevseg = segmentList[segmentList.Count - 1];
                vec2 prevTangent = prevseg.GetTangent_End();
                vec2 newTangent = prevTangent.Clone();
                newTangent.Scale(-1);
                // An open path ends in a vertex whose two tangents point in opposite directions,
                // so that end closes off the path like a cap. The -1 marks it as the end cap, 1 as
                // the start cap and 0 as an inner corner.
                PathSegment_Vertex newVertexSeg = new PathSegment_Vertex(current_pos, prevTangent, newTangent, -1);
                AddSegmentToPath(current_pos, newVertexSeg);
            }

            // A single line on an open path yields start cap, line and end cap, which is exactly 3
            // segments.
            if (segmentList.Count < 3)
            {
                System.Console.WriteLine("WARNING! ConstraintGeometry.EndPathDefinition() found a suspiciously short path!: " + segmentList.Count);
            }
            else
                isComplete = true;
        }

        /// <summary>
        /// Callers only pass lines and arcs; vertices are inserted here automatically between them.
        /// </summary>
        private void AddSegmentAndVertexIfNecessary(vec2 endpos, PathSegment seg)
        {
            if (seg is PathSegment_Vertex)
            {
                System.Console.WriteLine("WARNING! ConstraintGeometry.AddSegmentAndVertexIfNecessary() was passed a vertex!!");
            }
            else
            {
                if (segmentList.Count > 0)
                {
                    //see if we should add a vertex between the last seg added and this seg
                    PathSegment prevseg = segmentList[segmentList.Count - 1];
                    AddVertexIfNecessary(prevseg, seg);
                        
                }
                else
                {
                    //if we're not looping use the first tangent to create the first corner
                    //if we are, then we'll wait until we get to the end to determine the first vertex angle
                    if (!isClosed)
                    {
                        // The start cap of an open path is built before the first segment, from
                        // that segment's start tangent.
                        vec2 segTan = seg.GetTangent_Start();
                        vec2 cornerTanA = segTan.Clone();
                        cornerTanA.Scale(-1);
                        vec2 cornerTanB = segTan;
                        PathSegment_Vertex initialvert = new PathSegment_Vertex(current_pos, cornerTanA, cornerTanB, 1);
                        AddSegmentToPath(current_pos, initialvert);
                    }
                }
                //add the segment to the path
                AddSegmentToPath(endpos, seg);
            }
        }

        /// <summary>
        /// No vertex is added after another vertex, nor where the tangents already match, with a
        /// squared difference of at most 0.0001.
        /// </summary>
        private void AddVertexIfNecessary(PathSegment prevseg, PathSegment seg)
        {
            //don't add coincident verts
            if (!(prevseg is PathSegment_Vertex))
            {
                vec2 prevSegTan = prevseg.GetTangent_End();
                vec2 segTangent = seg.GetTangent_Start();
                vec2 segTanDiff = prevSegTan.Minus(segTangent);
                if (segTanDiff.LenSq() > 0.0001)
                {
                    PathSegment_Vertex v = new PathSegment_Vertex(current_pos, prevSegTan, segTangent, 0);
                    AddSegmentToPath(current_pos, v);
                }
            }
        }

        /// <summary>
        /// The length must be recorded before path_length grows, so each entry is the segment's
        /// starting distance. For example, segments of length 3, 0 and 5 give lengthList 0, 3, 3
        /// and path_length 8.
        /// </summary>
        private void AddSegmentToPath(vec2 endpoint, PathSegment seg)
        {
            lengthList.Add(path_length);
            double seg_len = seg.GetLength();
            path_length += seg_len;
            segmentList.Add(seg);
            current_pos.Copy(endpoint);
        }

        /// <summary>
        /// Loops wrap the distance into [0, path_length]; open paths clamp it. With path_length 10,
        /// a distance of -3 wraps to 7. The loops never end if path_length is 0.
        /// </summary>
        public double ConvertRawDistanceToDistanceAlongPath_WrapOrClamp(double raw_dist)
        {
            if (isClosed)
            {
                while (raw_dist < 0)
                    raw_dist += path_length;
                while (raw_dist > path_length)
                    raw_dist -= path_length;
            }
            else
            {
                if (raw_dist < 0)
                    raw_dist = 0;
                if (raw_dist > path_length)
                    raw_dist = path_length;
            }

            return raw_dist;
        }

        public double ConvertRawDistanceToDistanceAlongPath_AlwaysWrap(double raw_dist)
        {

            while (raw_dist < 0)
                raw_dist += path_length;
            while (raw_dist > path_length)
                raw_dist -= path_length;

            return raw_dist;
        }

        /// <summary>
        /// Returns the signed delta with the smallest magnitude around the loop. With length 10,
        /// going from 9 to 1 gives +2 rather than -8.
        /// </summary>
        public double GetValidDistanceDelta_Shortest(double from_dist, double to_dist)
        {
            double delta = to_dist - from_dist;
            while (delta < -(path_length * 0.5))
                delta += path_length;
            while (delta > (path_length * 0.5))
                delta -= path_length;

            return delta;
        }

        public vec2 GetLocalspacePosition(double dist_along_path)
        {
            if (dist_along_path < 0 || dist_along_path > path_length)
            {
                System.Console.WriteLine("WARNING! ConstraintGeometry.GetLocalPosition() was passed an invalid distance: " + dist_along_path);
                return new vec2(0,0);
            }

            //find what section the distance point is located in
            int sectionIndex = 0;
            // Picks the first segment whose end is at or past the distance. Zero-length vertex
            // segments are therefore skipped unless the distance falls exactly on their start.
            while (sectionIndex < segmentList.Count - 1)
            {
                if (dist_along_path <= lengthList[sectionIndex + 1])
                    break;
                sectionIndex++;
            }

            //calculate the amount of distance that the current section sweeps
            double section_dist = dist_along_path - lengthList[sectionIndex];

            //calculate the local-space position of the current section
            vec2 ret = segmentList[sectionIndex].GetLocalspacePosition(section_dist);

            return ret;        
        }

        public QueryResult_PointOnPath PointOnPathQuery(vec2 p_local)
        {
            if (!isComplete)
            {
                System.Console.WriteLine("WARNING! ConstraintGeometry.PointOnPathQuery() was called on an incomplete path!");
                return null;
            }

            //search though all path segments to find the one closest to the query position
            double distsq = 0;
            // idx < 0 means no candidate yet. Segments report a negative distance when the point
            // lies outside their Voronoi region, and those are ignored.
            int idx = -1;
            for (int i = 0; i < segmentList.Count; i++)
            {
                PathSegment seg = segmentList[i];
                double cur_distsq = seg.CalcDistanceInVR(p_local);
                if (cur_distsq >= 0)
                {
                    if (cur_distsq < distsq || idx < 0)
                    {
                        distsq = cur_distsq;
                        idx = i;
                    }
                }
            }
            if (idx < 0)
            {
                System.Console.WriteLine("WARNING! ConstraintGeometry.PointOnPathQuery() has an uncontained point!");
                return null;
            }

            //get the actual closest point info from the closest segment
            PathSegment closestSeg = segmentList[idx];
            QueryResult_PathSegment pointInfo = new QueryResult_PathSegment();            
            bool closestInfoSuccessful = closestSeg.CalcClosestPointInfo(pointInfo, p_local);
            if (closestInfoSuccessful)
            {
                //calculate the distance parameter for the closest point
                double distAlongConstraint = lengthList[idx] + pointInfo.GetLength();
                vec2 posOut = pointInfo.GetPosition();
                vec2 tanOut = pointInfo.GetTangent();

                //determine if this point is on a boundary of the given curve's domain.
                //this is helpful to prevent situations like a particle jumping from the endpoint of an unclosed curve back to the starting endpoint.
                bool isOnDomainBoundary = false;
                if (!isClosed)
                {
                    // On an open path, segments 0 and Count-1 are the end-cap vertices.
                    if (idx == 0 || idx == segmentList.Count - 1)
                        isOnDomainBoundary = true;
                }

                QueryResult_PointOnPath retInfo = new QueryResult_PointOnPath(posOut, tanOut, distAlongConstraint, isOnDomainBoundary);
                return retInfo;
            }
            else
            {
                System.Console.WriteLine("WARNING! ConstraintGeometry.PointOnPathQuery() couldn't calculate closest-point info");
                return null;
            }

        }

        public void Draw(SimpleRenderer rend, vec2 pos, double orn)
        {
            foreach (PathSegment seg in segmentList)
            {
                seg.Draw(rend, pos, orn);
            }
        }

    }
}
