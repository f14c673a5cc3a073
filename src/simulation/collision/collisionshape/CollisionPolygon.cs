/*
 * Holds a polygon outline and optional circles as collision features inflated by one radius, and
 * keeps their bounding boxes current. Construction copies the points into three index-aligned
 * position lists (body-local, current world, predicted world), makes one segment per point, then
 * classes each vertex as convex or concave from its neighbouring edges; circles are appended
 * afterwards. InitCollisionData links every feature to a body before the first update. Each update
 * re-transforms positions, then rebuilds vertex boxes and the segment boxes built from them.
 * RegisterBelt turns a run of vertices into a local-space constraint path offset by the radius.
 */
using System;
using System.Collections.Generic;
using TestApp.simpleFramework;
using TestApp.math;
using TestApp.simulation.collision.aabb;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.collision.geometryfeature;
using TestApp.simulation.collision.sweptpolygon;
using TestApp.simulation.dynamics.constraintgeometry;

namespace TestApp.simulation.collision.collisionshape
{
	public class CollisionPolygon : CollisionShape
	{
		private static double AABBbias = 0.0;
		private static double collisionmargin = 0.0;

		/// <summary>
		/// AABBbias is read on every swept box update, but the margin is read only in the
		/// constructor, so a later call leaves existing polygons' radius unchanged.
		/// </summary>
		public static void SetInflationAmounts(double aabb, double margin)
		{
			AABBbias = aabb;
			collisionmargin = margin;
		}

		public int UID;
		/// <summary>
		/// Inflation radius of the whole outline: the constructor's rad plus the collision margin
		/// at that moment.
		/// </summary>
		private double r;

		private List<GeometryFeature> featureList;
		private List<CircleVert> circleList;
		private List<Lineseg> segList;
		private List<Vertex_Base> vertList;
		private List<ConvexVert> convexList;
		private List<GeometryFeature> nonconvexList;	// does not include circle geometry
		/// <summary>
		/// posList_Local, posList and posList_Predicted stay index-aligned with vertList: polygon
		/// points first, then circles in the order added.
		/// </summary>
		private List<vec2> posList_Local;
		private List<vec2> posList;
		private List<vec2> posList_Predicted;
		private uint collisiongroupUID;

		public CollisionPolygon (List<vec2> pList, double rad)
		{
			UID = -1;

			featureList = new List<GeometryFeature>();
			r = rad+collisionmargin;
			circleList = new List<CircleVert>();
			segList = new List<Lineseg>();
			vertList = new List<Vertex_Base>();
			convexList = new List<ConvexVert>();
			nonconvexList = new List<GeometryFeature>();
			posList_Local = new List<vec2>();
			posList = new List<vec2>();
			posList_Predicted = new List<vec2>();
			// An empty list yields no segments or polygon vertices, leaving a shape made only of
			// circles added later.
			if (pList.Count>0) { BuildGeometry (pList); }
			collisiongroupUID = GeomHelper.GetNewCollisionGroupUID();
		}

		public void SetUID(int n) { UID = n; }
		public int GetUID() { return UID; }

		public void SetCollisionGroup(uint gUID) { collisiongroupUID = gUID; }
		public uint GetCollisionGroup() { return collisiongroupUID; }

		/// <summary>
		/// The parameter r is the circle's own radius and shadows the polygon's field; the box code
		/// adds each vertex's radius to the polygon radius.
		/// </summary>
		public void AddCircle(vec2 localpos, double r)
		{
			posList_Local.Add(localpos.Clone());
			posList.Add(localpos.Clone());
			posList_Predicted.Add(localpos.Clone());
			GenerateCircleVert(posList[posList.Count-1], posList_Local[posList_Local.Count-1], r);
		}

		public SweptPolygon GenerateSweptPolygon()
		{
			// convexList also holds circle verts, so circle centres become outline points too.
			List<ConvexVert> cVerts = GetConvexVerts();
			List<vec2> localVerts = new List<vec2>();
			for (int i=0; i<cVerts.Count; i++)
			{
				vec2 v = cVerts[i].GetPos_Local();
				localVerts.Add(v.Clone());
			}
			return new SweptPolygon(localVerts);
		}

