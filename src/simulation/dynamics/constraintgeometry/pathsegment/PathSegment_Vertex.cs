using System;

// project-specific includes
using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation.collision;

namespace TestApp.simulation.dynamics.constraintgeometry.pathsegment {
    /// <summary>
    /// Zero-length path piece at a corner; distance queries are answered only in the wedge between
    /// the incoming and outgoing tangents.
    /// </summary>
    public class PathSegment_Vertex : PathSegment {
        private vec2 p0;
        private vec2 d0;
        private vec2 d1;

        private double curvedir; // convexity of this *vertex* -- this is implied to equal the curvedir of *arc segments* preceding and succeeding this vertex!!
        private int endcapflag; // 1 if there's a preceding endcap, -1 if there's a succeeding one, 0 if neither, and 2 if BOTH!

        // as a Vertex, we need to know incoming and outgoing tans, as well as the curvedir, though one of these is only there to handle FLAT VERTS, which may be removed..
        public PathSegment_Vertex(vec2 pos, vec2 tangent_start, vec2 tangent_end, int endflag) {
            p0 = pos.Clone();

            d0 = tangent_start.Clone();
            d0.Normalize();

            d1 = tangent_end.Clone();
            d1.Normalize();

            curvedir = mathutils.CalcConvexity(tangent_start, tangent_end);

            endcapflag = endflag;
        }

        // in theory, never called!
        public double GetLength() { return 0.0; }
        public vec2 GetTangent_Start() { return d0; }
        public vec2 GetTangent_End() { return d1; }
        public vec2 GetLocalspacePosition(double dist_along_segment) { return p0.Clone(); }

        public double CalcDistanceInVR(vec2 p) {
            vec2 toPt = p0.To(p);
            // A point counts only if it is past the start tangent and before the end tangent, or
            // anywhere past the start tangent when there is an endcap; otherwise -1 means outside
            // this vertex's region.
            if (d0.Dot(toPt) >= 0.0) {
                if (d1.Dot(toPt) < 0.0 || endcapflag != 0) {
                    double d = toPt.Len();
                    return d;
                }
            }
            return -1.0;
        }

        public bool CalcClosestPointInfo(QueryResult_PathSegment result, vec2 p) {
            vec2 toPt = p0.To(p);
            if (d0.Dot(toPt) >= 0.0) {
                if (endcapflag != 0) {
                    if (endcapflag > 0) {
                        // For endcapflag of 1 or 2 the returned direction is d1; only -1 returns
                        // d0.
                        result.SetValues(0.0, p0, d1); // from the end of the previous seg, maybe should use d0 tho?? I dunno..
                        return true;
                    } else {
                        result.SetValues(0.0, p0, d0);
                        return true;
                    }
                } else if (d1.Dot(toPt) <= 0.0) {
                    double len = toPt.Len();
                    if (len < 1e-05) {
                        // hopefully, this case is inconsequential, as we end up giving it an arbitrary direction based on the vertex dir..
                        Console.WriteLine("WARNING! PathSegment_Vertex.CalcClosestPointInfo() has a null delta vector -- query point is ON vert.. giving it the incoming tangent");
                        result.SetValues(0.0, p0, d0);
                        return true;
                    }
                    toPt.Scale(1.0/len);
                    // The perpendicular of the unit vector to the query point, signed by curvedir,
                    // gives the outward normal around the corner.
                    vec2 arcball_norm = toPt.Perp();
                    arcball_norm.Scale(curvedir);
                    result.SetValues(0.0, p0, arcball_norm);
                    return true;
                }
            }

            // else..
            return false;
        }

        public void Draw(SimpleRenderer rend, vec2 pos, double orn) {
            vec2 n0 = d0.Perp();
            n0.Scale(-curvedir*4.0);
            vec2 n1 = d0.Perp();
            n1.Scale(curvedir*2.0);

            vec2 p1 = p0.Plus(n0);
            vec2 p2 = p0.Plus(n1);

            vec2 a = GeomHelper.TransformVert(pos, orn, p0);
            vec2 na1 = GeomHelper.TransformVert(pos, orn, p1);
            vec2 na2 = GeomHelper.TransformVert(pos, orn, p2);

            rend.DrawLine(a.x, a.y, na1.x, na1.y);
            rend.DrawLine(a.x, a.y, na2.x, na2.y);
        }
    }
}
