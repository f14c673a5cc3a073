/*
 * Static 2D geometry helpers for the collision code. They cover half-plane and wedge membership
 * tests, rotate-and-translate transforms between a local frame and world space, and offset points
 * for concave polygon corners under a rounding radius. The swept tests find the earliest time a
 * moving segment passes over a fixed point: they solve a quadratic with SolveQuadratic_Stable,
 * filter the roots by segment range, time window and approach direction, and report the winner
 * through a SweepTestResults object. Smaller primitives cover ray-ray, ray-circle and
 * segment-segment checks, the last built on SignedArea. The only shared mutable state is the
 * collision-group counter, while TransformVertList writes into vectors the caller owns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestApp.math;
using TestApp.simulation.collision.geometryfeature;

namespace TestApp.simulation.collision
{
    public class GeomHelper
    {
        /// <summary>
        /// Starts at 1 and is post-incremented, so the first id handed out is 1 and 0 is not
        /// produced by the counter in normal use.
        /// </summary>
        private static uint nextcollisiongroupUID=1;

        /// <summary>
        /// Absolute tolerance used by every test below: root ranges, near-zero squared lengths,
        /// dot-product sign bands and products of signed areas all compare against this one value.
        /// </summary>
        public static double HACKY_FLOAT_EPSILON = 0.000001;

        // Absolute, in world units: a point closer than this to a contour line counts as lying on it.
        public static double CONTOUR_SELF_INTERSECTION_THRESHOLD = 0.01;

        public static uint COLLISIONSHAPE_POLYGON = 1;

        /// <summary>
        /// Numeric codes that tell geometry feature kinds apart; they are static fields rather than
        /// const, so code can reassign them at runtime.
        /// </summary>
        public static uint GEOMETRYFEATURE_CIRCLEVERT = 1;
        public static uint GEOMETRYFEATURE_CONVEXVERT = 2;
        public static uint GEOMETRYFEATURE_LINESEG = 3;
        public static uint GEOMETRYFEATURE_CONCAVEVERT = 4;

        /// <summary>
        /// Returns the current counter value and then advances it, so consecutive calls give 1, 2,
        /// 3 and so on.
        /// </summary>
        public static uint GetNewCollisionGroupUID()
        {
            return GeomHelper.nextcollisiongroupUID++;
        }

        /// <summary>
        /// Treats pos as inside when it is on or ahead of the line through p1 with normal n1, and
        /// strictly behind the line through p2 with normal n2. The first bound is inclusive and the
        /// second is exclusive, so a point lying exactly on the p2 line is rejected.
        /// </summary>
        public static bool IsInVRBounds_General(vec2 pos, vec2 p1, vec2 n1, vec2 p2, vec2 n2)
        {
            vec2 d1 = p1.To(pos);
            if (n1.Dot(d1) >= 0)
            {
                vec2 d2 = p2.To(pos);
                if (n2.Dot(d2) < 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Wedge test on a vector already relative to the wedge apex: v must have non-negative dot
        /// with n1 and non-positive dot with n2. Unlike IsInVRBounds_General, both bounds are
        /// inclusive here.
        /// </summary>
        public static bool IsInVRBounds_Slice(vec2 v, vec2 n1, vec2 n2)
        {
            if (n1.Dot(v) >= 0)
            {
                if (n2.Dot(v) <= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Projects v onto d and accepts when the projection parameter falls in [0, 1). For
        /// example, d=(2,0) and v=(1,5) give 2/4=0.5, which is accepted, while v=(2,0) gives
        /// exactly 1, which is rejected.
        /// </summary>
        public static bool IsInVRBounds_Slab(vec2 v, vec2 d)
        {
            double dLenSq = d.LenSq();
            // A zero-length d would make the division below meaningless, so the test logs and
            // returns false instead.
            if (dLenSq == 0)
            {
                System.Console.WriteLine("WARNING! GeomHelper.IsInVRBounds_Slab() was passed a null d vector!: " + dLenSq);
                return false;
            }
            double vDotD = d.Dot(v);
            if (vDotD >= 0)
            {
                // Dividing by the squared length turns the dot product into a fraction of d, so
                // 1.0 marks the far end of the slab.
                if (vDotD / dLenSq < 1.0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the rotation matrix once and applies it to every vertex, then adds origin. vOut
        /// must already hold at least vIn.Count vectors, because its entries are overwritten
        /// component by component rather than replaced.
        /// </summary>
        public static void TransformVertList(vec2 origin, double rot, List<vec2> vIn, List<vec2> vOut)
        {
            mat22 rMat = mat22.BuildRotMatrix(rot);
            for (int i = 0; i < vIn.Count; i++)
            {
                vec2 posRel = rMat.RotToGlobal(vIn[i]);
                // Writing x and y into the existing vOut element keeps that object's identity for
                // anyone holding a reference to it.
                vOut[i].x = posRel.x + origin.x;
                vOut[i].y = posRel.y + origin.y;
            }
        }

        /// <summary>
        /// Single-vertex form of TransformVertList: it rotates pos by rot about the local origin
        /// and then translates by origin, returning a new vector.
        /// </summary>
        public static vec2 TransformVert(vec2 origin, double rot, vec2 pos)
        {
            mat22 rMat = mat22.BuildRotMatrix(rot);
            vec2 posRel = rMat.RotToGlobal(pos);
            posRel.x += origin.x;
            posRel.y += origin.y;
            return posRel;
        }

        //Takes a point in a different coordinate space and maps it to the coordinate space of a frame
        public static vec2 UnTransformVert(vec2 origin, double rot, vec2 pos)
        {
            //rotate a vector from "local origin" to the vertex in the opposite direction
            //in other words, reverse the origin-to-pos transformation
            mat22 rMat = mat22.BuildRotMatrix(-rot);
            // Takes the offset from origin to pos and rotates it by -rot, undoing TransformVert.
            // The round trip UnTransformVert(o, r, TransformVert(o, r, p)) gives p back, up to
            // rounding.
            vec2 vRel = rMat.RotToGlobal(origin.To(pos));
            return vRel;
        }


        /// <summary>
        /// Finds where the two edges meeting at a concave vertex, each pushed outward by rad,
        /// intersect. The direction is the normalised sum of the two edge normals (their bisector).
        /// The distance along it is rad divided by the sine of the angle between that bisector and
        /// the reversed previous tangent. For perpendicular edges that angle is 45 degrees, so with
        /// rad=1 the point sits about 1.414 from the vertex, which is exactly where both offset
        /// lines meet.
        /// </summary>
        public static vec2 CalcConcaveVertexAbsoluteQ(ConcaveVert vert, double rad)
        {
            vec2 vPos = vert.GetPos();

            //Calculate the direction away from the centroid defined by the convex vert
            vec2 v1 = vert.GetPrevSeg().GetTangent();
            vec2 v2 = vert.GetNextSeg().GetTangent();

            //Find the perpendicular to each spoke
            vec2 nA = v1.Perp();
            nA.Normalize();
            vec2 nB = v2.Perp();
            nB.Normalize();

            //Sum the two normals to get the essential direction of the center of the minkowski round
            vec2 nQ = nA.Plus(nB);
            // The normals cancel when the two segments point in opposite directions. There is then
            // no bisector, so the unmodified vertex position is returned as a fallback.
            if (nQ.LenSq()==0)
            {
                System.Console.WriteLine("WARNING! GeomHelper.CalcConcaveVertexQ() found a concave vert with a null normal!: " + nQ.LenSq());
                return vPos;
            }
            nQ.Normalize();


            //calc the angle between the two tangents. should be no less than 90 degrees.
            //our normal vector is the center of that arc
            v1.Scale(-1);
            // v1 is reversed only after nA was built from it, so the normal still uses the
            // original direction while the angle is measured against the reversed tangent.
            double angleV1 = mathutils.WrapAngle_Pos(Math.Atan2(v1.y, v1.x));
            double angleNQ = mathutils.WrapAngle_Pos(Math.Atan2(nQ.y, nQ.x));
            double angle12 =mathutils.WrapAngle_Shortest(angleNQ - angleV1);

            //calc the length of that normal:
            double dpNorm = Math.Sin(angle12);
            // Only an exact zero is caught here; a very small sine still passes and produces a
            // very large offset.
            if (dpNorm == 0)
            {
                System.Console.WriteLine("WARNING! GeomHelper.CalcConcaveVertexQ() found a concave vert with an angle of 0 or 180deg!: " + dpNorm);
                return vPos;
            }
            // A smaller angle between the bisector and the edge means a smaller sine, so the
            // corner point is pushed further out to stay at distance rad from both edges.
            double lenNQ = 1 / dpNorm;
            lenNQ *= rad;

            //scale this vector by the length and return the sum of the vert plus the new quoin
            nQ.Scale(-lenNQ);
            // The bisector is scaled by a negative length, so the returned point lies on the side
            // opposite the summed normals.
            return vPos.Plus(nQ);
        }

        /// <summary>
        /// Same computation as CalcConcaveVertexAbsoluteQ but fed with the local-frame position and
        /// tangents, so the result is in the shape's local frame rather than world space.
        /// </summary>
        public static vec2 CalcConcaveVertexAbsoluteQ_Local(ConcaveVert vert, double rad)
        {
            vec2 vPos = vert.GetPos_Local();

            //Calculate the direction away from the centroid defined by the convex vert
            vec2 v1 = vert.GetPrevSeg().GetTangent_Local();
            vec2 v2 = vert.GetNextSeg().GetTangent_Local();

            //Find the perpendicular to each spoke
            vec2 nA = v1.Perp();
            nA.Normalize();
            vec2 nB = v2.Perp();
            nB.Normalize();

            //Sum the two normals to get the essential direction of the center of the minkowski round
            vec2 nQ = nA.Plus(nB);
            if (nQ.LenSq() == 0)
            {
                System.Console.WriteLine("WARNING! GeomHelper.CalcConcaveVertexAbsoluteQ_Local() found a concave vert with a null normal!: " + nQ.LenSq());
                return vPos;
            }
            nQ.Normalize();


            //calc the angle between the two tangents. should be no less than 90 degrees.
            //our normal vector is the center of that arc
            v1.Scale(-1);
            double angleV1 = mathutils.WrapAngle_Pos(Math.Atan2(v1.y, v1.x));
            double angleNQ = mathutils.WrapAngle_Pos(Math.Atan2(nQ.y, nQ.x));
            double angle12 = mathutils.WrapAngle_Shortest(angleNQ - angleV1);

            //calc the length of that normal:
            double dpNorm = Math.Sin(angle12);
            if (dpNorm == 0)
            {
                System.Console.WriteLine("WARNING! GeomHelper.CalcConcaveVertexAbsoluteQ_Local() found a concave vert with an angle of 0 or 180deg!: " + dpNorm);
                return vPos;
            }
            double lenNQ = 1 / dpNorm;
            lenNQ *= rad;

            //scale this vector by the length and return the sum of the vert plus the new quoin
            nQ.Scale(-lenNQ);
            return vPos.Plus(nQ);
        }

        //Returns the radius
        public static double CalcCircleRadius(vec2 start, vec2 end, vec2 center)
        {
            vec2 dStart = center.To(start);
            vec2 dEnd = center.To(end);
            double radStart = dStart.Len();
            double radEnd = dEnd.Len();
            // The two radii may differ by up to 0.01 world units before the arc is rejected. A
            // return of 0 signals failure, so callers cannot tell it apart from a true zero
            // radius.
            if (Math.Abs(radStart - radEnd) > 0.01)
            {
                System.Console.WriteLine("WARNING! GeomHelper.CalcCircleRadius() found non-equidistant start and end arc points!: " + radStart + "," + radEnd);
                return 0;
            };

            return radStart;
        }

        /// <summary>
        /// Output holder for the swept tests: t is the hit time, q the position along the segment,
        /// and s the approach sign.
        /// </summary>
        public class SweepTestResults
        {
            public double t;
            public double q;
            public double s;

            public SweepTestResults()
            {
                // Starting every field at 2, which is outside the [0,1] ranges the sweep accepts,
                // makes an untouched result easy to recognise. The sweeps only overwrite these
                // fields when they find a hit.
                t = 2; q = 2; s = 2;
            }
        }

        //CalculateFirstIntersection_StaticPointSweptLine()
        public static bool CalculateFirstIntersection_StaticPointSweptLine(
            GeomHelper.SweepTestResults outObj, double startT, double vSign,
            vec2 a0, vec2 aV, vec2 b0, vec2 bV, 
            vec2 p, vec2 p0, vec2 v0, vec2 p1, vec2 v1)
        {
            // The segment runs from a0 to b0 with endpoint velocities aV and bV over t in [0,1],
            // and p stays fixed. The method first solves for the segment parameter q of the
            // material point that can reach p. It then projects p onto that point's path to get
            // the time. The earliest time in [startT, 1] wins. When vSign is non-zero, a candidate
            // also has to approach from the side that vSign selects.
            vec2 bMinusAV = bV.To(aV);
            vec2 bMinusA = a0.To(b0);
            vec2 aToP = a0.To(p);

            // Requiring p, a point on the moving segment and its velocity to be collinear gives a
            // quadratic in the segment parameter. These are its coefficients, built from perp-dot
            // products of the relative positions and velocities.
            double pA = bMinusAV.PerpDot(bMinusA);
            double pB = aToP.PerpDot(bMinusAV) - aV.PerpDot(bMinusA);
            double pC = aV.PerpDot(aToP);

            List<double> tList = new List<double>();
            int numOfRoots = SolveQuadratic_Stable(pA, pB, pC, tList);

            // The best-so-far time starts at 2, above any accepted time, so the first valid root
            // always replaces it.
            double id_t = 2;
            double id_q = 2;

            double id_s = 0;

            bool id_isSet = false;

            for (int i = 0; i < numOfRoots; i++)
            {
                double ti = tList[i];
                // Roots are segment parameters, so only values within [0,1] (widened by the
                // epsilon) correspond to points on the segment itself.
                if ((-HACKY_FLOAT_EPSILON > ti) || (ti > (1 + HACKY_FLOAT_EPSILON))) //if ti is outside of q range, discard..
                {
                    continue;
                }

                // aPrime is the point at fraction ti of the segment at t=0. aPrime_V is that
                // point's velocity, interpolated between the endpoint velocities.
                vec2 aPrime_num = bMinusA.Clone();
                aPrime_num.Scale(ti);
                vec2 aPrime = a0.Plus(aPrime_num);

                vec2 aPrime_V_num = bMinusAV.Clone();
                aPrime_V_num.Scale(-ti);
                vec2 aPrime_V = aV.Plus(aPrime_V_num);

                vec2 pMinusAPrime = aPrime.To(p);
                // The projection of p onto the path aPrime + aPrime_V*t gives the time the point
                // is closest to p. A near-zero speed leaves no meaningful time, so that root is
                // skipped.
                double tj = pMinusAPrime.Dot(aPrime_V);
                double tjLenSq = aPrime_V.LenSq();
                if (Math.Abs(tjLenSq) <= HACKY_FLOAT_EPSILON)
                {
                    continue;
                }
                tj /= tjLenSq;


                // Keeps only times inside [startT, 1] that are strictly earlier than the current
                // best. This is how the loop ends up with the earliest hit.
                if ((tj < startT - HACKY_FLOAT_EPSILON) ||
                    (tj > (1 + HACKY_FLOAT_EPSILON)) ||
                    (tj >= id_t))
                {
                    continue;
                }

                //Now, if we're not in st mode, figure out if we're moving towards a valid approach
                //otherwise, go upstairs and record the hit
                double vSeg = 0;
                // When vSign is 0 the direction test is skipped entirely and s is reported as 0.
                if (vSign != 0)
                {
                    //first calc the vertical direction of the velocity decomposition
                    vec2 bminusaV = bMinusAV.Clone();
                    // Scaling by -tj before taking the perpendicular combines the initial edge and
                    // its velocity term into a single perpendicular for time tj.
                    bminusaV.Scale(-tj);
                    vec2 vDir = bMinusA.Perp().Plus(bminusaV.Perp());

                    //calc the current position of both points..
                    vec2 p0_num = v0.Clone();
                    p0_num.Scale(tj);
                    vec2 p1_num = v1.Clone();
                    p1_num.Scale(tj);

                    vec2 p0Cur = p0.Plus(p0_num);
                    vec2 p1Cur = p1.Plus(p1_num);

                    //Then find the tangent vectors between p and those cur point
                    vec2 p0Tan = p.To(p0Cur);
                    vec2 p1Tan = p.To(p1Cur);

                    //so if dot(d, normal) < 0 then negate d
                    vec2 d = vDir.Clone();
                    // d is turned so that it points along the hit point's velocity. If d is almost
                    // perpendicular to that velocity, its orientation is undefined and the
                    // candidate is dropped.
                    double dDotAPVNorm = d.Dot(aPrime_V);
                    if (Math.Abs(dDotAPVNorm) < HACKY_FLOAT_EPSILON)
                    {
                        continue;
                    }
                    if (dDotAPVNorm < 0)
                    {
                        d.Scale(-1);
                    }

                    //then get the normal they bound with
                    p0Tan.Normalize();
                    // After both normalisations, their sum bisects the directions from p to the
                    // two neighbouring points at time tj. If they point in opposite directions,
                    // the sum vanishes and the candidate is dropped.
                    p1Tan.Normalize();
                    vec2 nP = p0Tan.Plus(p1Tan);
                    double nPLen = nP.Len();
                    if (Math.Abs(nPLen) <= HACKY_FLOAT_EPSILON)
                    {
                        System.Console.WriteLine("WARNING! GeomHelper.CalculateFirstIntersection_StaticPointSweptLine() found a null normal: " + nP.ToString());
                        continue;
                    }
                    nP.Scale(1 / nPLen);

                    // A non-negative projection (within the epsilon) is kept only when vSign is
                    // positive, and a negative projection is kept only when vSign is negative.
                    double dpN = nP.Dot(d);
                    if (dpN > -HACKY_FLOAT_EPSILON)
                    {
                        if (vSign < 0)
                        {
                            continue;
                        }
                    }
                    else if (dpN < HACKY_FLOAT_EPSILON)
                    {
                        if (0 < vSign)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        System.Console.WriteLine("WARNING! GeomHelper.CalculateFirstIntersection_StaticPointSweptLine() found a perp velocity: " + dpN);
                        continue;
                    }

                    // The sign of the velocity along the perpendicular becomes s. It is normalised
                    // to exactly +1 or -1, and a near-zero value discards the candidate.
                    vSeg = (-1) * aPrime_V.Dot(vDir);
                    if (Math.Abs(vSeg) <= HACKY_FLOAT_EPSILON)
                    {
                        continue;
                    }
                    vSeg = vSeg / Math.Abs(vSeg);
                }

                // Because of the tj < id_t filter above, each accepted candidate is earlier than
                // the previous one, so the last write is the earliest hit.
                id_t = tj;
                id_q = ti;
                id_s = vSeg;
                id_isSet = true;
            }

            // outObj is written only on success; on failure it keeps whatever values it had before
            // the call.
            if (id_isSet)
            {
                outObj.t = id_t;
                outObj.q = id_q;
                outObj.s = id_s;
                return true;
            }
            else return false;

        }



        /// <summary>
        /// Same sweep as CalculateFirstIntersection_StaticPointSweptLine up to the orientation of
        /// d. The difference is the side test: instead of a single bisector, it takes the
        /// perpendicular of each tangent from p to the neighbouring points, and tests both against
        /// d.
        /// </summary>
        public static bool CalculateFirstIntersection_StaticPointSweptLine_FUCKED(
            GeomHelper.SweepTestResults outObj, double startT, double vSign,
            vec2 a0, vec2 aV, vec2 b0, vec2 bV,
            vec2 p, vec2 p0, vec2 v0, vec2 p1, vec2 v1)
        {
            vec2 bMinusAV = bV.To(aV);
            vec2 bMinusA = a0.To(b0);
            vec2 aToP = a0.To(p);

            double pA = bMinusAV.PerpDot(bMinusA);
            double pB = aToP.PerpDot(bMinusAV) - aV.PerpDot(bMinusA);
            double pC = aV.PerpDot(aToP);

            List<double> tList = new List<double>();
            int numOfRoots = SolveQuadratic_Stable(pA, pB, pC, tList);

            double id_t = 2;
            double id_q = 2;

            double id_s = 0;

            bool id_isSet = false;

            for (int i = 0; i < numOfRoots; i++)
            {
                double ti = tList[i];
                if ((-HACKY_FLOAT_EPSILON > ti) || (ti > (1 + HACKY_FLOAT_EPSILON))) //if ti is outside of q range, discard..
                {
                    continue;
                }

                vec2 aPrime_num = bMinusA.Clone();
                aPrime_num.Scale(ti);
                vec2 aPrime = a0.Plus(aPrime_num);

                vec2 aPrime_V_num = bMinusAV.Clone();
                aPrime_V_num.Scale(-ti);
                vec2 aPrime_V = aV.Plus(aPrime_V_num);

                vec2 pMinusAPrime = aPrime.To(p);
                double tj = pMinusAPrime.Dot(aPrime_V);
                double tjLenSq = aPrime_V.LenSq();
                if (Math.Abs(tjLenSq) <= HACKY_FLOAT_EPSILON)
                {
                    continue;
                }
                tj /= tjLenSq;


                if ((tj < startT - HACKY_FLOAT_EPSILON) ||
                    (tj > (1 + HACKY_FLOAT_EPSILON)) ||
                    (tj >= id_t))
                {
                    continue;
                }

                //Now, if we're not in st mode, figure out if we're moving towards a valid approach
                //otherwise, go upstairs and record the hit
                double vSeg = 0;
                if (vSign != 0)
                {
                    //first calc the vertical direction of the velocity decomposition
                    vec2 bminusaV = bMinusAV.Clone();
                    bminusaV.Scale(-tj);
                    vec2 vDir = bMinusA.Perp().Plus(bminusaV.Perp());

                    //calc the current position of both points..
                    vec2 p0_num = v0.Clone();
                    p0_num.Scale(tj);
                    vec2 p1_num = v1.Clone();
                    p1_num.Scale(tj);

                    vec2 p0Cur = p0.Plus(p0_num);
                    vec2 p1Cur = p1.Plus(p1_num);

                    //Then find the tangent vectors between p and those cur point
                    vec2 p0Tan = p.To(p0Cur);
                    vec2 p1Tan = p.To(p1Cur);

                    //so if dot(d, normal) < 0 then negate d
                    vec2 d = vDir.Clone();
                    double dDotAPVNorm = d.Dot(aPrime_V);
                    if (Math.Abs(dDotAPVNorm) < HACKY_FLOAT_EPSILON)
                    {
                        continue;
                    }
                    if (dDotAPVNorm < 0)
                    {
                        d.Scale(-1);
                    }

                    //then get the normal they bound with
                    vec2 localOutP = p0Tan.Perp();
                    vec2 localOutP1 = p1Tan.Perp();
                    localOutP1.Scale(-1);

                    double dp0 = localOutP.Dot(d);
                    double dp1 = localOutP1.Dot(d);
                    // Both dot products at or above -epsilon count as a positive approach, and
                    // both at or below +epsilon as a negative one. Each is then accepted only for
                    // the matching sign of vSign.
                    if (-HACKY_FLOAT_EPSILON <= dp0 && (-HACKY_FLOAT_EPSILON <= dp1))
                    {
                        if (vSign < 0)
                        {
                            continue;
                        }
                    }
                    else if (dp0 <= HACKY_FLOAT_EPSILON && (dp1 <= HACKY_FLOAT_EPSILON))
                    {
                        if (0 < vSign)
                        {
                            continue;
                        }
                    }
                    else if (Math.Abs(dp0) <= HACKY_FLOAT_EPSILON)
                    {
                        if (Math.Abs(dp1) <= HACKY_FLOAT_EPSILON)
                        {
                            System.Console.WriteLine("WARNING! GeomHelper.CalculateFirstIntersection_StaticPointSweptLine() found a PENETRATING INTERSECTION: " +
                                vSign + " .. " + dp0 + "," + dp1);
                            continue;
                        }
                        else if (-HACKY_FLOAT_EPSILON <= dp1)
                        {
                            if (vSign < 0)
                            {
                                continue;
                            }
                        }
                        else if (dp1 <= HACKY_FLOAT_EPSILON)
                        {
                            if (0 < vSign)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            System.Console.WriteLine("WARNING! GeomHelper.CalculateFirstIntersection_StaticPointSweptLine() found some INSANE SHIT with dp1: " +
                                vSign + " .. " + dp0 + "," + dp1);
                            continue;
                        }
                    }
                    else if (!(Math.Abs(dp1) <= HACKY_FLOAT_EPSILON))
                    {
                        // Reached when one of dp0 and dp1 lies above the epsilon and the other
                        // below its negative, so the two sides disagree and the candidate is
                        // dropped.
                        System.Console.WriteLine("WARNING! GeomHelper.CalculateFirstIntersection_StaticPointSweptLine() found a CRAZY FUCKED UP THING: " +
                            vSign + " .. " + dp0 + "," + dp1);
                        continue;
                    }
                    else if (-HACKY_FLOAT_EPSILON <= dp0)
                    {
                        if (vSign < 0)
                        {
                            continue;
                        }
                    }
                    else if (dp0 <= HACKY_FLOAT_EPSILON)
                    {
                        if (0 < vSign)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        System.Console.WriteLine("WARNING! GeomHelper.CalculateFirstIntersection_StaticPointSweptLine() found some INSANE SHIT with dp0: " + 
                            vSign + " .. " + dp0 + "," + dp1);
                        continue;
                    }



                    // Same normalisation to +1 or -1 as in the first variant.
                    vSeg = (-1) * aPrime_V.Dot(vDir);
                    if (Math.Abs(vSeg) <= HACKY_FLOAT_EPSILON)
                    {
                        continue;
                    }
                    vSeg = vSeg / Math.Abs(vSeg);
                }

                id_t = tj;
                id_q = ti;
                id_s = vSeg;
                id_isSet = true;
            }

            if (id_isSet)
            {
                outObj.t = id_t;
                outObj.q = id_q;
                outObj.s = id_s;
                return true;
            }
            else return false;

        }


        /// <summary>
        /// Appends the real roots of a*t^2 + b*t + c to tList and returns how many it appended; the
        /// list is not cleared first. For two roots, it computes the one that avoids cancelling -b
        /// against the square root, and gets the other from the product of roots c/a. For example,
        /// a=1, b=3, c=2 gives -2 directly and 2/(1*-2) = -1, so tList gains -1 and then -2.
        /// </summary>
        public static int SolveQuadratic_Stable(double a, double b, double c, List<double> tList)
        {
            if (a != 0)
            {
                // A negative discriminant means no real roots. A zero discriminant still reports
                // 2, with the repeated root listed twice.
                double inner = (b * b) - (4 * a * c);
                if (inner < 0)
                {
                    return 0;
                }

                //calc two roots..
                if (0 < b) //P positive
                {
                    // With b positive, -b minus the square root adds two values of the same sign,
                    // so no precision is lost. The division c/(a*anum) cannot divide by zero here,
                    // because anum is at least -b/a in magnitude.
                    double anum = (-b - Math.Sqrt(inner)) / (2 * a);
                    tList.Add(c / (a * anum));
                    tList.Add(anum);
                }
                else if (b < 0) //P negative
                {
                    double anum = (-b + Math.Sqrt(inner)) / (2 * a);
                    tList.Add(anum);
                    tList.Add(c / (a * anum));
                }
                else //P zero
                {
                    // With b zero there is no cancellation to avoid, so the textbook formula is
                    // used for both roots.
                    tList.Add((-b + Math.Sqrt(inner)) / (2 * a));
                    tList.Add((-b - Math.Sqrt(inner)) / (2 * a));
                }

                return 2;
            }
            else if (b != 0)
            {
                //t = -c / b
                tList.Add(-c / b);
                // If both a and b are zero, the function falls through and reports no roots, even
                // when c is also zero.
                return 1;
            }
            return 0;
        }

        public static double SignedArea(double ax, double ay, double bx,
                                        double by, double cx, double cy)
        {
            // Cross product of (b - a) and (c - a), which is twice the signed area of triangle
            // abc. For example, a=(0,0), b=(1,0), c=(0,1) gives 1: positive when c is
            // counter-clockwise of the direction from a to b, and zero when the three points are
            // collinear.
            return (bx - ax) * (cy - ay) - (cx - ax) * (by - ay);
        }

        //This method returns +T or -T, which is the distance along the position vector to the collision point
        //Components: position, direction
        public static double RayRayIntersection(double x0, double y0, double dx0, double dy0, double x1, double y1, double dx1, double dy1)
        {
            //SOURCE OF ALL TRUTH!
            //https://stackoverflow.com/questions/2931573/determining-if-two-rays-intersect
            //see also: https://stackoverflow.com/questions/563198/how-do-you-detect-where-two-line-segments-intersect?rq=1
            //perpDot also = crossdot

            //ray ray intersetion in 2d: https://math.stackexchange.com/questions/1335042/finding-the-point-of-intersection-between-two-xy-vectors-in-2d-space
            //its really the stackoverflow answer, right. perp dots of relative position vectors with directions

            double bMinAx = x1 - x0;
            // Offset from the first ray's origin to the second ray's origin.
            double bMinAy = y1 - y0;

            //also cross dot
            double perpDot = dx0 * dy1 - dy0 * dx1;
            double p = perpDot * perpDot;

            double l = dx0 * dx0 + dy0 * dy0;
            double m = dx1 * dx1 + dy1 * dy1;

            // A zero cross product means the directions are parallel or one of them is zero, so no
            // single crossing exists.
            if (perpDot != 0)
            {
                // The result is in units of the first direction vector, not normalised, and can be
                // negative for a crossing behind the origin. For example, origin (0,0) with
                // direction (1,0) against origin (2,-1) with direction (0,1) gives 2, meaning the
                // point (2,0).
                double tInters = (bMinAx * dy1 - bMinAy * dx1) / perpDot;

                //the intersection point is tInters along the ray..
                return tInters;
            }

            // The parallel case returns -1, which has the same value as a genuine crossing one
            // direction-length behind the origin.
            return -1;
        }

        /// <summary>
        /// Finds the first parameter along the segment from (x0,y0) to (x1,y1) at which it enters
        /// the circle, in units of that segment. The result is not capped at 1. For example, (-5,0)
        /// to (5,0) against the unit circle at the origin gives (50 - 10)/100 = 0.4, which is the
        /// point (-1,0).
        /// </summary>
        public static double RayCircleIntersection(double x0, double y0, double x1, double y1, double x, double y, double r)
        {
            double dirX = x1 - x0;
            double dirY = y1 - y0;
            double dirLenSq = dirX * dirX + dirY * dirY;
            if (dirLenSq == 0)
            {
                System.Console.WriteLine("WARNING! GeomHelper.RayCircleIntersection() was passed a null direction");
                return -1;
            }
            double g0TcX = x0 - x;
            double g0TcY = y0 - y;

            // Dot of the start offset with the direction, and squared distance to the centre minus
            // r squared. These are the half-b and c terms of the quadratic for the entry point.
            double coneAxis = g0TcX * dirX + g0TcY * dirY;
            double coneProjLenSq = g0TcX * g0TcX + g0TcY * g0TcY - r * r;
            // A start outside the circle that is moving away from the centre cannot hit it, so the
            // square root is skipped.
            if ((0 < coneProjLenSq) && (0 < coneAxis))
            {
                return -1;
            }

            //cone gradient
            double coneGradSq = coneAxis * coneAxis - dirLenSq * coneProjLenSq;
            // A negative discriminant means the line misses the circle.
            if (coneGradSq < 0.0f)
            {
                return -1;
            }

            // Taking the smaller root gives the entry point rather than the exit point.
            double coneProjLambda = (-coneAxis - System.Math.Sqrt(coneGradSq)) / dirLenSq;

            // A negative entry parameter means the start already lies inside the circle, so the
            // contact is reported at 0.
            if (coneProjLambda < 0)
            {
                return 0;
            }
            return coneProjLambda;
        }

        public static bool IntersectSegSeg_Safe(double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3)
        {
            // Endpoints 2 and 3 must lie on opposite sides of the line through 0 and 1, or touch
            // it. Then endpoints 0 and 1 must do the same with respect to the line through 2 and
            // 3. The epsilon compares a product of two areas, so touching at an endpoint counts as
            // an intersection.
            if (SignedArea(x0, y0, x1, y1, x2, y2) * SignedArea(x0, y0, x1, y1, x3, y3) <= GeomHelper.HACKY_FLOAT_EPSILON)
            {
                if (SignedArea(x2, y2, x3, y3, x0, y0) * SignedArea(x2, y2, x3, y3, x1, y1) <= GeomHelper.HACKY_FLOAT_EPSILON)
                {
                    return true;
                }
            }
            return false;

        }
    }
}
