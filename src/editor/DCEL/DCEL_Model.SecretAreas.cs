using System;
using System.Collections.Generic;
using TestApp.simpleFramework;
using TestApp.editor.ExportedData;
using TestApp.math;

namespace TestApp.editor.DCEL{
	/* A 2D, piecewise-quadratic DCEL. all edges are convex quadratic arcs from vertex to vertex.
	*  Faces are simple polygonal contours with floating-thickness vertices
	*/

	public partial class DCEL_Model{

		#region generate-secret-areas

		/// <summary>
		/// Pairs each marked bridge vertex with a landing spot on another group. Vertex tempFlag
		/// codes are -1 for no bridge, a bridge UID (&gt;= 0) for the owning bridge, and -2 for
		/// taken. A halfedge tempFlag of -2 means a bridge lands on that edge, and the walk step
		/// reads that.
		/// </summary>
		private void GenerateSecretAreasHelper_BuildCompositeContourObjectsHelper_BuildAndInitBridges(SimpleRenderer rend, List<CompositeBridge> bridgeList){
			List<DCEL_Vertex> vertList = vertMan.GetObjectList();
			List<DCEL_Lineseg> segList = segMan.GetObjectList();

			//0. setup tempFlags
			for(int i = 0; i<vertList.Count; i++){
				DCEL_Vertex vert = vertList[i];
				vert.tempFlag = -1;//bridges store their UID here. -2 = taken, -3 = joint(has two links)

				if(!vert.isSecretBridge){continue;}
				// Only an endpoint (degree <= 1) on a regular contour can act as a bridge.
				// Anything else keeps tempFlag -1 and gets no CompositeBridge.
				if(GetVertexDegree(vert)>1 || GetHalfedgeContour(vert.halfedge).contourType!=ContourType.regular){continue;}//not valid

				// The UID equals the bridge's index in bridgeList, so bridgeList[vert.tempFlag]
				// finds the owner straight from the vertex.
				int uid = bridgeList.Count;

				vert.tempFlag = uid;
				CompositeBridge bridge = new CompositeBridge(uid, vert);
				bridgeList.Add(bridge);
			}
			for(int i = 0; i<segList.Count; i++){
				DCEL_Lineseg seg = segList[i];

				// Clears any halfedge -2 marks left from earlier passes before bridges are placed.
				seg.halfedge.tempFlag = -1;//taken flag
				
				seg.halfedge.twin.tempFlag = -1;//taken flag
			}

			//1. buildas many valid bridges as we can
			for(int bridgeID = 0; bridgeID<bridgeList.Count; bridgeID++){
				CompositeBridge bridge = bridgeList[bridgeID];

				// -2 means solved and -3 means joint. An earlier offshoot may already have turned
				// this bridge into a joint, so it needs no landing of its own.
				if(bridge.outCompositeID <= -2){
					if(bridge.inCompositeID > -2){
						System.Console.WriteLine("WARNING! TEST_GenerateCompositeContours() found an inconsistant bridge: "+bridgeID+" .. "+bridge.inCompositeID+","+bridge.outCompositeID);
					}

					continue;//already solved
				}

				bool hasSolution = false;

				
				//A. look for an already-colliding edge (at either end)
				for(int i = 0; i<vertList.Count; i++){
					DCEL_Vertex vert = vertList[i];

					if(GenerateSecretAreasHelper_CollideBridgeVert(bridge, vert)){
						// The target vertex is either owned by another bridge (>= 0) or already
						// taken (< 0). Only an owned one can be offshot from.
						if(vert.tempFlag!=-1){
							//*2. get crazy: hmm, more than one bridge already tapped this edge... no good guess link?
							//*solve by getting the next closest edge off of the most recent twin dir (hacky). 
							//*may get garbage if there is another bridge nearby in the direction of the second seg-hit

							if(vert.tempFlag < 0){continue;}//must still own it

							CompositeBridge savedBridge = bridgeList[vert.tempFlag];

							if(savedBridge.outCompositeID == -2){
								if(savedBridge.inCompositeID != -2){
									System.Console.WriteLine("WARNING! TEST_GenerateCompositeContours() found a collision with an inconsistant bridge: "+i+" .. "+savedBridge.inCompositeID+","+savedBridge.outCompositeID);
								}

								continue;
							}

							//else, we are safe to offshoot
							bridge.inEdge = vert.halfedge.twin;
							bridge.inT = 1.0;
							
							bridge.outEdge = vert.halfedge;
							bridge.outT = 0.0;

							bridge.inCompositeID = -2;
							bridge.outCompositeID = -2;

							vert.halfedge.tempFlag = -2;
							vert.halfedge.twin.tempFlag = -2;
							vert.tempFlag = -2;

							savedBridge.inCompositeID = -3;
							savedBridge.outCompositeID = -3;
						}else{
							// The bridge vertex's halfedge runs back into its own segment, so this
							// steps from the target vertex toward the bridge. The closest
							// clockwise halfedge from that point picks the wedge the bridge
							// enters, as for a new segment, and its twin and twin.next are the
							// edges in and out of that vertex.
							vec2 bridgeDir = GetHalfedgeVector(bridge.vert.halfedge);
							vec2 straightPos = vert.pos.Plus(bridgeDir);

							DCEL_Halfedge inEdge = GetVertexHalfedge_ClosestCW(straightPos, vert).twin;
							DCEL_Halfedge outEdge = inEdge.next;

							// Landing on a hole contour would join a filled area to a hole, so
							// that candidate is dropped and the search moves to the next vertex.
							if(GetHalfedgeContour(inEdge).contourType != ContourType.regular){continue;}//don't use fucking holes - what could possibly go wrong?! ;)

							inEdge.tempFlag = -2;
							outEdge.tempFlag = -2;

							bridge.inEdge = inEdge;
							bridge.inT = 1.0;
							
							bridge.outEdge = outEdge;
							bridge.outT = 0.0;

							bridge.inCompositeID = -2;
							bridge.outCompositeID = -2;

							vert.tempFlag = -2;
						}

						hasSolution = true;
						break;//*break no matter what: we are maxing out the occupancy density of verts and edges
					}
				}
				if(hasSolution){continue;}


				//B. look for an irregular edge
				for(int i = 0; i<segList.Count; i++){
					DCEL_Lineseg seg = segList[i];

					double outT = GenerateSecretAreasHelper_CollideBridgeSeg(bridge, seg);

					// A negative value is a miss. Otherwise outT is the hit's fraction along
					// seg.halfedge, inside (0, 1).
					if(0.0<=outT){
						vec2 bridgeDir = GetHalfedgeVector(bridge.vert.halfedge.twin);

						DCEL_Halfedge originalEdge = seg.halfedge;

						vec2 originalEdgeDir = GetHalfedgeVector(originalEdge);
						vec2 originalEdgePerpDir = originalEdgeDir.Perp();

						// The sign of the bridge direction against the edge normal tells which
						// side the bridge comes from. When the two are near parallel, the sign is
						// taken from the bridge vertex's offset from the edge instead.
						double parallelness = bridgeDir.Dot(originalEdgePerpDir);

						bool flippedThroughEdge = false;
						if(Math.Abs(parallelness)<0.001){//parallel bridge
							vec2 originalEdgeStart = GetHalfedgeStartPos(originalEdge);

							vec2 dToEdgeStart = originalEdgeStart.To(bridge.vert.pos);
							double desperateness = dToEdgeStart.Dot(originalEdgePerpDir);

							if(Math.Abs(desperateness)<0.001){
								System.Console.WriteLine("WARNING! TEST_GenerateCompositeContours() skipped a colinear parallel bridge: "+parallelness+","+desperateness);
								continue;//eh
							}else if(desperateness<0){//needs a little help to get there.. ;)
								flippedThroughEdge = true;
							}

						}else if(parallelness > 0){//flipped onto an edge from the wrong side
							flippedThroughEdge = true;
						}

						// A flipped bridge lands on the twin face, so the parameter is mirrored.
						// For example, outT 0.3 on the edge becomes 0.7 on its twin. In and out
						// share one edge and one t because the bridge touches the middle of the
						// edge.
						if(flippedThroughEdge){
							bridge.inEdge = originalEdge.twin;
							bridge.inT = 1.0 - outT;
							
							bridge.outEdge = originalEdge.twin;
							bridge.outT = 1.0 - outT;

							bridge.inCompositeID = -2;
							bridge.outCompositeID = -2;

							originalEdge.twin.tempFlag = -2;
						}else{
							bridge.inEdge = originalEdge;
							bridge.inT = outT;
							
							bridge.outEdge = originalEdge;
							bridge.outT = outT;

							bridge.inCompositeID = -2;
							bridge.outCompositeID = -2;

							originalEdge.tempFlag = -2;
						}

						hasSolution = true;
						break;
					}
				}//end for each seg
				if(hasSolution){continue;}

				//else: no solution! move along little doggy ;)
			}
			

			//2. visualize
			for(int i = 0; i<bridgeList.Count; i++){
				CompositeBridge bridge = bridgeList[i];

				// Red marks a solved bridge (-2), green a joint (-3), and half-faded grey one that
				// found no landing.
				if(bridge.outCompositeID == -2){
					rend.SetStyle(1.0, 136,34,34, 1.0);

				}else if(bridge.outCompositeID == -3){
					rend.SetStyle(1.0, 34,136,34, 1.0);

				}else{
					rend.SetStyle(1.0, 136,136,136, 0.5);
				}

				rend.DrawCircle(bridge.vert.pos.x, bridge.vert.pos.y, maxCompositeBridgeDistance);

			}
		}