		public ConstraintGeometry RegisterBelt(int startIndex, int endIndex, ConveyorBelt belt)
		{
			List<vec2> localPath = new List<vec2>();
			// N is the number of steps from startIndex to endIndex, wrapping by vertList.Count;
			// equal indices mean a closed loop over every vertex. E.g. with 5 vertices, start 3
			// and end 1 give N = 3, visiting vertices 3, 4, 0 and 1.
			int N = endIndex-startIndex;
			bool isLoop = false;
			if (N==0) { N = vertList.Count; isLoop = true; }
			else if (N<0) { N += vertList.Count; }

			ConstraintGeometry retVal = new ConstraintGeometry(isLoop);

			Vertex_Base vStart = vertList[startIndex];
			vStart.SetBelt(belt);


            if (vStart is ConvexVert)
            {
                // In a loop the start vertex is revisited as the last step, whose line and arc end
                // at this CCW point, so the path begins there.
                if (isLoop)
                {
                    ConvexVert cv = vStart as ConvexVert;
					vec2 q1 = GetInflatedPosition_CCW(cv);
                    retVal.BeginPathDefinition(q1);
                }
                else
                {
                    ConvexVert cv = vStart as ConvexVert;
                    vec2 q1 = GetInflatedPosition_CW(cv);
                    vec2 vm = GetInflatedPosition_CCW(cv);
                    vec2 pos = cv.GetPos_Local();
                    retVal.BeginPathDefinition(q1);
                    retVal.AddPathSegment_Arc(vm, pos);
                }
            }
            else if (vStart is ConcaveVert)
            {
                ConcaveVert cv = vStart as ConcaveVert;
                vec2 q1 = GetInflatedPosition(cv);
                retVal.BeginPathDefinition(q1);
            }
            else
            {
                // On a circle vert the path is returned without EndPathDefinition.
                Console.WriteLine("WARNING! CollisionPolygon.RegisterBelt() found a belt over a circle vert! That's not allowed!!");
                return retVal;
            }

            // Each middle vertex belts itself and the segment leading into it, then adds a
            // straight run to its CW point and, if convex, an arc about its position ending at its
            // CCW point.
            for (int i=1; i<N; i++)
			{
				int index = (startIndex+i)%vertList.Count;
				Vertex_Base v = vertList[index];
				Lineseg vPrevSeg = v.GetPrevSeg();
				v.SetBelt(belt);
				vPrevSeg.SetBelt(belt);

				if (v is ConvexVert)
				{
					ConvexVert cv = v as ConvexVert;
					vec2 q = GetInflatedPosition_CW(cv);
					retVal.AddPathSegment_Lineseg(q);
					vec2 qm = GetInflatedPosition_CCW(cv);
					vec2 pos = cv.GetPos_Local();
					retVal.AddPathSegment_Arc(qm, pos);
				}
				else if (v is ConcaveVert)
				{
					ConcaveVert cv = v as ConcaveVert;
					vec2 q = GetInflatedPosition(cv);
					retVal.AddPathSegment_Lineseg(q);
				}
                else
                {
                    Console.WriteLine("WARNING! CollisionPolygon.RegisterBelt() found a belt over a circle vert! That's not allowed!!");
                    return retVal;
                }

            }


			{
				// The final vertex is handled like the middle ones but also closes the path; in a
				// loop it is the start vertex again.
				int index = (startIndex+N)%vertList.Count;
				Vertex_Base v = vertList[index];
				Lineseg vPrevSeg = v.GetPrevSeg();
				v.SetBelt(belt);
				vPrevSeg.SetBelt(belt);

				if (v is ConvexVert)
				{
					ConvexVert cv = v as ConvexVert;
					vec2 q = GetInflatedPosition_CW(cv);
					retVal.AddPathSegment_Lineseg(q);
					vec2 qm = GetInflatedPosition_CCW(cv);
					vec2 pos = cv.GetPos_Local();
					retVal.AddPathSegment_Arc(qm, pos);
                    retVal.EndPathDefinition();
                }
				else if (v is ConcaveVert)
				{
					ConcaveVert cv = v as ConcaveVert;
					vec2 q = GetInflatedPosition(cv);
					retVal.AddPathSegment_Lineseg(q);
                    retVal.EndPathDefinition();
                }
                else
                {
                    Console.WriteLine("WARNING! CollisionPolygon.RegisterBelt() found a belt over a circle vert! That's not allowed!!");
                    return retVal;
                }
            }

			return retVal;
		}

