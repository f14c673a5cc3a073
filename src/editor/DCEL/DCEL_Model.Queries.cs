using System;
using System.Collections.Generic;

namespace TestApp.editor.DCEL
{
	/// <summary>
	/// this is basically a DCEL_Engine
	/// </summary>
	public partial class DCEL_Model
	{
		private List<DCEL_Halfedge> GetVertexHalfedges_CCWOrder(DCEL_Vertex vert) { return GetVertexHalfedges(vert); }
		/// <summary>
		/// Walks the ring of outgoing halfedges via twin.next until it gets back to the start; this
		/// never ends if the links don't close into a loop.
		/// </summary>
		public int GetVertexDegree(DCEL_Vertex vert) {
			int count = 0;
			DCEL_Halfedge startEdge = vert.halfedge;
			DCEL_Halfedge curEdge = startEdge;
			do {
				count++;
				curEdge = curEdge.twin.next;
			} while (curEdge != startEdge);

			return count;
		}
		public bool IsVertexDegreeOne(DCEL_Vertex vert) {
			// A degree one vertex has its only outgoing edge's twin coming straight back into it,
			// so prev and twin are the same halfedge.
			return (vert.halfedge.prev == vert.halfedge.twin) && vert.halfedge.twin.next == vert.halfedge;
		}
		public List<DCEL_Vertex> GetVertexAdjacentVerts(DCEL_Vertex vert) {
			List<DCEL_Halfedge> hList = GetVertexHalfedges(vert);
			List<DCEL_Vertex> vList = new List<DCEL_Vertex>();
			for (int i = 0; i < hList.Count; i++) {
				DCEL_Halfedge h = hList[i];
				vList.Add(h.twin.startvert);
			}
			return vList;
		}

		public DCEL_Group GetVertexGroup(DCEL_Vertex vert) {
			// Each group and contour query refreshes first, since setters only set the dirty flag.
			UpdateGroupsAndContours();
			List<DCEL_Group> list = groupMan.GetObjectList();
			for (int i = 0; i < list.Count; i++) {
				// Groups are matched through their reference vertex's groupID; null is returned
				// when none matches.
				if (list[i].referenceVert.groupID == vert.groupID) {
					return list[i];
				}
			}
			Console.WriteLine("WARNING! DCEL_Model.GetVertexGroup() can't find a group!: " + vert.groupID);
			return null;
		}
		public List<DCEL_Vertex> GetGroupVerts(DCEL_Group group) {
			UpdateGroupsAndContours();
			List<DCEL_Vertex> list = vertMan.GetObjectList();
			List<DCEL_Vertex> output = new List<DCEL_Vertex>();
			for (int i = 0; i < list.Count; i++) {
				if (list[i].groupID == group.referenceVert.groupID) {
					output.Add(list[i]);
				}
			}
			if (output.Count == 0) {
				Console.WriteLine("WARNING! DCEL_Model.GetGroupVerts() can't find any verts!: " + group.referenceVert.groupID);
			}
			return output;
		}
		public List<DCEL_Lineseg> GetGroupSegs(DCEL_Group group) {
			UpdateGroupsAndContours();
			//we cant direct compare groupID of any of the lines as theyre on either side
			//so fill in a tempflag with the start vert's correct groupID then we can compare with that
			List<DCEL_Lineseg> list = segMan.GetObjectList();
			for (int i = 0; i < list.Count; i++) {
				DCEL_Lineseg seg = list[i];
				seg.tempFlag = seg.halfedge.startvert.groupID;
			}
			List<DCEL_Lineseg> output = new List<DCEL_Lineseg>();
			int ID = group.referenceVert.groupID;
			for (int i = 0; i < list.Count; i++) {
				if (list[i].tempFlag == ID) {
					output.Add(list[i]);
				}
			}

			if (output.Count == 0) {
				Console.WriteLine("WARNING! DCEL_Model.GetGroupSegs() can't find any segs!: " + group.referenceVert.groupID);
			}
			return output;
		}