		/// <summary>
		/// Walks from link to link until it returns to the starting link, stamping compositeUID
		/// into each link it uses. The cap is two links per bridge plus one, since every bridge has
		/// one in-link and one out-link.
		/// </summary>
		private void GenerateSecretAreasHelper_BuildCompositeContourObjectsHelper_BuildAndAddCompositeContour(SimpleRenderer rend, int compositeUID, List<CompositeBridge> bridgeList, int startingBridgeID, bool startingIsOutLink, List<CompositeContour> compositeList){
			//unroll a loop of points - it can stop anywhere
			CompositeContour contour = new CompositeContour();

			int curBridgeID = startingBridgeID;
			bool isOutLink = startingIsOutLink;

			int timeout = 0;
			int timeout_max = bridgeList.Count*2 + 1;

			while(true){
				timeout++;
				if(timeout>timeout_max){
					System.Console.WriteLine("WARNING! GenerateSecretAreasHelper_BuildCompositeContourObjectsHelper_BuildAndAddCompositeContour() is inf-looping!");
					return;
				}

				CompositeBridge bridge = bridgeList[curBridgeID];

				DCEL_Halfedge curEdge = null;
				double curT = -1.0;

				if(isOutLink){
					curEdge = bridge.outEdge;
					curT = bridge.outT;
				}else{
					// An in-link continues along the bridge vertex's own halfedge from its start
					// (t = 0).
					curEdge = bridge.vert.halfedge;

					if(curEdge==null){
						System.Console.WriteLine("*NULL EDGE* "+curBridgeID);

						if(bridge.vert==null){
							System.Console.WriteLine("*NULL VERT*");
						}
					}

					curT = 0.0;
				}

				//manual walk call
				if(!GenerateSecretAreasHelper_BuildCompositeContourObjectsHelper_BuildAndAddCompositeContourHelper_WalkAndAddPointsToNextLink(rend, contour, curEdge, curT, bridgeList)){return;}

				//chase down this link and go into the other one.. walk
				CompositePoint lastPoint = contour.GetLastPoint();

				// Each face walk must end on a bridge point. bridgeID -1 marks a plain corner.
				if(lastPoint.bridgeID < 0){
					System.Console.WriteLine("WARNING! GenerateSecretAreasHelper_BuildCompositeContourObjectsHelper_BuildAndAddCompositeContour() found a non-link last point!");
					return;
				}

				CompositeBridge link = bridgeList[lastPoint.bridgeID];

				if(lastPoint.isOutLink){
					// Only a link still at -2 can be used. A value >= 0 means another composite
					// already took it, and -1 means the link never collided. Either way the whole
					// composite is abandoned.
					if(link.outCompositeID != -2){
						if(link.outCompositeID >= 0){
							System.Console.WriteLine("WARNING! GenerateSecretAreasHelper_BuildCompositeContourObjectsHelper_BuildAndAddCompositeContour() jumped to an already-visited out-link");
						}else if(link.outCompositeID == -1){
							System.Console.WriteLine("WARNING! GenerateSecretAreasHelper_BuildCompositeContourObjectsHelper_BuildAndAddCompositeContour() jumped to a non-colliding out-link");
						}else{
							System.Console.WriteLine("WARNING! GenerateSecretAreasHelper_BuildCompositeContourObjectsHelper_BuildAndAddCompositeContour() jumped to an invalid out-link: "+link.outCompositeID);
						}
						return;//inv link
					}
					
					link.outCompositeID = compositeUID;
				}else{
					if(link.inCompositeID != -2){
						if(link.inCompositeID >= 0){
							System.Console.WriteLine("WARNING! GenerateSecretAreasHelper_BuildCompositeContourObjectsHelper_BuildAndAddCompositeContour() jumped to an already-visited in-link");
						}else if(link.inCompositeID == -1){
							System.Console.WriteLine("WARNING! GenerateSecretAreasHelper_BuildCompositeContourObjectsHelper_BuildAndAddCompositeContour() jumped to a non-colliding in-link");
						}else{
							System.Console.WriteLine("WARNING! GenerateSecretAreasHelper_BuildCompositeContourObjectsHelper_BuildAndAddCompositeContour() jumped to an invalid in-link: "+link.inCompositeID);
						}
						return;//inv link
					}
					
					link.inCompositeID = compositeUID;
				}

				//set up for the next one
				if(lastPoint.bridgeID==startingBridgeID && lastPoint.isOutLink==startingIsOutLink){break;}//done with this composite contour
				curBridgeID = lastPoint.bridgeID;
				isOutLink = lastPoint.isOutLink;
			}

			//5. compute double area to classify the contour type
			List<CompositePoint> pointList = contour.GetCompositePointList();
			// Shoelace sum over each bridge jump (in0 to out0) and each walked chord (out0 to the
			// next point's in-position). After the halving it holds the signed area. For example,
			// a 2 x 2 square walked counter-clockwise gives +4.
			double doubleArea = 0.0;

			for(int i = 0; i<pointList.Count; i++){
				CompositePoint point0 = pointList[i];
				CompositePoint point1 = pointList[(i+1)%pointList.Count];

				vec2 outVert0 = GetHalfedgeStartPos(point0.curEdge);
				vec2 outVector0 = GetHalfedgeVector(point0.curEdge);
				outVector0.Scale(point0.curT);
				vec2 out0 = outVert0.Plus(outVector0);
					
				vec2 outVert1 = GetHalfedgeStartPos(point1.prevEdge);
				vec2 outVector1 = GetHalfedgeVector(point1.prevEdge);
				outVector1.Scale(point1.prevT);
				vec2 out1 = outVert1.Plus(outVector1);

				if(point0.bridgeID>=0){
					//out = in
					vec2 inVert0 = GetHalfedgeStartPos(point0.prevEdge);
					vec2 inVector0 = GetHalfedgeVector(point0.prevEdge);
					inVector0.Scale(point0.prevT);
					vec2 in0 = inVert0.Plus(inVector0);

					doubleArea += TwiceSignedEdgeArea(in0, out0);
				}

				doubleArea += TwiceSignedEdgeArea(out0, out1);
			}
			doubleArea /= 2.0;

			//6. save it out
			if(doubleArea > 1.0){//big enough to worry about
				compositeList.Add(contour);
			}
		}