		/// <summary>
		/// Offsets the vertex by r along the normalised perpendicular of its next segment's
		/// tangent; the CW variant uses the previous segment, so the two points bound the arc
		/// around a convex corner.
		/// </summary>
		private vec2 GetInflatedPosition_CCW(ConvexVert vert)
		{
			vec2 pos = vert.GetPos_Local();
			vec2 offset = vert.GetNextSeg().GetTangent_Local().Perp();
			offset.Normalize();
			offset.Scale(r);
			vec2 retVal = pos.Plus(offset);
			return retVal;
		}

		private vec2 GetInflatedPosition_CW(ConvexVert vert)
		{
			vec2 pos = vert.GetPos_Local();
			vec2 offset = vert.GetPrevSeg().GetTangent_Local().Perp();
			offset.Normalize();
			offset.Scale(r);
			vec2 retVal = pos.Plus(offset);
			return retVal;
		}

		private vec2 GetInflatedPosition(ConcaveVert vert)
		{
			vec2 retVal = GeomHelper.CalcConcaveVertexAbsoluteQ_Local(vert,r);
			return retVal;
		}

        private void BuildGeometry(List<vec2> pList)
		{

			for (int i=0; i<pList.Count; i++)
			{
				posList_Local.Add(pList[i].Clone());
				posList.Add(posList_Local[i].Clone());
				posList_Predicted.Add(posList_Local[i].Clone());
				SpawnLineseg(i);
			}
			// Vertices come in a second pass because vertex i needs segment i-1 and segment i,
			// which all exist only after the first loop.
			for (int i=0; i<posList.Count; i++)
			{
				SpawnVertex(i);
			}
			for (int i=0; i<segList.Count; i++)
			{
				bool passed = segList[i].VerifyCorrect();
				if (!passed)
				{
					Console.WriteLine("WARNING! a polygon has found an incorrect lineseg: "+i);
				}
			}
		}

		private void SpawnLineseg(int i)
		{
			Lineseg ls = new Lineseg();
			segList.Add(ls);
            nonconvexList.Add(ls);
			PushFeature(ls);
			if (segList.Count != i+1)
			{
				Console.WriteLine("WARNING! CollisionPolygon.SpawnLineseg() has an out-of-sync segList: "+segList.Count+","+i);
			}
		}

		private void SpawnVertex(int i)
		{
			// Segment i-1 is the edge into vertex i and segment i the edge out of it; indices
			// wrap, so vertex 0 uses the last segment.
			Lineseg prevseg = segList[((i-1+segList.Count)%segList.Count)];
			Lineseg nextseg = segList[i];
			vec2 priorPos = posList[((i-1+posList.Count)%posList.Count)];
			vec2 nextPos = posList[((i+1)%posList.Count)];
			vec2 pos = posList[i];
			vec2 posLocal = posList_Local[i];

			vec2 diff1 = priorPos.To(pos);
			vec2 perp = pos.To(nextPos).Perp();
			// dot compares the incoming edge with the perpendicular of the outgoing edge, and its
			// sign tells which way the outline turns. The bias is absolute and the edges are not
			// normalised, so with edges of length 0.01 the dot cannot exceed 0.0001 and the vertex
			// falls to the near-parallel branch.
			double dot = perp.Dot(diff1);
			double bias = 0.001;
			if (dot<-bias)
			{
                GenerateConcaveVert(i, pos, posLocal, prevseg, nextseg);
			}
			else if (dot>bias)
			{
				GenerateConvexVert(i, pos, posLocal, prevseg, nextseg);
			}
			else
			{
                // Near-parallel edges either continue straight or double back; check compares the
                // outgoing edge's perpendicular with the incoming edge's perpendicular to tell
                // them apart. Both become convex; only the case with check zero or above is
                // reported.
                vec2 diff2 = diff1.Perp();
                double check = perp.Dot(diff2);
                if (check < 0.0)
                {
                    GenerateConvexVert(i, pos, posLocal, prevseg, nextseg);
                }
                else
                {
                    Console.WriteLine("WARNING! CollisionPolygon.SpawnVertex() just generated a parallel vert: " + i);
                    GenerateConvexVert(i, pos, posLocal, prevseg, nextseg);
                }
            }
        }