		//returns all edges associated with the contour, they're all in CCW order since thats how they're stored in the halfedge directed mesh
		public List<DCEL_Halfedge> GetContourHalfedges(DCEL_Contour contour){
			UpdateGroupsAndContours();
			List<DCEL_Halfedge> list = new List<DCEL_Halfedge>();
			DCEL_Halfedge startEdge = contour.referenceEdge;
			DCEL_Halfedge curEdge = startEdge;
			do {
				list.Add(curEdge);
				curEdge = curEdge.next;
			} while (curEdge.UID != startEdge.UID);
			return list;
		}
		public DCEL_Contour GetHalfedgeContour(DCEL_Halfedge h) {
			UpdateGroupsAndContours();
			List<DCEL_Contour> list = contourMan.GetObjectList();
			for (int i = 0; i < list.Count; i++) {
				if (list[i].referenceEdge.contourID == h.contourID) {
					return list[i];
				}
			}

			Console.WriteLine("WARNING! DCEL_Model.GetHalfedgeContour() can't find a contour!: " + h.contourID);
			return null;
		}

		public ContourType GetContourType(DCEL_Contour contour) {
			UpdateGroupsAndContours();
			return contour.contourType;
		}
		public void SetContourType(DCEL_Contour contour, ContourType newtype) {
			contour.contourType = newtype;
			areGroupsAndContoursDirty = true;
		}

		public bool GetGroupIsStatic(DCEL_Group group) {
			UpdateGroupsAndContours();
			return group.isStatic;
		}
		public void SetGroupIsStatic(DCEL_Group group, bool isStatic) {
			group.isStatic = isStatic;
			areGroupsAndContoursDirty = true;
		}

		public double GetHalfedgeThickness(DCEL_Halfedge edge) {
			return edge.thickness;
		}
		public void SetHalfedgeThickness(DCEL_Halfedge edge, double thick) {
			// Clamped into [minEdgeThickness, maxEdgeThickness].
			edge.thickness = Math.Min(this.maxEdgeThickness, Math.Max(this.minEdgeThickness, thick));
		}

		public DCEL_Halfedge GetHalfedgeTwin(DCEL_Halfedge edge) {
			return edge.twin;
		}

		public int GetVertexEndcapID(DCEL_Vertex vert) {
			return vert.endcapID;
		}
		public void SetVertexEndcapID(DCEL_Vertex vert, int id) {
			// Adding the count lets id -1 wrap to the last endcap, e.g. with 4 endcaps -1 becomes
			// 3; ids below -count still come out negative, and an empty endcapList divides by
			// zero.
			vert.endcapID = (id + endcapList.Count) % endcapList.Count;//wrap the endcapID into bounds
		}
		public bool GetVertexIsSecretBridge(DCEL_Vertex vert) {
			return vert.isSecretBridge;
		}
		public void SetVertexIsSecretBridge(DCEL_Vertex vert, bool isBridge) {
			vert.isSecretBridge = isBridge;
		}


		private math.vec2 GetLinesegStartPos(DCEL_Lineseg seg) {
			return seg.halfedge.startvert.pos;
		}
		private math.vec2 GetLinesegEndPos(DCEL_Lineseg seg) {
			return seg.halfedge.twin.startvert.pos;
		}
		private math.vec2 GetLinesegVector(DCEL_Lineseg seg) {
			return GetLinesegStartPos(seg).To(GetLinesegEndPos(seg));
		}

		private math.vec2 GetHalfedgeStartPos(DCEL_Halfedge h) {
			return h.startvert.pos;
		}
		private math.vec2 GetHalfedgeEndPos(DCEL_Halfedge h) {
			return h.twin.startvert.pos;
		}
		private math.vec2 GetHalfedgeVector(DCEL_Halfedge h) {
			return GetHalfedgeStartPos(h).To(GetHalfedgeEndPos(h));
		}