		/// <summary>
		/// Walks one face from startingEdge/startingT until it reaches a bridge, adding a
		/// CompositePoint at every corner passed. The first loop counts the face's edges, and that
		/// count plus one becomes the step limit.
		/// </summary>
		private bool GenerateSecretAreasHelper_BuildCompositeContourObjectsHelper_BuildAndAddCompositeContourHelper_WalkAndAddPointsToNextLink(SimpleRenderer rend, CompositeContour contour, DCEL_Halfedge startingEdge, double startingT, List<CompositeBridge> bridgeList){
			DCEL_Halfedge rootEdge = startingEdge;

			int timeout = 0;

			//crazy: find a destination edge within the region
			DCEL_Halfedge testEdge = rootEdge;
			do{
				timeout++;

				testEdge = testEdge.next;
			}while(testEdge.UID != startingEdge.UID);
				
			DCEL_Halfedge curEdge = startingEdge;
			double curT = startingT;

			timeout++;//*should get hit in first try

			int timeout_max = timeout;
			timeout = 0;

			while(true){//*there could be loops.. such stuff like this could happen if survival isn't really essential ;)

				timeout++;
				if(timeout>timeout_max){
					System.Console.WriteLine("WARNING! GenerateSecretAreasHelper_BuildCompositeContourObjectsHelper_BuildAndAddCompositeContourHelper_WalkAndAddPointsToNextLink() is inf-looping!");
					return false;
				}

				// Among bridges landing on this edge, picks the nearest one ahead of curT. bestT
				// starts at 2.0, which is above any valid t in [0, 1]. A bridge at or behind curT
				// is ignored, so the bridge the walk just left is not picked again.
				if(curEdge.tempFlag == -2){//bridge occupancy
					//follow it to the next closest onramp on the other side
					double bestT = 2.0;
					int bestBridgeID = -1;

					for(int bridgeID = 0; bridgeID<bridgeList.Count; bridgeID++){
						CompositeBridge test = bridgeList[bridgeID];

						if(test.inEdge==null){continue;}//has not been persued yet
						if(test.inEdge.UID != curEdge.UID){continue;}//not this edge

						if(test.inT <= curT){continue;}//behind the current departure point
						if(test.inT >= bestT){continue;}//not the best so far

						bestBridgeID = bridgeID;
						bestT = test.inT;
					}

					if(bestBridgeID >= 0){
						//walked off of the edge towards the expected bridge

						CompositeBridge bestBridge = bridgeList[bestBridgeID];
						// Arrives as an in-link. The contour then continues along the bridge
						// vertex's own halfedge.
						contour.AddCompositePoint(new CompositePoint(bestBridge.inEdge, bestBridge.inT, bestBridge.vert.halfedge, 0.0, bestBridgeID, false, this));

						return true;
					}
				}

				// The edge ends on a bridge vertex. Only a solved bridge (-2) is taken as an
				// out-link; joints and bridges with no landing are walked past like ordinary
				// corners.
				if(curEdge.next.startvert.tempFlag>=0){//hit another bridge - but is it valid?
					CompositeBridge bridge = bridgeList[curEdge.next.startvert.tempFlag];

					if(bridge.outCompositeID == -2){
						//valid bridge: continue along it
						contour.AddCompositePoint(new CompositePoint(bridge.vert.halfedge.prev, 1.0, bridge.outEdge, bridge.outT, curEdge.next.startvert.tempFlag, true, this));

						return true;
					}
					//else, assume a slight miss to the edge for a "regular point"
					//no break - keep walking the edge
				}

				//next edge!
				
				contour.AddCompositePoint(new CompositePoint(curEdge, 1.0, curEdge.next, 0.0, -1, false, this));

				curEdge = curEdge.next;
				curT = 0.0;
			}
			
		}