		private void GenerateConcaveVert(int i, vec2 pos, vec2 pS, Lineseg prevseg, Lineseg nextseg)
		{
			ConcaveVert cv = new ConcaveVert(pos,pS,prevseg,nextseg);
			vertList.Add(cv);
            nonconvexList.Add(cv);
			PushFeature(cv);
			// The count check relies on vertices being spawned in index order before any circle is
			// added.
			if (vertList.Count != i+1)
			{
				Console.WriteLine("WARNING! CollisionPolygon.GenerateConcaveVert() has an out-of-sync vertList: "+vertList.Count+","+i);
			}
		}

		private void GenerateConvexVert(int i, vec2 pos, vec2 pS, Lineseg prevseg, Lineseg nextseg)
		{
			ConvexVert cv = new ConvexVert(pos,pS,prevseg,nextseg);
			vertList.Add(cv);
			convexList.Add(cv);
			PushFeature(cv);
			if (vertList.Count != i+1)
			{
				Console.WriteLine("WARNING! CollisionPolygon.GenerateConvexVert() has an out-of-sync vertList: "+vertList.Count+","+i);
			}
		}

		/// <summary>
		/// Circle verts go into vertList and convexList but not into nonconvexList, and they have no
		/// neighbouring segments.
		/// </summary>
		private void GenerateCircleVert(vec2 pos, vec2 pS, double r)
		{
			CircleVert cv = new CircleVert(pos,pS,r);
			circleList.Add(cv);
			vertList.Add(cv);
			convexList.Add(cv);
			PushFeature(cv);
		}

		private void PushFeature(GeometryFeature f)
		{
			featureList.Add(f);
		}

		public void InitCollisionData(vec2 p, double orn, Body bod)
		{
			LinkFeaturesToBody(bod);
			TransformToWorldspace(p,orn);
			// The predicted pose equals the current one here, so the first boxes cover only the
			// current pose.
			UpdateCollisionGeometry_Swept(p,orn,p,orn);
		}

		private void LinkFeaturesToBody(Body bod)
		{
			for (int i=0; i<featureList.Count; i++)
			{
				featureList[i].SetBody(bod);
			}
		}

		public uint GetShapeType() { return GeomHelper.COLLISIONSHAPE_POLYGON; }


		public void TransformToWorldspace(vec2 origin, double rot)
		{
			GeomHelper.TransformVertList(origin, rot, posList_Local, posList);
		}

		private void TransformToPredictedWorldspace(vec2 origin, double rot)
		{
			GeomHelper.TransformVertList(origin, rot, posList_Local, posList_Predicted);
		}

		public void UpdateCollisionGeometry_Swept(vec2 p, double orn, vec2 pF, double ornF)
		{
			// Both transforms must run before the boxes are rebuilt, since the boxes read posList
			// and posList_Predicted.
			TransformToWorldspace(p, orn);
			TransformToPredictedWorldspace(pF,ornF);
			UpdateAABBs_Swept();
		}

		public void UpdateCollisionGeometry_Static(vec2 p, double orn)
		{
			TransformToWorldspace(p, orn);
			UpdateAABBs_Static();
		}