		private math.vec2 GetVertexPosition(DCEL_Vertex vert) {
			return vert.pos;
		}
		public math.vec2 GetVertexPosition_Public(DCEL_Vertex vert) {
			// Returns a clone so callers cannot move the vertex through the returned vector.
			return vert.pos.Clone();
		}

		//the closest CW will give us the un-flipped CW pos on the verts outgoing edge
		private DCEL_Halfedge GetVertexHalfedge_ClosestCW(math.vec2 p, DCEL_Vertex vert) {
			List<DCEL_Halfedge> vEdges = GetVertexHalfedges(vert);
			// With a single outgoing edge there is nothing to compare, so it is returned without
			// any angle work.
			if (vEdges.Count == 1) {
				//degree 1 is always valid!
				return vEdges[0];
			}

			math.vec2 vertPos = GetVertexPosition(vert);
			math.vec2 dirVec = vertPos.To(p);
			double dirAngle = Math.Atan2(dirVec.y, dirVec.x);

			DCEL_Halfedge closest = vEdges[0];
			math.vec2 closestVec = GetHalfedgeVector(closest);
			//we MUST use clockwise ordered angles, since when the projected point is near the turning point the angle might flip backwards!
			//so lets instead assert that the sub-angle is CCW and push forward!
			double closestAngle = Math.Atan2(closestVec.y, closestVec.x);
			// WrapAngle_Pos keeps every difference on one side of the direction, so the smallest
			// value is the first edge found turning one way from p rather than the nearest in
			// absolute angle.
			double closestAngleDiff = math.mathutils.WrapAngle_Pos(closestAngle - dirAngle);
			for (int i = 1; i < vEdges.Count; i++) {
				DCEL_Halfedge curr = vEdges[i];
				math.vec2 currVec = GetHalfedgeVector(curr);
				double currAngle = Math.Atan2(currVec.y, currVec.x);
				double currAngleDiff = math.mathutils.WrapAngle_Pos(currAngle - dirAngle);
				if (currAngleDiff < closestAngleDiff) {
					closest = curr;
					closestAngleDiff = currAngleDiff;
				}
			}
			return closest;
		}

		//this function only checks the serialized edges and filters out the ones that are pending
		private DCEL_Halfedge GetVertexHalfedge_ClosestCW_Serialized(DCEL_Halfedge h) {
			List<DCEL_Halfedge> vEdges = GetVertexHalfedges(h.startvert);

			//filter serialized elements
			List<DCEL_Halfedge> fEdges = new List<DCEL_Halfedge>();
			for (int i = 0; i < vEdges.Count; i++) {
				DCEL_Halfedge inList = vEdges[i];
				// Only edges that already have a serial id (>= 0) are candidates, and h itself is
				// excluded; if none remain h is returned.
				if (inList.serialID >= 0 && inList.UID != h.UID) {
					fEdges.Add(inList);
				}
			}
			if (fEdges.Count == 0) {
				return h;//yeah, its both closest and only CW edge
			}

			math.vec2 endVert = h.twin.startvert.pos;
			math.vec2 vert = h.startvert.pos;
			math.vec2 dirVec = vert.To(endVert);
			double dirAngle = Math.Atan2(dirVec.y, dirVec.x);

			DCEL_Halfedge closest = fEdges[0];
			math.vec2 closestVec = GetHalfedgeVector(closest);
			//we MUST use clockwise ordered angles, since when the projected point is near the turning point the angle might flip backwards!
			//so lets instead assert that the sub-angle is CCW and push forward!
			double closestAngle = Math.Atan2(closestVec.y, closestVec.x);
			double closestAngleDiff = math.mathutils.WrapAngle_Pos(closestAngle - dirAngle);
			for (int i = 1; i < fEdges.Count; i++) {
				DCEL_Halfedge curr = fEdges[i];
				math.vec2 currVec = GetHalfedgeVector(curr);
				double currAngle = Math.Atan2(currVec.y, currVec.x);
				double currAngleDiff = math.mathutils.WrapAngle_Pos(currAngle - dirAngle);
				if (currAngleDiff < closestAngleDiff) {
					closest = curr;
					closestAngleDiff = currAngleDiff;
				}
			}
			return closest;
		}

