/*
 * Iteratively adjusts per-halfedge contour parameters so the offset contour stays valid, then
 * derives export data for geometry groups. The parameters are the offset thickness, bevelS at an
 * edge's start, and bevelT, which is stored on an edge but measures back from the end of its
 * previous edge. The constraint methods read and write the shared solver_* fields of neighbouring
 * halfedges and return the size of the change or violation they handled. The anti-buckling path
 * depends on call order: it zeroes solver_thickJ on three edges, lets the S and T calculators fill
 * those gradients, then reads them to size and spread its correction. The export half creates one
 * group per component found, picks each group's collision contour by signed area, and computes
 * mass, centroid and inertia for dynamic groups.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TestApp.math;
using TestApp.editor;
using TestApp.editor.ExportedData;

namespace TestApp.editor.DCEL
{
    public partial class DCEL_Model
    {
		/// <summary>
		/// Seeds bevelS and bevelT on curEdge for a concave joint. Both edges' lines are shifted
		/// along their normals by their thickness, and their crossing p is pushed further from the
		/// joint vertex. A ray from that point along the sum of the two directions is then cut
		/// against each shifted line. Example: prevEdge length 10 and a cut 8 along its shifted
		/// line give bevelT = 1 - 8/10 = 0.2.
		/// </summary>
		private void SolveContoursHelper_InitConcaveBevel(DCEL_Halfedge curEdge)
		{
			DCEL_Halfedge prevEdge = curEdge.prev;
			vec2 v1 = GetHalfedgeStartPos(prevEdge);
			vec2 v2 = GetHalfedgeStartPos(curEdge);

			vec2 d1 = prevEdge.solver_edgedir;
			vec2 d2 = curEdge.solver_edgedir;
			vec2 n1 = d1.Perp();
			vec2 n2 = d2.Perp();
			double t = prevEdge.solver_thickness;
			double s = curEdge.solver_thickness;

			// Bevel Calculations
			double sinAngle = d1.Dot(d2.Perp());
			// A cross product near zero means the edges are parallel, so the shifted lines have no
			// usable crossing; the method returns and the bevel fields keep their previous values.
			if (Math.Abs(sinAngle) < 1e-6)
			{
				Console.WriteLine("WARNING!! DCEL_Model.SolveContoursHelper_InitConcaveBevel() hit an unhandled parallel joint!: " + sinAngle + "," + curEdge.UID);
				return;
			}
			// src and c_ are the starts of the previous and current edges moved out by their
			// thicknesses; tParam then places p on both shifted lines, measured along d2 from c_.
			vec2 src = new vec2(v1.x + t * n1.x, v1.y + t * n1.y);
			vec2 c_ = new vec2(v2.x + s * n2.x, v2.y + s * n2.y);

			vec2 srcToC = src.To(c_);
			double tParam = srcToC.Dot(d1.Perp()) / sinAngle;

			vec2 p = new vec2(c_.x + tParam * d2.x, c_.y + tParam * d2.y);
			vec2 tanSum = d1.Plus(d2);

			// the bevel ray starts at p, pushed away from the joint vertex by the concave bevel offset
			vec2 pToC = v2.To(p);
			// This gives q = p + k*(p - v2) with k = parametricConcaveBevelOffset; with k = 0 the
			// ray starts at the corner p itself.
			pToC.Scale(parametricConcaveBevelOffset);

			vec2 q = p.Plus(pToC);

			// Each intersection's t0 is the parameter along the first line passed, so isxn1 is
			// measured from src along d1 and isxn2 from c_ along d2.
			InflatedSurfaceIntersectionPoint isxn1 = IntersectLineLine(src, d1, q, tanSum);

			InflatedSurfaceIntersectionPoint isxn2 = IntersectLineLine(c_, d2, q, tanSum);

			if (isxn1.isParallel || isxn2.isParallel)
			{
				Console.WriteLine("WARNING!! DCEL_Model.SolveContoursHelper_InitConcaveBevel() hit a parallel miter/bevel..?! " + curEdge.UID + " .. " + isxn1.isParallel + "," + isxn2.isParallel);
				return;
			}
			// Dividing by edge length turns the parameters into fractions of each edge.
			curEdge.solver_bevelS = isxn2.t0 / curEdge.solver_edgelen;
			curEdge.solver_bevelT = 1.0 - isxn1.t0 / prevEdge.solver_edgelen;
		}

		/// <summary>
		/// bevelS is the fraction from this edge's start where the start bevel ends, and 1 -
		/// next.bevelT is where the end bevel begins. Example: bevelS 0.7 and next.bevelT 0.4 give
		/// 0.7 &gt; 0.6, so bevelS becomes 0.65 and next.bevelT becomes 0.35. Pairs that do not
		/// cross are left alone.
		/// </summary>
		private void SolveContoursHelper_SolveConcaveBevelPair(DCEL_Halfedge edge)
		{
			// The bevel pair on this edge has become inverted, so we need to fix it
			// so that bevelS >= bevelT by easing to the midpoint of those 2 parameter values
			double bevelS = edge.solver_bevelS;
			double bevelT = 1.0 - edge.next.solver_bevelT;
			if (bevelS > bevelT)
			{
				double midpoint = (bevelS + bevelT) / 2.0;
				edge.solver_bevelS = midpoint;
				edge.next.solver_bevelT = 1.0 - midpoint;
			}
		}

		/// <summary>
		/// Measures, from this edge's offset start, where the end joint cuts the offset line and
		/// shrinks bevelS so its length does not pass that point. Example: length 10, bevelS 0.5 (5
		/// units) and t = 4 give bevelS 0.4. The T calculation also writes solver_thickJ values as
		/// a side effect.
		/// </summary>
		private void SolveContoursHelper_SolveConcaveBevel_FixedT(DCEL_Halfedge edge)
		{
			vec2 pStart = GetHalfedgeStartPos(edge);
			vec2 dir = edge.solver_edgedir;
			vec2 normal = dir.Perp();
			double w = edge.solver_thickness;
			vec2 pIsct = new vec2(pStart.x + w * normal.x, pStart.y + w * normal.y);

			double t = SolveContoursHelper_SolveAntiBucklingConstraintHelper_CalcTAndSetupGradients(edge, pIsct);

			// We want to make sure our edge doesn't stick out too far past t 
			// and cause clipping, so we'll use the antibuckling constraint calculation
			// to backproject what is the maximum s-value we can use on this edge with
			// the current t-value
			double sLen = edge.solver_bevelS * edge.solver_edgelen;
			if (t < sLen)
			{
				edge.solver_bevelS = t / edge.solver_edgelen;
			}
		}

		/// <summary>
		/// Mirror of the fixed-T case, which lowers the end bevel on next instead. Example: length
		/// 10, next.bevelT 0.5 (end bevel starting at 5) and s = 6 give next.bevelT = 1 - 0.6 =
		/// 0.4. The S calculation may also write solver_thickJ values.
		/// </summary>
		private void SolveContoursHelper_SolveConcaveBevel_FixedS(DCEL_Halfedge edge)
		{
			vec2 pStart = GetHalfedgeStartPos(edge);
			vec2 dir = edge.solver_edgedir;
			vec2 normal = dir.Perp();
			double w = edge.solver_thickness;
			vec2 pIsct = new vec2(pStart.x + w * normal.x, pStart.y + w * normal.y);

			double s = SolveContoursHelper_SolveAntiBucklingConstraintHelper_CalcSAndSetupGradients(edge, pIsct);

			// We want to make sure our edge doesn't stick out too far past s 
			// and cause clipping, so we'll use the antibuckling constraint calculation
			// to backproject what is the maximum t-value we can use on this edge with
			// the current s-value
			double tLen = (1.0 - edge.next.solver_bevelT) * edge.solver_edgelen;
			if (tLen < s)
			{
				edge.next.solver_bevelT = 1.0 - s / edge.solver_edgelen;
			}
		}

		/// <summary>
		/// Raises thickness to minEdgeThickness and returns how much it grew, which is zero when it
		/// already met the minimum.
		/// </summary>
		private double SolveContoursHelper_SolveMinThicknessConstraint(DCEL_Halfedge edge)
		{
			double oldW = edge.solver_thickness;
			edge.solver_thickness = Math.Max(edge.solver_thickness, minEdgeThickness);
			return Math.Abs(edge.solver_thickness - oldW);
		}

		/// <summary>
		/// Clamps both bevel fractions up to thicknessBevelThreshold and returns the change
		/// converted to lengths. bevelS uses this edge's length and bevelT the previous edge's,
		/// since bevelT measures along that edge. Example: threshold 0.1 and bevelS 0.05 on a
		/// 20-long edge add 1.0.
		/// </summary>
		private double SolveContoursHelper_SolveMinThicknessBevelConstraint(DCEL_Halfedge edge)
		{
			double oldS = edge.solver_bevelS;
			double oldT = edge.solver_bevelT;
			edge.solver_bevelS = Math.Max(edge.solver_bevelS, thicknessBevelThreshold);
			edge.solver_bevelT = Math.Max(edge.solver_bevelT, thicknessBevelThreshold);
			return Math.Abs((edge.solver_bevelS - oldS) * edge.solver_edgelen) + Math.Abs((edge.solver_bevelT - oldT) * edge.prev.solver_edgelen);
		}

		/// <summary>
		/// Sets the previous, current and next thickness to their mean and returns the summed
		/// absolute change. Example: 1, 2 and 3 all become 2, returning 1 + 0 + 1 = 2.
		/// </summary>
		private double SolveContoursHelper_SolveColinearEdgeConstraint(DCEL_Halfedge edge)
		{
			DCEL_Halfedge prevEdge = edge.prev;
			DCEL_Halfedge curEdge = edge;
			DCEL_Halfedge nextEdge = edge.next;

			double avgThick = (prevEdge.solver_thickness + curEdge.solver_thickness + nextEdge.solver_thickness) / 3.0;
			double oldThickPrev = prevEdge.solver_thickness;
			double oldThickCur = curEdge.solver_thickness;
			double oldThickNext = nextEdge.solver_thickness;
			prevEdge.solver_thickness = avgThick;
			curEdge.solver_thickness = avgThick;
			nextEdge.solver_thickness = avgThick;

			return Math.Abs(prevEdge.solver_thickness - oldThickPrev) +
				Math.Abs(curEdge.solver_thickness - oldThickCur) +
				Math.Abs(nextEdge.solver_thickness - oldThickNext);
		}

		/// <summary>
		/// Two-edge version across the joint at this edge's start. Example: 1 and 3 both become 2,
		/// returning 2.
		/// </summary>
		private double SolveContoursHelper_SolveColinearJointConstraint(DCEL_Halfedge edge)
		{
			DCEL_Halfedge prevEdge = edge.prev;
			DCEL_Halfedge curEdge = edge;

			double avgThick = (prevEdge.solver_thickness + curEdge.solver_thickness) / 2.0;
			double oldThickPrev = prevEdge.solver_thickness;
			double oldThickCur = curEdge.solver_thickness;
			prevEdge.solver_thickness = avgThick;
			curEdge.solver_thickness = avgThick;

			return Math.Abs(prevEdge.solver_thickness - oldThickPrev) +
				Math.Abs(curEdge.solver_thickness - oldThickCur);
		}

		/// <summary>
		/// Enforces two linear inequalities at the joint between edge.prev and edge. They use the
		/// dot (LiLe) and perpendicular (LiRe) products of the two directions, the end-bevel length
		/// on edge.prev (RiLe) and the start-bevel length on edge (LiRi). Each violated inequality
		/// gets one projection step and adds its absolute error to the result; 0 means neither was
		/// violated.
		/// </summary>
		private double SolveContoursHelper_SolveAntiPinchingConstraint(DCEL_Halfedge edge)
		{
			DCEL_Halfedge curEdge = edge.prev;
			DCEL_Halfedge oppEdge = edge;
			double p = curEdge.solver_thickness;
			double q = oppEdge.solver_thickness;
			vec2 v1 = curEdge.solver_edgedir;
			vec2 v2 = oppEdge.solver_edgedir;
			double LiLe = v1.Dot(v2);
			double LiRe = v1.Dot(v2.Perp());
			// RiLe and LiRi are read once here, so the second inequality is evaluated with the
			// values from before the first correction.
			double RiLe = edge.solver_bevelT * curEdge.solver_edgelen;
			double LiRi = edge.solver_bevelS * oppEdge.solver_edgelen;

			double errors = 0;
			// These weights scale how far each variable moves: kLiLe and kLiRi for the bevel
			// lengths and kLiRe for a thickness, which therefore moves half as far per unit of
			// gradient.
			const double kLiLe = 1.0;
			const double kLiRi = 1.0;
			const double kLiRe = 0.5;

			// AKA: q*LiRe + LiRi*LiLe + RiLe >= 0
			// can change RiLe, LiRi and the opposite edge's thickness

			double error1 = q * LiRe + LiRi * LiLe + RiLe;
			if (error1 < 0.0)
			{
				// Constraint Occured
				// Lambda = (-JV)/(J*M*J')

				double liLeGradient = 1;
				double liReGradient = LiLe;
				double liRePGradient = LiRe;
				double gradientSqLength = (kLiLe * liLeGradient * liLeGradient + kLiRi * liReGradient * liReGradient + kLiRe * liRePGradient * liRePGradient);
				double gradientSqLengthInv = 1.0 / (gradientSqLength + 1e-6);

				double lambda = 1.0;
				// Moving each variable by weightedV times its weight and gradient cancels the
				// linear error. Example: error1 = -2, LiLe = 0 and LiRe = 1 give a squared length
				// of 1.5 and weightedV of about 1.333. RiLe then grows by 1.333 and q by 0.667,
				// which sum to 2. The 1e-6 keeps the division finite for a zero gradient.
				double weightedV = -error1 * lambda * gradientSqLengthInv;

				// Length changes are divided by edge length to turn them back into bevel
				// fractions.
				edge.solver_bevelT += weightedV * kLiLe * liLeGradient / curEdge.solver_edgelen;
				edge.solver_bevelS += weightedV * kLiRi * liReGradient / oppEdge.solver_edgelen;
				oppEdge.solver_thickness += weightedV * kLiRe * liRePGradient;

				errors += Math.Abs(error1);
			}

			// AKA: p*LiRe + RiLe*LiLe + LiRi >= 0

			double error2 = p * LiRe + RiLe * LiLe + LiRi;
			// Same step for the mirrored inequality, where the gradients swap: LiLe now multiplies
			// RiLe, LiRi has gradient 1, and the previous edge's own thickness p moves.
			if (error2 < 0.0)
			{
				// Constraint Occured
				// Lambda = (-JV)/(J*M*J')
				double tiGradient = LiLe;
				double riGradient = 1;
				double liGradient = LiRe;
				double gradientSqLength = (kLiLe * tiGradient * tiGradient + kLiRi * riGradient * riGradient + kLiRe * liGradient * liGradient);
				double gradientSqLengthInv = 1.0 / (gradientSqLength + 1e-6);

				double lambda = 1.0;
				double weightedV = -error2 * lambda * gradientSqLengthInv;

				edge.solver_bevelT += weightedV * kLiLe * tiGradient / curEdge.solver_edgelen;
				edge.solver_bevelS += weightedV * kLiRi * riGradient / oppEdge.solver_edgelen;
				curEdge.solver_thickness += weightedV * kLiRe * liGradient;

				errors += Math.Abs(error2);
			}

			return errors;
		}

		/// <summary>
		/// Requires that, along this edge's offset line, the start-joint cut s does not pass the
		/// end-joint cut t. If t &lt; s, one projection step spreads the correction over this
		/// edge's thickness and its neighbours' thickness or bevel fields, then returns |t - s|;
		/// otherwise it returns 0.
		/// </summary>
		private double SolveContoursHelper_SolveAntiBucklingConstraint(DCEL_Halfedge edge)
		{
			DCEL_Halfedge prevEdge = edge.prev;
			DCEL_Halfedge curEdge = edge;
			DCEL_Halfedge nextEdge = edge.next;

			vec2 pStart = GetHalfedgeStartPos(curEdge);
			vec2 dir = curEdge.solver_edgedir;
			vec2 normal = dir.Perp();
			double w = curEdge.solver_thickness;
			prevEdge.solver_thickJ = 0.0;
			curEdge.solver_thickJ = 0.0;
			nextEdge.solver_thickJ = 0.0;
			// o1 is the start vertex moved along the normal by the thickness; s and t are both
			// measured from it along the edge direction.
			vec2 o1 = new vec2(pStart.x + w * normal.x, pStart.y + w * normal.y);

			double s = SolveContoursHelper_SolveAntiBucklingConstraintHelper_CalcSAndSetupGradients(curEdge, o1);
			double t = SolveContoursHelper_SolveAntiBucklingConstraintHelper_CalcTAndSetupGradients(curEdge, o1);

			double error = t - s;
			if (error < 0.0)
			{
				// Constraint Occured
				double pW = prevEdge.solver_thickness;
				double cW = curEdge.solver_thickness;
				double nW = nextEdge.solver_thickness;
				double sGradLenSq = SolveContoursHelper_SolveAntiBucklingConstraintHelper_GetSquaredGradientLength_Prev(curEdge);
				double cGradLenSq = curEdge.solver_thickJ * curEdge.solver_thickJ;
				double tGradLenSq = SolveContoursHelper_SolveAntiBucklingConstraintHelper_GetSquaredGradientLength_Next(curEdge);
				// pW, cW and nW act as per-variable weights in both the squared gradient length
				// and the updates, so an edge with a larger thickness takes a larger share for the
				// same gradient.
				double gradientSqLength = pW * sGradLenSq + cW * cGradLenSq + nW * tGradLenSq;
				double gradientSqLengthInv = 1.0 / (gradientSqLength + 1e-6);

				double lambda = 1.0;
				double weightedV = -error * lambda * gradientSqLengthInv;

				curEdge.solver_thickness += weightedV * cW * curEdge.solver_thickJ;
				// The neighbour helpers receive weightedV already scaled by the neighbour weight
				// and supply the gradient themselves.
				SolveContoursHelper_SolveAntiBucklingConstraintHelper_Project_Prev(curEdge, weightedV * pW);
				SolveContoursHelper_SolveAntiBucklingConstraintHelper_Project_Next(curEdge, weightedV * nW);

				return Math.Abs(error);
			}

			return 0.0;
		}

		/// <summary>
		/// At a thickness_bevel joint the start-side share moves bevelS, with gradient 1 in length
		/// units divided back into a fraction. At concave_bevel, concave_regular and convex_regular
		/// joints it moves the previous edge's thickness along its solver_thickJ. Other joint types
		/// are untouched, matching the zero squared lengths returned for colinear, endcap and
		/// convex_bevel.
		/// </summary>
		private void SolveContoursHelper_SolveAntiBucklingConstraintHelper_Project_Prev(DCEL_Halfedge curEdge, double weightedD)
		{
			if (curEdge.solver_jointtype == HalfedgeJointType.thickness_bevel)
			{
				curEdge.solver_bevelS -= weightedD / curEdge.solver_edgelen;
			}
			else if (curEdge.solver_jointtype == HalfedgeJointType.concave_bevel ||
					 curEdge.solver_jointtype == HalfedgeJointType.concave_regular ||
					 curEdge.solver_jointtype == HalfedgeJointType.convex_regular)
			{
				curEdge.prev.solver_thickness += weightedD * curEdge.prev.solver_thickJ;
			}
		}

		/// <summary>
		/// End-side mirror: moves next.bevelT at a thickness_bevel joint, or the next edge's
		/// thickness for the same three joint types. The division uses this edge's length because
		/// that fraction measures along this edge.
		/// </summary>
		private void SolveContoursHelper_SolveAntiBucklingConstraintHelper_Project_Next(DCEL_Halfedge curEdge, double weightedD)
		{
			DCEL_Halfedge nextEdge = curEdge.next;
			if (nextEdge.solver_jointtype == HalfedgeJointType.thickness_bevel)
			{
				nextEdge.solver_bevelT -= weightedD / curEdge.solver_edgelen;
			}
			else if (nextEdge.solver_jointtype == HalfedgeJointType.concave_bevel ||
					 nextEdge.solver_jointtype == HalfedgeJointType.concave_regular ||
					 nextEdge.solver_jointtype == HalfedgeJointType.convex_regular)
			{
				nextEdge.solver_thickness += weightedD * nextEdge.solver_thickJ;
			}
		}

		/// <summary>
		/// Squared gradient for the start-side variable, matching what Project_Prev moves. It is 1
		/// for bevelS, 0 where nothing moves, and otherwise the square of the previous edge's
		/// solver_thickJ written by the S calculation.
		/// </summary>
		private double SolveContoursHelper_SolveAntiBucklingConstraintHelper_GetSquaredGradientLength_Prev(DCEL_Halfedge curEdge)
		{
			if (curEdge.solver_jointtype == HalfedgeJointType.colinear)
			{
				return 0.0;
			}
			else if (curEdge.solver_jointtype == HalfedgeJointType.endcap)
			{
				return 0.0;
			}
			else if (curEdge.solver_jointtype == HalfedgeJointType.thickness_bevel)
			{
				return 1.0; // In this case, it is == bevelS derivative
			}
			else if (curEdge.solver_jointtype == HalfedgeJointType.convex_bevel)
			{
				return 0.0;
			}
			else
			{
				double pGrad = curEdge.prev.solver_thickJ;
				return pGrad * pGrad;
			}
		}

		/// <summary>
		/// End-side counterpart, reading the next edge's solver_thickJ written by the T
		/// calculation.
		/// </summary>
		private double SolveContoursHelper_SolveAntiBucklingConstraintHelper_GetSquaredGradientLength_Next(DCEL_Halfedge curEdge)
		{
			DCEL_Halfedge nextEdge = curEdge.next;
			if (nextEdge.solver_jointtype == HalfedgeJointType.colinear)
			{
				return 0.0;
			}
			else if (nextEdge.solver_jointtype == HalfedgeJointType.endcap)
			{
				return 0.0;
			}
			else if (nextEdge.solver_jointtype == HalfedgeJointType.thickness_bevel)
			{
				return 1.0; // In this case, it is == bevelT derivative
			}
			else if (nextEdge.solver_jointtype == HalfedgeJointType.convex_bevel)
			{
				return 0.0;
			}
			else
			{
				double sGrad = nextEdge.solver_thickJ;
				return sGrad * sGrad;
			}
		}

		/// <summary>
		/// Returns s, the parameter from o1 along this edge's direction where the start joint cuts
		/// the offset line, and records its gradients. A colinear joint gives 0, an endcap
		/// delegates to its cap, and a thickness bevel gives bevelS times edge length. Other joints
		/// intersect the previous edge's offset line. The previous edge's solver_thickJ is
		/// overwritten, while this edge's is added to so the S and T calls both contribute.
		/// </summary>
		private double SolveContoursHelper_SolveAntiBucklingConstraintHelper_CalcSAndSetupGradients(DCEL_Halfedge curEdge, vec2 o1)
		{
			DCEL_Halfedge prevEdge = curEdge.prev;
			double s = 0.0;
			if (curEdge.solver_jointtype == HalfedgeJointType.colinear)
			{
				s = 0.0;
			}
			else if (curEdge.solver_jointtype == HalfedgeJointType.endcap)
			{
				Endcap cap = LookupEndcap(GetHalfedgeStartVert(curEdge));
				s = cap.CalcSAndSetupGradient(curEdge);
			}
			else if (curEdge.solver_jointtype == HalfedgeJointType.thickness_bevel)
			{
				s = curEdge.solver_bevelS * curEdge.solver_edgelen;
			}
			else
			{
				vec2 pStart = GetHalfedgeStartPos(prevEdge);
				vec2 pIsct = GetHalfedgeStartPos(curEdge);
				vec2 prevDir = prevEdge.solver_edgedir;
				vec2 curDir = curEdge.solver_edgedir;
				vec2 prevNormal = prevDir.Perp();
				vec2 curNormal = curDir.Perp();
				double prevThickness = prevEdge.solver_thickness;
				double curThickness = curEdge.solver_thickness;
				double divisor = prevDir.Dot(curDir.Perp());
				// divisor is the cross product of the two directions; near zero the offset lines
				// are parallel, and the method returns 0 before any gradient is written.
				if (Math.Abs(divisor) < 1e-6)
				{
					Console.WriteLine("WARNING!! DCEL_Model.SolveThicknessHelper_SolveAntiBucklingConstraintHelper_CalcSAndSetupGradients() hit an unhandled parallel joint (prev)!: " + divisor + "," + curEdge.UID);
					return 0.0;
				}


				vec2 p = new vec2(pStart.x + prevThickness * prevNormal.x, pStart.y + prevThickness * prevNormal.y);
				vec2 pToO = p.To(o1);
				// tParam places the crossing of the two offset lines at o1 + tParam*curDir; for a
				// regular joint this is s itself.
				double tParam = pToO.Dot(prevDir.Perp()) / divisor;
				if (curEdge.solver_jointtype == HalfedgeJointType.convex_bevel)
				{
					vec2 q = new vec2(o1.x + tParam * curDir.x, o1.y + tParam * curDir.y);

					// the miter ray starts on the way from the joint to q, scaled by the convex bevel offset
					vec2 qToP = pIsct.To(q);
					// The bevel ray starts at the joint vertex plus k times the vector to the
					// offset corner q, where k is parametricConvexBevelOffset.
					qToP.Scale(parametricConvexBevelOffset);

					// Clamp |qToP| to be at most maxRelativeMiterLength * w, w is the thickness of the base polygon at this point
					{
						// The limit is maxRelativeMiterLength times the sum of both edges'
						// thicknesses. Example: factor 2 with thicknesses 1 and 1 caps the offset
						// at 4, so a length-6 offset is rescaled to 4 in the same direction.
						double maxRelativeMiterOffsetLength = maxRelativeMiterLength * (prevThickness + curThickness);
						if (qToP.LenSq() > maxRelativeMiterOffsetLength * maxRelativeMiterOffsetLength)
						{
							qToP.Normalize();
							qToP.Scale(maxRelativeMiterOffsetLength);
						}

						vec2 rStart = pIsct.Plus(qToP);
						vec2 tanSum = prevDir.Plus(curDir);

						// s is measured from o1 along the current edge
						InflatedSurfaceIntersectionPoint isxn1 = IntersectLineLine(o1, curDir, rStart, tanSum);
						if (isxn1.isParallel)
						{
							Console.WriteLine("WARNING!! DCEL_Model.SolveThicknessHelper_SolveAntiBucklingConstraintHelper_CalcSAndSetupGradients() hit a parallel miter/bevel (prev)..?! " + curEdge.UID);
							return 0.0;
						}

						s = isxn1.t0;

						// Gradient of s with respect to the current edge's thickness
						double tsumx = tanSum.x;
						double tsumy = tanSum.y;
						double prevDirX = prevDir.x;
						double prevDirY = prevDir.y;
						double curDirX = curDir.x;
						double curDirY = curDir.y;
						double curDirDotPrevNormal = curDir.Dot(prevNormal);
						double tanSumDotCurNormal = tanSum.Dot(curNormal);
						double k = parametricConvexBevelOffset;
						// Only this edge's gradient is added in the convex bevel case; the
						// previous edge's solver_thickJ is not written here.
						curEdge.solver_thickJ += (-tsumy * (-k * (curDirX * (-prevDirX * curDirX - prevDirY * curDirY) / curDirDotPrevNormal - curDirY) - curDirY) +
							tsumx * (-k * (curDirY * (-prevDirX * curDirX - prevDirY * curDirY) / curDirDotPrevNormal + curDirX) + curDirX)) / tanSumDotCurNormal;
					}
				}
				else
				{
					s = tParam;
					// s is linear in both thicknesses for a regular joint, so these gradient terms
					// depend only on the two directions.
					prevEdge.solver_thickJ = 1.0 / divisor;
					curEdge.solver_thickJ += -1.0 * (prevDir.Dot(curDir) / divisor);
				}
			}
			return s;
		}

		/// <summary>
		/// Mirror of the S calculation for the end joint, returning t from o1 along this edge. A
		/// colinear joint gives the full edge length, and a thickness bevel gives (1 - next.bevelT)
		/// times edge length. Other joints intersect the next edge's offset line, which starts at
		/// the next edge's offset start p.
		/// </summary>
		private double SolveContoursHelper_SolveAntiBucklingConstraintHelper_CalcTAndSetupGradients(DCEL_Halfedge curEdge, vec2 o1)
		{
			DCEL_Halfedge nextEdge = curEdge.next;
			double t = 0.0;
			if (nextEdge.solver_jointtype == HalfedgeJointType.colinear)
			{
				t = 1.0 * curEdge.solver_edgelen;
			}
			else if (nextEdge.solver_jointtype == HalfedgeJointType.endcap)
			{
				Endcap cap = LookupEndcap(GetHalfedgeStartVert(nextEdge));
				t = cap.CalcTAndSetupGradient(nextEdge);
			}
			else if (nextEdge.solver_jointtype == HalfedgeJointType.thickness_bevel)
			{
				t = (1.0 - nextEdge.solver_bevelT) * curEdge.solver_edgelen;
			}
			else
			{
				vec2 pStart = GetHalfedgeStartPos(curEdge);
				vec2 pIsct = GetHalfedgeStartPos(nextEdge);
				vec2 curDir = curEdge.solver_edgedir;
				vec2 nextDir = nextEdge.solver_edgedir;
				vec2 curNormal = curDir.Perp();
				vec2 nextNormal = nextDir.Perp();

				double curThickness = curEdge.solver_thickness;
				double nextThickness = nextEdge.solver_thickness;
				double divisor = curDir.Dot(nextDir.Perp());
				// The parallel case returns 0 before any gradient is written.
				if (Math.Abs(divisor) < 1e-6)
				{
					Console.WriteLine("WARNING!! DCEL_Model.SolveThicknessHelper_SolveAntiBucklingConstraintHelper_CalcTAndSetupGradients() hit an unhandled parallel joint (next)!: " + divisor + "," + curEdge.UID);
					return 0;
				}

				vec2 p = new vec2(pIsct.x + nextThickness * nextNormal.x, pIsct.y + nextThickness * nextNormal.y);
				vec2 OToP = o1.To(p);

				double tParam = OToP.Dot(nextDir.Perp()) / divisor;
				if (nextEdge.solver_jointtype == HalfedgeJointType.convex_bevel)
				{
					vec2 q = new vec2(o1.x + tParam * curDir.x, o1.y + tParam * curDir.y);

					// the miter ray starts on the way from the joint to q, scaled by the convex bevel offset
					vec2 pIsctToQ = pIsct.To(q);
					pIsctToQ.Scale(parametricConvexBevelOffset);
					{
						// Clamp |pIsctToQ| to be at most maxRelativeMiterLength * w, w is the thickness of the base polygon at this point
						double maxRelativeMiterOffsetLength = maxRelativeMiterLength * (curThickness + nextThickness);
						if (pIsctToQ.LenSq() > maxRelativeMiterOffsetLength * maxRelativeMiterOffsetLength)
						{
							pIsctToQ.Normalize();
							pIsctToQ.Scale(maxRelativeMiterOffsetLength);
						}

						vec2 rStart = pIsct.Plus(pIsctToQ);
						vec2 tanSum = curDir.Plus(nextDir);

						// t is measured from o1 along the current edge
						InflatedSurfaceIntersectionPoint isxn1 = IntersectLineLine(o1, curDir, rStart, tanSum);
						if (isxn1.isParallel)
						{
							Console.WriteLine("WARNING!! DCEL_Model.SolveThicknessHelper_SolveAntiBucklingConstraintHelper_CalcTAndSetupGradients() hit a parallel miter/bevel (next)..?! " + curEdge.UID);
							return 0.0;
						}

						t = isxn1.t0;

						// Gradient of t with respect to the current edge's thickness
						double tsumx = tanSum.x;
						double tsumy = tanSum.y;
						double curDirX = curDir.x;
						double curDirY = curDir.y;
						double nextDirX = nextDir.x;
						double nextDirY = nextDir.y;
						double nextDirDotCurNormal = nextDir.Dot(curNormal);
						double tanSumDotCurNormal = tanSum.Dot(curNormal);
						double k = parametricConvexBevelOffset;
						curEdge.solver_thickJ += (-tsumy * (-k * (curDirX * (curDirX * nextDirX + curDirY * nextDirY) / nextDirDotCurNormal - curDirY) - curDirY) +
							tsumx * (-k * (curDirY * (curDirX * nextDirX + curDirY * nextDirY) / nextDirDotCurNormal + curDirX) + curDirX)) / tanSumDotCurNormal;
					}
				}
				else
				{
					// Regular end joint: the next edge's solver_thickJ is overwritten while this
					// edge's is added to.
					t = tParam;
					nextEdge.solver_thickJ = 1.0 / divisor;
					curEdge.solver_thickJ += -1.0 * (curDir.Dot(nextDir) / divisor);
				}
			}
			return t;
		}

		/// <summary>
		/// For each component number from 0 to numComponents - 1, finds the first group whose
		/// reference vertex has that groupID. It appends a new static or dynamic exported group to
		/// both the combined list and the matching typed list. The break keeps this to one group
		/// per component. A component with no matching group adds nothing, so exportedGroups
		/// follows component order but can be shorter than numComponents.
		/// </summary>
		void GenerateEmptyGroups(List<ExportedGeometryGroup_Base> exportedGroups, List<ExportedGeometryGroup_Static> staticGroups, List<ExportedGeometryGroup_Dynamic> dynamicGroups)
		{
			List<DCEL_Group> groups = groupMan.GetObjectList();
			for (int i = 0; i < numComponents; ++i)
			{
				for (int j = 0; j < groups.Count; ++j)
				{
					if (groups[j].referenceVert.groupID == i)
					{
						if (groups[j].isStatic)
						{
							ExportedGeometryGroup_Static staticGroup = new ExportedGeometryGroup_Static();
							exportedGroups.Add(staticGroup);
							staticGroups.Add(staticGroup);
						}
						else
						{
							ExportedGeometryGroup_Dynamic dynamicGroup = new ExportedGeometryGroup_Dynamic();
							exportedGroups.Add(dynamicGroup);
							dynamicGroups.Add(dynamicGroup);
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Every exported group gets a collision contour, but only dynamic groups get mass data.
		/// When the lists come from GenerateEmptyGroups, the typed lists hold the same instances as
		/// exportedGroups.
		/// </summary>
		void FinalizeGroups(List<ExportedGeometryGroup_Base> exportedGroups, List<ExportedGeometryGroup_Static> staticGroups, List<ExportedGeometryGroup_Dynamic> dynamicGroups, List<ExportedGeometryContour> contourList)
		{
			for (int i = 0; i < exportedGroups.Count; ++i)
			{
				FinalizeGroup_SetCollisionContour(exportedGroups[i], contourList);
			}

			for (int i = 0; i < dynamicGroups.Count; ++i)
			{
				FinalizeGroup_CalculateDynamicsData(dynamicGroups[i], contourList);
			}
		}

		/// <summary>
		/// Takes the group's numContours consecutive entries of contourList from
		/// startingContourIndex and computes twice the signed area of each. The first contour with
		/// negative area becomes the collision contour, stored as its index into contourList. Later
		/// negative contours only log a warning; if none is negative, collisionContourIndex keeps
		/// its prior value.
		/// </summary>
		void FinalizeGroup_SetCollisionContour(ExportedGeometryGroup_Base group, List<ExportedGeometryContour> contourList)
		{
			List<double> signedContourAreaList = new List<double>();
			for (int i = 0; i < group.numContours; ++i)
			{
				signedContourAreaList.Add(FinalizeGroup_CalcSignedContourAreaHelper(contourList[group.startingContourIndex + i], group.pointList));
			}

			int ccwIndex = -1;
			for (int i = 0; i < signedContourAreaList.Count; ++i)
			{
				if (signedContourAreaList[i] < 0.0)
				{
					if (ccwIndex != -1)
					{
						Console.WriteLine("WARNING! DCEL_Model.FinalizeGroup_SetCollisionContour() found multiple CCW contours!!: " + ccwIndex + "," + i);
					}
					else
					{
						ccwIndex = i;
						group.collisionContourIndex = group.startingContourIndex + i;
					}

				}
			}

			if (ccwIndex == -1)
			{
				Console.WriteLine("WARNING! DCEL_Model.FinalizeGroup_SetCollisionContour() found no CCW contours!! group's collision contour was not set!");
			}
		}

		/// <summary>
		/// Shoelace sum over the contour's points in posList, with the modulo wrapping the last
		/// point to the first. Example: (0,0),(1,0),(1,1),(0,1) gives terms 0, 1, 1 and 0, so 2 for
		/// a unit square. That positive order is not picked as a collision contour. Zero points
		/// returns 0, since the loop never runs.
		/// </summary>
		double FinalizeGroup_CalcSignedContourAreaHelper(ExportedGeometryContour contour, List<vec2> posList)
		{
			int numPoints = contour.numPoints;
			int startingIndex = contour.startingIndex;

			double twicearea = 0.0;
			for (int i = 0; i < numPoints; ++i)
			{
				vec2 p1 = posList[startingIndex + i];
				vec2 p2 = posList[startingIndex + (i + 1) % numPoints];
				twicearea += TwiceSignedEdgeArea(p1, p2); 
			}

			return twicearea;
		}

		/// <summary>
		/// Integrates over the contours with typeflag 0 using per-edge cross products. A sums twice
		/// the signed area, Cx and Cy the first moments, and Ixx and Iyy the second moments about
		/// the origin. It requires A &lt; 0; otherwise it logs and returns, leaving mass, centre
		/// and inertia unchanged.
		/// </summary>
		void FinalizeGroup_CalculateDynamicsData(ExportedGeometryGroup_Dynamic group, List<ExportedGeometryContour> contourList)
		{
			double A = 0.0;
			double Cx = 0.0;
			double Cy = 0.0;
			double Ixx = 0.0;
			double Iyy = 0.0;

			// First we need to calculate the COM and total mass
			List<vec2> pointList = group.pointList;
			for (int i = 0; i < group.numContours; ++i)
			{
				ExportedGeometryContour contour = contourList[group.startingContourIndex + i];
				if (contour.typeflag != 0)
				{
					// Don't include any holes :-D
					continue;
				}

				int startingIndex = contour.startingIndex;
				int numPoints = contour.numPoints;

				for (int j = 0; j < numPoints; ++j)
				{
					vec2 p1 = pointList[startingIndex + j];
					vec2 p2 = pointList[startingIndex + (j + 1) % numPoints];
					double cross = TwiceSignedEdgeArea(p1, p2);

					A += cross;

					double px = p1.x + p2.x;
					double py = p1.y + p2.y;
					Cx += cross * px;
					Cy += cross * py;

					// x1² + x2² + (x1+x2)² equals 2(x1² + x1x2 + x2²), so dividing by 24 below
					// yields the one-twelfth polygon moment formula.
					Ixx += cross * (p1.x * p1.x + p2.x * p2.x + px * px);
					Iyy += cross * (p1.y * p1.y + p2.y * p2.y + py * py);
				}			
			}

			if (A >= 0.0)
			{
				Console.WriteLine("WARNING! DCEL_Model.FinalizeGroup_CalculateDynamicsData() found a null or CW polygon mass!!: " + A);
				return;
			}

			// The centroid is the first moment over 6 times the area, which is 3 times the doubled
			// area A. MassOver2 = A/2 is the signed area, used as mass at unit density.
			double divisor = 1.0 / (3 * A);
			Cx *= divisor;
			Cy *= divisor;
			double MassOver2 = A / 2.0;

			divisor = 1.0 / 24.0;
			Ixx *= divisor;
			Iyy *= divisor;
			// The parallel-axis shift moves both moments to the centroid, and their sum is the
			// polar moment. Example: the unit square (0,0),(0,1),(1,1),(1,0) gives A = -2 and
			// centre (0.5, 0.5). It then gives Ixx = -1/3 + 1/4 = -1/12, mass 1 and moment of
			// inertia 1/6.
			Ixx = Ixx - MassOver2 * Cx * Cx;
			Iyy = Iyy - MassOver2 * Cy * Cy;

			double Iout = Ixx + Iyy;

			// Mass and inertia are negative for the accepted orientation, so absolute values make
			// them positive.
			group.mass = Math.Abs(MassOver2);
			group.centerOfMass.x = Cx;
			group.centerOfMass.y = Cy;
			group.momentOfInertia = Math.Abs(Iout);
		}


		/// <summary>
		/// 2D cross product of the two positions, which is twice the signed area of their triangle
		/// with the origin.
		/// </summary>
		double TwiceSignedEdgeArea(vec2 p1, vec2 p2)
		{
			return p1.x * p2.y - p2.x * p1.y;
		}
	}
}