		private void UpdateAABBs_Swept()
		{
			// Each vertex box covers its current and predicted positions padded by its own radius
			// plus the polygon radius and bias; e.g. pos (0,0), predicted (2,1), radii 0.1 and 0,
			// bias 0.05 give (-0.15,-0.15) to (2.15,1.15).
			double circR = GetRadius()+CollisionPolygon.AABBbias;
			for (int i=0; i<vertList.Count; i++)
			{
				AABB bb = vertList[i].GetAABB();
				double circR2 = vertList[i].GetRadius()+circR;
				vec2 pos = posList[i];
				vec2 posF = posList_Predicted[i];
				double px = Math.Min(pos.x, posF.x);
				double mx = Math.Max(pos.x, posF.x);
				double py = Math.Min(pos.y, posF.y);
				double my = Math.Max(pos.y, posF.y);
				bb.Set_MinMax(px-circR2,py-circR2,mx+circR2,my+circR2);
			}
			// Segment boxes are unions of their end vertices' boxes, so this loop must follow the
			// vertex loop.
			for (int i=0; i<segList.Count; i++)
			{
				AABB bb = segList[i].GetAABB();
				// Vertex i starts segment i; circle verts come after the polygon's verts, so the
				// wrap is over the segment count.
				AABB bb0 = vertList[i].GetAABB();
				AABB bb1 = vertList[(i+1)%segList.Count].GetAABB();
				double px = Math.Min(bb0.xmin, bb1.xmin);
				double mx = Math.Max(bb0.xmax, bb1.xmax);
				double py = Math.Min(bb0.ymin, bb1.ymin);
				double my = Math.Max(bb0.ymax, bb1.ymax);
				bb.Set_MinMax(px,py,mx,my);
			}
		}

		private void UpdateAABBs_Static()
		{
            // Unlike the swept update, no AABBbias is added and only the current position is
            // covered.
            double circR = GetRadius();
            for (int i=0; i<vertList.Count; i++)
			{
				AABB bb = vertList[i].GetAABB();
				vec2 pos = posList[i];
				double circR2 = vertList[i].GetRadius()+circR;
                bb.Set_MinMax(pos.x-circR2,pos.y-circR2,pos.x+circR2,pos.y+circR2);
			}
			for (int i=0; i<segList.Count; i++)
			{
				AABB bb = segList[i].GetAABB();
				AABB bb0 = vertList[i].GetAABB();
				AABB bb1 = vertList[(i+1)%segList.Count].GetAABB();
				double px = Math.Min(bb0.xmin, bb1.xmin);
				double mx = Math.Max(bb0.xmax, bb1.xmax);
				double py = Math.Min(bb0.ymin, bb1.ymin);
				double my = Math.Max(bb0.ymax, bb1.ymax);
				bb.Set_MinMax(px,py,mx,my);
			}
		}

		public double GetRadius()
		{
			return r;
		}

		/// <summary>
		/// These getters return the internal lists themselves, so a caller that changes them
		/// changes the polygon.
		/// </summary>
		public List<ConvexVert> GetConvexVerts()
		{
			return convexList;
		}
		public List<Lineseg> GetLinesegs()
		{
			return segList;
		}
		public List<GeometryFeature> GetNonConvexFeatures()
		{
			return nonconvexList;
		}

		public void Draw_AABBs(SimpleRenderer rend)
		{
			for (int i=0; i<featureList.Count; i++)
			{
				featureList[i].DrawAABB(rend);
			}
		}

		public void Draw(SimpleRenderer rend)
		{
			// Segments are drawn before vertices, both inflated by the polygon radius.
			for (int i=0; i<segList.Count; i++)
			{
				Lineseg ls = segList[i];
				ls.Draw_Inflated(rend,r);
			}
			for (int i=0; i<vertList.Count; i++)
			{
				Vertex_Base v = vertList[i];
				v.Draw_Inflated(rend,r);
			}
		}

	}
}