		public HalfedgeJointType GetJointType(DCEL_Halfedge edge) {
			//comparing (h.prev,h);
			DCEL_Halfedge prev = edge.prev;
			DCEL_Halfedge curr = edge;
			// An edge whose prev is its own twin is a dead end, so the joint is an endcap.
			if (curr.twin.UID == prev.UID) {
				return HalfedgeJointType.endcap;
			}

			math.vec2 prevVec = GetHalfedgeVector(prev);
			math.vec2 currVec = GetHalfedgeVector(curr);
			prevVec.Normalize();
			currVec.Normalize();

			double pt = prev.thickness;
			double ct = curr.thickness;

			double dotVal = prevVec.Dot(currVec);
			double plusDot90Val = currVec.Perp().Dot(prevVec);
			// Edges under 0.01 of perpendicular component are near parallel: one that runs back
			// along the previous edge is an error, else a thickness difference under 0.1 decides
			// colinear versus thickness_bevel.
			if (Math.Abs(plusDot90Val) < 0.01) {
				//need special case/ colinear can get confused with a bevel here!!
				if (dotVal < 0.0) {
					Console.WriteLine("WARNING!! DCEL_Model.GetJointType() quit on a sharp corner!: " + dotVal + "," + plusDot90Val + " .. " + curr.UID);
					return HalfedgeJointType.error;
				}

				if (Math.Abs(pt - ct) < 0.1) {
					//join in the middle a single, skip any and all bevels and whatnot!
					return HalfedgeJointType.colinear;
				} else {
					//very parellel, but a non-zero angle
					//care: thickness is a special case that should count as a bevel so we handle the triangle filling cases properly!!
					return HalfedgeJointType.thickness_bevel;
				}

			} else {

				// A negative dot means the turn is sharper than 90 degrees; the sign of the
				// perpendicular dot then picks concave or convex.
				if (dotVal < 0.0d) {
					//concave
					if (plusDot90Val < 0.0d) {
						return HalfedgeJointType.concave_bevel;
					} else {
						return HalfedgeJointType.convex_bevel;
					}
				} else {
					//non-concave is going to be checked for bevel corner type results

					math.vec2 inter0pos = GetHalfedgeStartPos(curr);
					math.vec2 prevPerp = prevVec.Perp();
					math.vec2 currPerp = currVec.Perp();
					prevPerp.Scale(pt);
					currPerp.Scale(ct);
					math.vec2 p0pos = inter0pos.Plus(prevPerp);
					math.vec2 p1pos = inter0pos.Plus(currPerp);
					math.vec2 p0dir = prevVec.Clone();
					p0dir.Scale(-1.0d);

					// Offsets each edge sideways by its own thickness and intersects the two
					// offset lines to find where the inflated outlines meet.
					InflatedSurfaceIntersectionPoint intersection = IntersectLineLine(p1pos, currVec, p0pos, p0dir);
					if (intersection.isParallel) {
						Console.WriteLine("WARNING!! DCEL_Model.GetJointType() quit on a missed parallel joint!: " + dotVal + "," + plusDot90Val + " .. " + curr.UID);
						return HalfedgeJointType.error;
					}

					double p0Len = GetHalfedgeVector(prev).Len();
					double p1Len = GetHalfedgeVector(curr).Len();

					// If that meeting point lies farther along either edge than
					// thicknessBevelThreshold times the other edge's length, the corner is beveled
					// instead of mitred.
					if ((intersection.t0 > (thicknessBevelThreshold * p1Len)) || (intersection.t1 > (thicknessBevelThreshold * p0Len))) {
						//the away from join vertex is very far away compared to the edge length
						return HalfedgeJointType.thickness_bevel;
					}

					if (plusDot90Val < 0.0d) {
						//just a joint corner
						return HalfedgeJointType.concave_regular;
					} else {
						return HalfedgeJointType.convex_regular;
					}
				}

			}
		}