		/// <summary>
		/// True when the vertex lies strictly within maxCompositeBridgeDistance of the bridge and
		/// belongs to a different group. Same-group hits are refused so a bridge never lands on its
		/// own shape. Comparing squared lengths avoids a square root.
		/// </summary>
		private bool GenerateSecretAreasHelper_CollideBridgeVert(CompositeBridge bridge, DCEL_Vertex vert){
			//REMINDER: must be careful with redundent checks: these are only valid at the time of first test.. :S
			if(bridge.vert.UID == vert.UID){return false;}//same; bad
			if(bridge.vert.groupID == vert.groupID){return false;}//contour shelf; bad

			double maxLenSq = maxCompositeBridgeDistance*maxCompositeBridgeDistance;
			vec2 d = bridge.vert.pos.To(vert.pos);
			if(d.LenSq() < maxLenSq){return true;}
			return false;
		}

		
		/// <summary>
		/// Projects the bridge vertex onto the segment. It returns the fraction along the segment,
		/// or -1 for no hit. Example: a = (0,0), b = (10,0), pos = (4,1) and max distance 2 give a
		/// projection of 4, a perpendicular distance of 1, and a result of 0.4.
		/// </summary>
		private double GenerateSecretAreasHelper_CollideBridgeSeg(CompositeBridge bridge, DCEL_Lineseg seg){
			DCEL_Vertex vert0 = GetHalfedgeStartVert(seg.halfedge);
			DCEL_Vertex vert1 = GetHalfedgeEndVert(seg.halfedge);

			if(bridge.vert.groupID == vert0.groupID){return -1.0;}//hit our own

			vec2 pos = bridge.vert.pos;
			vec2 a = vert0.pos;
			vec2 b = vert1.pos;

			vec2 segDir = a.To(b);
			double segLen = segDir.Len();
			if(segLen==0.0){
				System.Console.WriteLine("WARNING! TEST_GenerateCompositeContoursHelper_CollideBridgeSeg() found a null seg vector!");
				return -1.0;
			}

			segDir.Scale(1.0/segLen);
			vec2 segPerp = segDir.Perp();

			//1. make sure we can possibly hit the edge
			vec2 d = a.To(pos);
			double outT = d.Dot(segDir);
			// Strict bounds leave out projections that land exactly on an endpoint.
			if(0.0 < outT && outT<segLen){//see if the bridge pokes enough to the side
				double outPerpDist = d.Dot(segPerp);
				
				if(Math.Abs(outPerpDist) < maxCompositeBridgeDistance){
					//detect slight miss perp dist
					if(pos.To(a).Len() < maxCompositeBridgeDistance){
						System.Console.WriteLine("WARNING!! TEST_GenerateCompositeContoursHelper_CollideBridgeSeg() found an unhandled bridge-vert0 collision!");
						return -1.0;
					}else if(pos.To(b).Len() < maxCompositeBridgeDistance){
						System.Console.WriteLine("WARNING!! TEST_GenerateCompositeContoursHelper_CollideBridgeSeg() found an unhandled bridge-vert1 collision!");
						return -1.0;
					}

					return outT/segLen;
				}
			}
			return -1.0;
		}