		public void GenerateSecretAreas(simpleFramework.SimpleRenderer rend, List<ExportedData.ExportedGeometryGroup_Base> groupList, List<ExportedData.ExportedGeometrySecretArea> secretAreas, List<ExportedData.ExportedGeometrySecretBridge> secretBridges, List<ExportedData.HeteroIndexedTriangle> secretTris) {
			// bridgeList starts empty and is filled while building the composite contours;
			// curr.bridgeID indexes into it later.
			List<CompositeBridge> bridgeList = new List<CompositeBridge>();//filled by below call!
			List<CompositeContour> compositeList = GenerateSecretAreasHelper_BuildCompositeContourObjects(rend, bridgeList);

			for (int c = 0; c < compositeList.Count; c++) {
				CompositeContour curComp = compositeList[c];
				List<CompositePoint> cps = curComp.GetCompositePointList();
				List<math.vec2> rwSrcPoints = new List<math.vec2>();
				List<int> rwSrcGroups = new List<int>();
				List<int> rwDstBridgeVertIDs = new List<int>();
				List<int> rwDstBridgeVertGroups = new List<int>();
				List<int> rwDstBridgeTargetGroups = new List<int>();
				List<math.vec2> rwDstBridgeVertPositions = new List<math.vec2>();
				//each edge give us 2 points, and a group but we need to align them so that the shape will eventually work
				for (int i = 0; i < cps.Count; i++) {
					CompositePoint curr = cps[i];
					CompositePoint next = cps[(i + 1) % cps.Count];
					math.vec2 curPos = GetHalfedgeStartPos(curr.curEdge);
					math.vec2 nexPos = GetHalfedgeStartPos(next.prevEdge);
					math.vec2 curVec = GetHalfedgeVector(curr.curEdge);
					math.vec2 nexVec = GetHalfedgeVector(next.prevEdge);
					curVec.Scale(curr.curT);//T pretaining to positive offset along the edge t=0 is start point and t=1 is end point
					nexVec.Scale(next.prevT);//T pretaining to negative offset along the edge t=0 is end point and t=-1 is start point
					rwSrcPoints.Add(curPos.Plus(curVec));
					rwSrcPoints.Add(nexPos.Plus(nexVec));
					rwSrcGroups.Add(curr.curEdge.startvert.groupID);
					if (curr.bridgeID >= 0) {
						//bridges come from positive T values, so assume it has a group!
						CompositeBridge bridge = bridgeList[curr.bridgeID];
						rwDstBridgeVertIDs.Add(bridge.vert.pointIndex);
						rwDstBridgeVertPositions.Add(bridge.vert.pos.Clone());
						rwDstBridgeVertGroups.Add(bridge.vert.groupID);
						if (curr.isOutLink) {
							rwDstBridgeTargetGroups.Add(curr.curEdge.startvert.groupID);
						} else if (!curr.isOutLink) {
							rwDstBridgeTargetGroups.Add(curr.prevEdge.startvert.groupID);
						}
					}
				}

				//ok we have the data but it has duplicates from the duel t-offset process
				//now we need to ignore the duplicate points from the opposite edge
				//...by doing a pos+t test!
				List<math.vec2> rwpoints = new List<math.vec2>();
				List<int> rwGroups = new List<int>();
				// Source points come in pairs per composite point (start of curEdge, end of
				// prevEdge), so each step of 2 pairs one composite point's outgoing end with the
				// next one's incoming start; an odd count would break the pairing.
				for (int i = 0; i < rwSrcPoints.Count; i += 2) {
					math.vec2 v0 = rwSrcPoints[i + 0];
					math.vec2 v1 = rwSrcPoints[(i + 1) % rwSrcPoints.Count];
					math.vec2 v2 = rwSrcPoints[(i + 2) % rwSrcPoints.Count];
					math.vec2 v3 = rwSrcPoints[(i + 3) % rwSrcPoints.Count];
					// Group i/2 belongs to pair i, and g1 wraps to the first group on the last
					// pair so the loop closes back onto its start.
					int g0 = rwSrcGroups[(i / 2)];
					int g1 = rwSrcGroups[(i / 2 + 1) % rwSrcGroups.Count];

					math.vec2 v0v1 = v0.To(v1);
					math.vec2 v0v1u = v0v1.Clone();
					v0v1u.Normalize();
					math.vec2 v0v1u_n = v0v1u.Perp();
					math.vec2 v2v3 = v2.To(v3);
					math.vec2 v2v3u = v2v3.Clone();
					v2v3u.Normalize();
					math.vec2 v2v3u_n = v2v3u.Perp();
					// Winding is the dot of the first direction with the second's perpendicular;
					// near zero (under 0.01) the directions are treated as parallel and their dot
					// decides the case.
					double winding = v0v1u.Dot(v2v3u_n);
					int windingI;
					if (Math.Abs(winding) < 0.01) {
						//parallel edges!
						double theta = v0v1u.Dot(v2v3u);
						if (theta < 0) {
							//FACING opposite directions
							windingI = 1;
						} else {
							//FACING the samed direction
							windingI = -1;
						}
					} else {
						//these edges have a direction normal relative to our loop
						if (winding > 0) {
							//PARELLEL!
							windingI = 1;
						} else {
							//CONCAVE/ ANTI-PARELLEL!
							windingI = 0;
						}
					}

					// Case 1 emits two points, case -1 emits one, case 0 emits one averaged point,
					// so rwpoints is not a fixed multiple of the composite point count and
					// rwGroups must grow in step with it.
					if (windingI == 1) {
						//its convex!! inflate
						double inflateAmount = this.filledContourConvexInflationAmount;
						math.vec2 inflate0 = v0v1u_n.Clone();
						inflate0.Scale(inflateAmount);
						math.vec2 inflate1 = v2v3u_n.Clone();
						inflate1.Scale(inflateAmount);
						rwpoints.Add(v1.Plus(inflate0));
						rwpoints.Add(v2.Plus(inflate1));
						rwGroups.Add(g0);
						rwGroups.Add(g1);
					} else if (windingI == -1) {
						//its convex for reals, but our winding doesnt care!! skip one inflate
						double inflateAmount = this.filledContourConvexInflationAmount;
						math.vec2 inflate0 = v0v1u_n.Clone();
						inflate0.Scale(inflateAmount);
						rwpoints.Add(v1.Plus(inflate0));
						rwGroups.Add(g0);
					} else {
						//concave, needs special offset to be safe
						double toffset = this.filledContourConcaveParametricOffsetAmount;//in number range (0,infinity) where 1.0 will be off the ends of both attached edges!
						math.vec2 offset0 = v0v1.Clone();
						offset0.Scale(-toffset);
						math.vec2 offset1 = v2v3.Clone();
						offset1.Scale(toffset);

						//also clamp the offset lengths to at most minEdgeThickness
						double offset0_len = offset0.Len();
						double offset1_len = offset1.Len();

						if (offset0_len > minEdgeThickness) {
							offset0.Scale(1.0d / offset0_len);
							offset0.Scale(minEdgeThickness);
						}
						if (offset1_len > minEdgeThickness) {
							offset1.Scale(1.0d / offset1_len);
							offset1.Scale(minEdgeThickness);
						}

						math.vec2 p0 = v1.Plus(offset0);
						math.vec2 p1 = v2.Plus(offset1);
						// The concave corner collapses to the midpoint of the two pulled-back
						// points, so only one group can be recorded for it.
						math.vec2 avgV = p0.Plus(p1);
						avgV.Scale(0.5);

						rwpoints.Add(avgV);
						rwGroups.Add(g0);//only use the first group, obviously g0 and g1 are kind of interchangeable, it mostly matters for lines
					}
				}

				//we're going to make 1 complexly shaped contour
				math.vec2 concavePoint = new math.vec2(0.0d, 0.0d);
				bool didNonConvex = false;

				// Scanning stops at the first self-crossing found; concavePoint only ever marks
				// that one spot.
				for (int i = 0; i < rwpoints.Count; i++) {
					math.vec2 currPoint = rwpoints[i];
					//lets do the broken corner concats...
					for (int j = i + 1; j < rwpoints.Count; j++) {
						math.vec2 nextPoint = rwpoints[j];
						math.vec2 v0v1 = currPoint.To(nextPoint);
						// Two output points closer than 0.01 units (squared length under 0.0001)
						// count as a broken corner, even when they are not neighbours.
						if (v0v1.LenSq() < 0.0001) {
							concavePoint.Copy(currPoint);
							didNonConvex = true;
							break;
						}
					}
					if (didNonConvex) {
						break;
					}

					//and now see if the point lies on another line!
					for (int j = 1; j < rwpoints.Count - 1; j++) {
						math.vec2 v1 = rwpoints[((i + j) % rwpoints.Count)];
						math.vec2 v2 = rwpoints[((i + j + 1) % rwpoints.Count)];
						math.vec2 v1v0 = v1.To(currPoint);
						math.vec2 v1v2 = v1.To(v2);
						math.vec2 v1v2n = v1v2.Perp();
						double winding0 = v1v2n.Dot(v1v0);
						if (Math.Abs(winding0) < 0.0001) {
							double pt0 = v1v2.Dot(v1v0);
							// Projections at or beyond either end of the segment are vertex
							// touches rather than edge hits, so they are skipped.
							if (pt0 <= 0 || pt0 >= v1v2.LenSq()) {
								//a vertex hit!, skip it!
								continue;
							}
							concavePoint.Copy(currPoint);
							didNonConvex = true;
							break;
						}
					}
					if (didNonConvex) {
						break;
					}

					//check line-line intersections :(
					math.vec2 currNext = rwpoints[(i + 1) % rwpoints.Count];
					for (int j = i + 2; j < rwpoints.Count; j++) {
						// The first and last segments share rwpoints[0], so testing them against
						// each other would always report a touch.
						if (i == 0 && j == (rwpoints.Count - 1)) {
							//uneceesary check since points share end-to-end vertices!
							continue;
						}
						math.vec2 v3 = rwpoints[j];
						math.vec2 v4 = rwpoints[(j + 1) % rwpoints.Count];
						InflatedSurfaceIntersectionPoint inter = IntersectLineLine(currPoint, currPoint.To(currNext), v3, v3.To(v4));
						// Strict 0 to 1 bounds on both parameters keep shared end points from
						// counting as crossings.
						if (!inter.isParallel && (inter.t0 > 0 && inter.t0 < 1) && (inter.t1 > 0 && inter.t1 < 1)) {
							concavePoint.x = inter.x; concavePoint.y = inter.y;
							didNonConvex = true;
							break;
						}
					}
				}

				// A self-crossing contour is only drawn in red with numbered points for the
				// editor; nothing is added to the export lists for it.
				if (didNonConvex) {
					rend.SetStyle(1.0d, 255, 0, 0, 1.0d);
					rend.DrawAABB(concavePoint.x - 4, concavePoint.x + 4, concavePoint.y - 4, concavePoint.y + 4);

					for (int i = 0; i < rwpoints.Count; i++) {
						math.vec2 v0 = rwpoints[i];
						math.vec2 v1 = rwpoints[(i + 1) % rwpoints.Count];
						rend.SetStyle(1.0d, 255, 0, 0, 1.0d);
						rend.DrawLine(v0.x, v0.y, v1.x, v1.y);
						rend.SetStyle(1.0d, 136, 34, 34, 1.0d);
						rend.DrawString(v0.x, v0.y, "" + i);
					}
				} else {
					//we need to do the triangle fill after adding the points to the group, so make sure we are CCW ordered!
					rwpoints.Reverse();
					rwGroups.Reverse();//important to revese these the same as the points or our group IDs will be conflicted with another contour!

					//tell the group what its gonna get, and remember what the index offset is so we can relocate our new points (since we need to've determined the CCW direction before this thats why we're doing it in this order)
					List<int> rwIndexOffset = new List<int>();
					for (int i = 0; i < rwpoints.Count; i++) {
						math.vec2 v = rwpoints[i];
						// The point's index in its group is taken before the Add, so
						// rwIndexOffset[i] is exactly where rwpoints[i] lands in that group.
						rwIndexOffset.Add(groupList[rwGroups[i]].pointList.Count);
						groupList[rwGroups[i]].pointList.Add(v);
					}

					List<ExportedData.IndexedTriangle> t = TriangulateCCWSimplePolygon(rwpoints);
					// TS/TSC and BR/BRC record the start and count of this area's triangles and
					// bridges in the shared lists, so they must be read before appending.
					int TS = secretTris.Count;
					int TSC = t.Count;
					for (int i = 0; i < t.Count; i++) {
						ExportedData.IndexedTriangle t0 = t[i];
						ExportedData.HeteroIndexedTriangle out0 = new ExportedData.HeteroIndexedTriangle(rwGroups[t0.i0], rwIndexOffset[t0.i0], rwGroups[t0.i1], rwIndexOffset[t0.i1], rwGroups[t0.i2], rwIndexOffset[t0.i2]);
						secretTris.Add(out0);
					}

					int BR = secretBridges.Count;
					int BRC = rwDstBridgeVertIDs.Count;
					for (int i = 0; i < rwDstBridgeVertIDs.Count; i++) {
						//groups are 'bidirectional' anyway, so just target the source groups, 
						//but 'new' points (immediate offsets) ARE directional! so I need to remember that for secret bridges!!
						int newVertIndex = groupList[rwDstBridgeTargetGroups[i]].pointList.Count;
						groupList[rwDstBridgeTargetGroups[i]].pointList.Add(rwDstBridgeVertPositions[i]);
						ExportedData.ExportedGeometrySecretBridge secretBridge = new ExportedData.ExportedGeometrySecretBridge(rwDstBridgeVertGroups[i], rwDstBridgeVertIDs[i], rwDstBridgeTargetGroups[i], newVertIndex);
						secretBridges.Add(secretBridge);
					}

					secretAreas.Add(new ExportedData.ExportedGeometrySecretArea(TS, TSC, BR, BRC));
				}

			}
		}
		private List<CompositeContour> GenerateSecretAreasHelper_BuildCompositeContourObjects(simpleFramework.SimpleRenderer rend, List<CompositeBridge> bridgeList) {
			GenerateSecretAreasHelper_BuildCompositeContourObjectsHelper_BuildAndInitBridges(rend, bridgeList);

			//ok now we want to build our composite objects:
			List<CompositeContour> cList = new List<CompositeContour>();
			int currentContourID = 0;
			//theres 2 cases after the previous stage,
			//no bridge segments on the edge; we dont even need to worry about this edge and it can be discarded
			//the edge HAS bridge segments on it, in which case its going to spawn a composite edge
			//composite edges have multiple edges, but each subcontour is only associated with 1 contour id

			for (int b = 0; b < bridgeList.Count; b++) {
				CompositeBridge curBridgeTest = bridgeList[b];
				//care: process out before in because we can, and out should represent the EDGES that ARE the key!
				if (curBridgeTest.outCompositeID == -2) {
					GenerateSecretAreasHelper_BuildCompositeContourObjectsHelper_BuildAndAddCompositeContour(rend, currentContourID, bridgeList, b, true, cList);
					currentContourID++;
				}
				if (curBridgeTest.inCompositeID == -2) {
					GenerateSecretAreasHelper_BuildCompositeContourObjectsHelper_BuildAndAddCompositeContour(rend, currentContourID, bridgeList, b, false, cList);
					currentContourID++;
				}
			}
			return cList;
		}







	}
}