		#endregion

		//master:
		public ExportedGeometry GenerateExportedGeometry(SimpleRenderer rend){
			//1. generate intersection and inflection joints (if vertices are close enough)
			UpdateGroupsAndContours();//touch contours
			// Must follow UpdateGroupsAndContours, because it reads each contour's type and
			// reference edge.
			SolveContours();//thickness

			List<ExportedGeometryGroup_Base> groupListBase = new List<ExportedGeometryGroup_Base>();
			List<ExportedGeometryGroup_Static> groupListStatic = new List<ExportedGeometryGroup_Static>();
			List<ExportedGeometryGroup_Dynamic> groupListDynamic = new List<ExportedGeometryGroup_Dynamic>();
			GenerateEmptyGroups(groupListBase, groupListStatic, groupListDynamic);

			//2. generate contour geometry: abstract solutions for each contour: sentences, arcs, junctions

			List<ExportedGeometryContour> contourListBase = new List<ExportedGeometryContour>();
			GenerateAllContourGeometry(contourListBase, groupListBase);

			//* DEBUG: draw base-contour points:
			if(DEBUG_DrawJointPointLines){
				rend.SetStyle(1.0, 136,34,136, 0.4);

				List<DCEL_Contour> contourList = contourMan.GetObjectList();

				for(int i = 0; i<contourList.Count; i++){
					DCEL_Contour contour = contourList[i];
					DCEL_Halfedge refEdge = contour.referenceEdge;
					// Contour points sit in a block of the group's pointList that starts at
					// startingIndex. Edge offsets wrap modulo numPoints inside that block.
					List<vec2> pointList = groupListBase[refEdge.startvert.groupID].pointList;

					DCEL_Halfedge curEdge = refEdge;
					do{
						vec2 p0 = GetHalfedgeStartPos(curEdge);

						for(int i2 = 0; i2<curEdge.numContourPoints; i2++){
							// The modulo applies only to the offset inside the contour, so indices
							// never leave the block. For example, with numPoints 8, first index 6
							// and i2 = 3, the result is startingIndex + 1.
							vec2 p1 = pointList[contour.startingIndex + (curEdge.firstContourPointIndex + i2)%contour.numPoints];

							rend.DrawLine(p0.x,p0.y, p1.x,p1.y);
						}

						curEdge = curEdge.next;
					}while(curEdge.UID != refEdge.UID);
				}
			}

			//3. generate fills: evaluates the triangle as a thickened triangle set
			List<ExportedGeometryFill> fillListBase = new List<ExportedGeometryFill>();
			List<IndexedTriangle> triangleListBase = new List<IndexedTriangle>();
			GenerateFills(fillListBase, triangleListBase, contourListBase, groupListBase);

			//4. generate secret areas from shadow geometry: is done after regular geometry so we can use tempFlags wherever we want
			List<ExportedGeometrySecretArea> secretAreaList = new List<ExportedGeometrySecretArea>();
			List<HeteroIndexedTriangle> secretAreaFillTri = new List<HeteroIndexedTriangle>();
			List<ExportedGeometrySecretBridge> secretBridgeTempList = new List<ExportedGeometrySecretBridge>();
			// Runs after contours and fills because it overwrites vertex and halfedge tempFlags.
			GenerateSecretAreas(rend, groupListBase, secretAreaList, secretBridgeTempList, secretAreaFillTri);//* generates the mapping part of exportedgeometrysecretarea

			//5. create ExportedGeometry for lazy-rendering
			FinalizeGroups(groupListBase, groupListStatic, groupListDynamic, contourListBase);
			ExportedGeometry exportedGeom = new ExportedGeometry(contourListBase, fillListBase, triangleListBase,
				groupListBase, groupListStatic, groupListDynamic,
				secretAreaFillTri, secretBridgeTempList, secretAreaList);

			return exportedGeom;
		}

		/// <summary>
		/// For each contour, copies edge thickness, length and direction into solver fields, then
		/// relaxes thickness on regular contours. Non-regular contours only get filled joints. An
		/// edge shorter than 0.00001 returns from the whole method, so contours after it keep their
		/// old solver values.
		/// </summary>
		private void SolveContours(){
			List<DCEL_Contour> contourList = contourMan.GetObjectList();

			for(int contourIndex = 0; contourIndex<contourList.Count; contourIndex++){
				DCEL_Halfedge refEdge = contourList[contourIndex].referenceEdge;
				List<DCEL_Halfedge> edgeList = new List<DCEL_Halfedge>();

				//Part 1. collect conventional geometry paramaters
				DCEL_Halfedge curEdge = refEdge;
				DCEL_Halfedge lastEdge = curEdge;
				do{
					vec2 v = GetHalfedgeVector(lastEdge);//modelspace

					double len = v.Len();
					if(Math.Abs(len) < 0.00001){
						System.Console.WriteLine("WARNING! DCEL_Model.SolveThickness() quit on a null edge!: "+lastEdge.UID);
						return;
					}

					lastEdge.solver_thickness = lastEdge.thickness;

					lastEdge.solver_edgelen = len;
					lastEdge.solver_edgedir.Copy(v);
					lastEdge.solver_edgedir.Normalize();

					if(contourList[contourIndex].contourType == ContourType.regular){
						lastEdge.solver_jointtype = HalfedgeJointType.error;//init to error

						edgeList.Add(lastEdge);
					}else{
						lastEdge.solver_jointtype = HalfedgeJointType.filled;
					}

					lastEdge = lastEdge.next;
				}while(lastEdge.UID != curEdge.UID);

				if(contourList[contourIndex].contourType != ContourType.regular){continue;}


				//Part 2. classify each vertex, generate max-expansion buffer values, and determine if the contour is solvable
				for(int i = 0; i<edgeList.Count; i++){
					SolveContoursHelper_ClassifyAndSetupJoint(edgeList[i]);
				}


				//Part 3. fixed-point iteration
				int maxIterations = edgeList.Count*edgeList.Count;
				int iterations = 0;

				//*break ints
				double totalChange = 0.0;
				double minAcceptedChange = 1.0;

				//*until things are going well, or we've completed our func exponent iterations..
				for(int i = 0; i<maxIterations; i++){
					iterations++;

					//*1. satisfy joint constraints
					totalChange = 0.0;
					for(int j = 0; j<edgeList.Count; j++){
						totalChange += SolveContoursHelper_SolveMinThicknessConstraint(edgeList[j]);

						if(edgeList[j].solver_jointtype == HalfedgeJointType.thickness_bevel){	
							totalChange += SolveContoursHelper_SolveMinThicknessBevelConstraint(edgeList[j]);
						}
					}

					//*2. satisfy edge constraints
					for(int j = 0; j<edgeList.Count; j++){
						DCEL_Halfedge edge = edgeList[j];

						// An edge between two colinear joints gets the colinear edge constraint in
						// place of anti-buckling. An edge between two convex bevels gets neither.
						if(edge.solver_jointtype==HalfedgeJointType.colinear && edge.next.solver_jointtype==HalfedgeJointType.colinear){
							totalChange += SolveContoursHelper_SolveColinearEdgeConstraint(edge);

							continue;
						}

						if(edge.solver_jointtype==HalfedgeJointType.convex_bevel && edge.next.solver_jointtype==HalfedgeJointType.convex_bevel){
							continue;
						}

						totalChange += SolveContoursHelper_SolveAntiBucklingConstraint(edge);
					}

					//*3. satisfy global contour constraints
					for(int j = 0; j<edgeList.Count; j++){
						DCEL_Halfedge edge = edgeList[j];

						if(edge.solver_jointtype==HalfedgeJointType.colinear){
							totalChange += SolveContoursHelper_SolveColinearJointConstraint(edge);
							continue;
						}

						if(edge.solver_jointtype==HalfedgeJointType.thickness_bevel){
							totalChange += SolveContoursHelper_SolveAntiPinchingConstraint(edge);

							continue;
						}
					}


					//*4. termination condition; we are stable without having unsolveable edges
					if(totalChange<minAcceptedChange){iterations = 0; break;}
				}

				if(iterations >= maxIterations){
					System.Console.WriteLine("WARNING! DCEL_Model.SolveContours() hit the max number of iterations.. some jackass has made a really fucked-up contour!: "+refEdge.UID+" .. "+totalChange);
				}


				//Part 4. golf concave bevels (they must have an angle <90deg) and fix self-pinching sharp triangles on concave joints. mess with horrible sharp spikes
				for(int i = 0; i<edgeList.Count; i++){
					// Every concave bevel is initialised before the fixing pass, because that pass
					// also reads the neighbour's bevel state.
					if(edgeList[i].solver_jointtype == HalfedgeJointType.concave_bevel){
						SolveContoursHelper_InitConcaveBevel(edgeList[i]);
					}
				}

				//*gimme a B
				for(int i = 0; i<edgeList.Count; i++){
					DCEL_Halfedge edge = edgeList[i];
					// nextEdge holds edge.next, so the S-side fix and the
					// pair fix act on the joint at the far end of edge.
					DCEL_Halfedge nextEdge = edge.next;

					if(edge.solver_jointtype == HalfedgeJointType.concave_bevel){
						SolveContoursHelper_SolveConcaveBevel_FixedT(edge);
					}

					if(nextEdge.solver_jointtype == HalfedgeJointType.concave_bevel){
						SolveContoursHelper_SolveConcaveBevel_FixedS(edge);
					}

					if(edge.solver_jointtype == HalfedgeJointType.concave_bevel && nextEdge.solver_jointtype == HalfedgeJointType.concave_bevel){
						SolveContoursHelper_SolveConcaveBevelPair(edge);
					}
				}
			}
		}


		private void SolveContoursHelper_ClassifyAndSetupJoint(DCEL_Halfedge edge){
			DCEL_Halfedge prevEdge = edge.prev;
			DCEL_Halfedge curEdge = edge;

			// The twin equals prev only at a degree-one vertex, where the contour doubles back.
			// That endcap gets no angle math.
			if(curEdge.twin.UID == prevEdge.UID){//2-edge endcap: special problem
				curEdge.solver_jointtype = HalfedgeJointType.endcap;
				return;
			}

			vec2 prevDir = prevEdge.solver_edgedir;
			vec2 curDir = curEdge.solver_edgedir;

			double prevThickness = prevEdge.solver_thickness;
			double curThickness = curEdge.solver_thickness;

			double dot = prevDir.Dot(curDir);
			// Negative perpdot marks a concave corner and positive a convex one. Below 0.01 the
			// edges count as parallel.
			double perpdot = curDir.Perp().Dot(prevDir);//*positive or negative corner, 0.0 = nearly parallel edge case

			if(Math.Abs(perpdot) < 0.01){//*angle is valid: but is it colinear, or backwards?
				if(dot<0.0){//close to 180 coinciding edges: illegal joint for sampling math. 
					System.Console.WriteLine("WARNING!! DCEL_Model.SolveThicknessHelper_ClassifyAndSetJointType() quit on a sharp corner!: "+dot+","+perpdot+" .. "+curEdge.UID);
					
				}else if( Math.Abs(prevThickness-curThickness) < 0.1){//1. the joint is colinear - which has no leverage (collapses to 0, a colosal behavioral waste)
					curEdge.solver_jointtype = HalfedgeJointType.colinear;
				
				}else{//2. similar to above, sorta: but the junction is the model of an awkward thickness bevel: this joint has a free DoF
					curEdge.solver_jointtype = HalfedgeJointType.thickness_bevel;
				}
				
			}else{
				// A negative dot means the corner turns more than 90 degrees, and it is bevelled
				// on its concave or convex side.
				if(dot < 0.0){//sharp joints: bevel on either side
					if(perpdot<0.0){
						curEdge.solver_jointtype = HalfedgeJointType.concave_bevel;
					}else{
						curEdge.solver_jointtype = HalfedgeJointType.convex_bevel;
					}
					
				}else{//*convex joints; check to see if we aren't just divergent, but are on a thickness bevel trajectory
					// Offsets both edges outward by their thicknesses and intersects the offset
					// lines. t0 and t1 are how far the meeting point runs along each edge.
					vec2 outPos = GetHalfedgeStartPos(curEdge);//* inner joint point

					vec2 outDir0 = prevDir.Perp();
					vec2 outDir1 = curDir.Perp();
						
					outDir0.Scale(prevThickness);
					outDir1.Scale(curThickness);

					vec2 outPos0 = outPos.Plus(outDir0);
					vec2 outPos1 = outPos.Plus(outDir1);
					vec2 negD2 = prevDir.Clone();
					negD2.Scale(-1.0);

					InflatedSurfaceIntersectionPoint intersect = IntersectLineLine(outPos1, curDir, outPos0, negD2);

					if(intersect.isParallel){
						//well.. this shouldn't happen - but better safe than sorry
						System.Console.WriteLine("WARNING!! DCEL_Model.SolveThicknessHelper_ClassifyAndSetJointType() quit on a missed parallel joint!: "+dot+","+perpdot+" .. "+curEdge.UID);
							
					}else{//E. okay - but does it pass the magic threshold?
						// If the meeting point overshoots either edge by more than
						// thicknessBevelThreshold times that edge's length, the corner becomes a
						// thickness bevel, cut at that fraction. For example, with threshold 0.5
						// and a 10-unit edge, t0 above 5 triggers it.
						if(intersect.t0 > thicknessBevelThreshold*curEdge.solver_edgelen || intersect.t1 > thicknessBevelThreshold*prevEdge.solver_edgelen){//simple to detect: prevent massive thickness bevels
							curEdge.solver_jointtype = HalfedgeJointType.thickness_bevel;
							curEdge.solver_bevelT = thicknessBevelThreshold;
							curEdge.solver_bevelS = thicknessBevelThreshold;
						}else{
							if(perpdot<0.0){
								curEdge.solver_jointtype = HalfedgeJointType.concave_regular;
							}else{
								curEdge.solver_jointtype =HalfedgeJointType.convex_regular;
							}
						}
					}
				}
			}
		}
	}
}
