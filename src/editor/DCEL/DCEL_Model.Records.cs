/*
 * Snapshots the model's vertices, linesegs, halfedges, groups and contours into flat record lists,
 * and holds debug checks and drawing for the model. Both record methods call
 * UpdateGroupsAndContours first. They then write a per-type index into each object's serialID and
 * only then build the records, so every ID a record constructor reads is already final. serialID
 * is mutable state on the live objects, so each recording overwrites the numbering left by the one
 * before. The debug half walks the same manager lists, logs broken links to the console, and hands
 * each object to a drawing helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TestApp.simpleFramework;
using TestApp.math;

namespace TestApp.editor.DCEL
{
	public partial class DCEL_Model
	{
		//serialized lists are used to decouple objects from memory location, when copying for undo/redo or saving/loading
#region serialized copy list
		public DCEL_ModelRecord RecordFullModel()
		{
			// Groups and contours are refreshed before the lists are read, so the numbering and
			// records below cover their current state.
			UpdateGroupsAndContours();

			List<DCEL_Vertex> verts = vertMan.GetObjectList();
			List<DCEL_Lineseg> segs = segMan.GetObjectList();
			List<DCEL_Halfedge> edges = edgeMan.GetObjectList();
			List<DCEL_Group> groups = groupMan.GetObjectList();
			List<DCEL_Contour> contours = contourMan.GetObjectList();

			//copy for serializing
			int curSerialID;

			// Each type is numbered from 0 on its own. Three verts get 0,1,2, and the segs start
			// again at 0, so an ID only means something together with its type.
			curSerialID = 0;
			for (int i = 0; i < verts.Count; i++)
			{
				verts[i].serialID = curSerialID;
				curSerialID++;
			}

			curSerialID = 0;
			for (int i = 0; i < segs.Count; i++)
			{
				segs[i].serialID = curSerialID;
				curSerialID++;
			}

			curSerialID = 0;
			for (int i = 0; i < edges.Count; i++)
			{
				edges[i].serialID = curSerialID;
				curSerialID++;
			}

			curSerialID = 0;
			for (int i = 0; i < groups.Count; i++)
			{
				groups[i].serialID = curSerialID;
				curSerialID++;
			}

			curSerialID = 0;
			for (int i = 0; i < contours.Count; i++)
			{
				contours[i].serialID = curSerialID;
				curSerialID++;
			}


			// These checks can only fail if a manager list holds the same object twice. An object
			// at indexes 1 and 3 keeps serialID 3, so index 1 mismatches and the whole recording
			// returns null.
			for (int i = 0; i < verts.Count; i++)
			{
				if (i != verts[i].serialID)
				{
					Console.WriteLine("WARNING! DCEL_Model.RecordFullModel() generated an inconsistant vert serialID: " + i + "," + verts[i].serialID);
					return null;
				}
			}

			for (int i = 0; i < segs.Count; i++)
			{
				if (i != segs[i].serialID)
				{
					Console.WriteLine("WARNING! DCEL_Model.RecordFullModel() generated an inconsistant seg serialID: " + i + "," + segs[i].serialID);
					return null;
				}
			}

			for (int i = 0; i < edges.Count; i++)
			{
				if (i != edges[i].serialID)
				{
					Console.WriteLine("WARNING! DCEL_Model.RecordFullModel() generated an inconsistant edge serialID: " + i + "," + edges[i].serialID);
					return null;
				}
			}

			for (int i = 0; i < groups.Count; i++)
			{
				if (i != groups[i].serialID)
				{
					Console.WriteLine("WARNING! DCEL_Model.RecordFullModel() generated an inconsistant group serialID: " + i + "," + groups[i].serialID);
					return null;
				}
			}

			for (int i = 0; i < contours.Count; i++)
			{
				if (i != contours[i].serialID)
				{
					Console.WriteLine("WARNING! DCEL_Model.RecordFullModel() generated an inconsistant contour serialID: " + i + "," + contours[i].serialID);
					return null;
				}
			}


			// Records are built only after all five types are numbered, so cross-type references
			// such as edge to seg or group to vert read final IDs.
			List<DCEL_VertexRecord> vertRecords = new List<DCEL_VertexRecord>();
			List<DCEL_LinesegRecord> segRecords = new List<DCEL_LinesegRecord>();
			List<DCEL_HalfedgeRecord> edgeRecords = new List<DCEL_HalfedgeRecord>();
			List<DCEL_GroupRecord> groupRecords = new List<DCEL_GroupRecord>();
			List<DCEL_ContourRecord> contourRecords = new List<DCEL_ContourRecord>();

			for (int i = 0; i < verts.Count; i++)
			{
				vertRecords.Add(new DCEL_VertexRecord(verts[i]));
			}

			for (int i = 0; i < segs.Count; i++)
			{
				segRecords.Add(new DCEL_LinesegRecord(segs[i]));
			}

			for (int i = 0; i < edges.Count; i++)
			{
				edgeRecords.Add(new DCEL_HalfedgeRecord(edges[i]));
			}

			for (int i = 0; i < groups.Count; i++)
			{
				groupRecords.Add(new DCEL_GroupRecord(groups[i]));
			}

			for (int i = 0; i < contours.Count; i++)
			{
				contourRecords.Add(new DCEL_ContourRecord(contours[i]));
			}

			// Every seg owns a halfedge and its twin, so the edge count must be exactly double.
			// For example, 5 segs need 10 halfedges, or the method returns null instead of a
			// partial record.
			if (2 * segRecords.Count != edgeRecords.Count)
			{
				Console.WriteLine("WARNING! DCEL_Model.RecordFullModel() generated an inconsistant set of segs/edges: " + segRecords.Count + "," + edgeRecords.Count);
				return null;
			}

			//assemble these lists into the record object
			DCEL_ModelRecord modelRecord = new DCEL_ModelRecord(vertRecords, segRecords, edgeRecords, groupRecords, contourRecords);

			return modelRecord;
		}

		/// <summary>
		/// Records only the linesegs in targetList, their halfedges and endpoints, plus any group
		/// or contour anchored in them. Dangling prev/next links are then re-stitched so the copy
		/// forms closed loops.
		/// </summary>
		public DCEL_ModelRecord RecordPartialModel(List<DCEL_Lineseg> targetList)
		{
			UpdateGroupsAndContours();

			List<DCEL_Vertex> verts = vertMan.GetObjectList();
			List<DCEL_Lineseg> segs = segMan.GetObjectList();
			List<DCEL_Halfedge> edges = edgeMan.GetObjectList();
			List<DCEL_Group> groups = groupMan.GetObjectList();
			List<DCEL_Contour> contours = contourMan.GetObjectList();



			//copy for serializing
			//flag all exported items (we'll pull out only those flagged with -2)
			for (int i = 0; i < verts.Count; i++)
			{
				// Every object is reset to -1 first, so IDs left over from an earlier recording
				// can't be mistaken for a selection mark or a valid index.
				verts[i].serialID = -1;
			}

			for (int i = 0; i < segs.Count; i++)
			{
				segs[i].serialID = -1;
			}

			for (int i = 0; i < edges.Count; i++)
			{
				edges[i].serialID = -1;
			}

			for (int i = 0; i < groups.Count; i++)
			{
				groups[i].serialID = -1;
			}

			for (int i = 0; i < contours.Count; i++)
			{
				contours[i].serialID = -1;
			}


			// -2 marks an object as selected. This loop also changes the live model: each
			// endpoint's halfedge is repointed to the halfedge leaving it inside this seg, so a
			// marked vertex refers to a marked halfedge. A vertex shared by several targets ends
			// up with the halfedge from the last of them in targetList.
			for (int i = 0; i < targetList.Count; i++)
			{
				DCEL_Lineseg s = targetList[i];
				s.serialID = -2;
				s.halfedge.serialID = -2;
				s.halfedge.startvert.serialID = -2;
				s.halfedge.startvert.halfedge = s.halfedge;
				s.halfedge.twin.serialID = -2;
				s.halfedge.twin.startvert.serialID = -2;
				s.halfedge.twin.startvert.halfedge = s.halfedge.twin;
			}

			//assign new serialIDs to the selected items
			List<DCEL_Vertex> vertsSelected = new List<DCEL_Vertex>();
			List<DCEL_Lineseg> segsSelected = new List<DCEL_Lineseg>();
			List<DCEL_Halfedge> edgesSelected = new List<DCEL_Halfedge>();
			List<DCEL_Group> groupsSelected = new List<DCEL_Group>();
			List<DCEL_Contour> contoursSelected = new List<DCEL_Contour>();

			int curSerialID;

			// Only objects marked -2 get compact IDs, in manager order. Verts flagged -1,-2,-1,-2
			// become -1,0,-1,1, so the IDs match the positions in vertsSelected.
			curSerialID = 0;
			for (int i = 0; i < verts.Count; i++)
			{
				DCEL_Vertex v = verts[i];
				if (v.serialID == -2)
				{
					v.serialID = curSerialID;
					vertsSelected.Add(v);
					curSerialID++;
				}
			}

			curSerialID = 0;
			for (int i = 0; i < segs.Count; i++)
			{
				DCEL_Lineseg s = segs[i];
				if (s.serialID == -2)
				{
					s.serialID = curSerialID;
					segsSelected.Add(s);
					curSerialID++;
				}
			}

			curSerialID = 0;
			for (int i = 0; i < edges.Count; i++)
			{
				DCEL_Halfedge h = edges[i];
				if (h.serialID == -2)
				{
					h.serialID = curSerialID;
					edgesSelected.Add(h);
					curSerialID++;
				}
			}

			// Groups are not marked above. A group is kept when its reference vertex received a
			// nonnegative ID, which means that vertex was selected.
			curSerialID = 0;
			for (int i = 0; i < groups.Count; i++)
			{
				DCEL_Group g = groups[i];
				if (g.referenceVert.serialID >= 0)
				{
					g.serialID = curSerialID;
					groupsSelected.Add(g);
					curSerialID++;
				}
			}

			curSerialID = 0;
			// Contours follow the same rule through their reference edge, so a contour is kept
			// only if that halfedge was selected.
			for (int i = 0; i < contours.Count; i++)
			{
				DCEL_Contour c = contours[i];
				if (c.referenceEdge.serialID >= 0)
				{
					c.serialID = curSerialID;
					contoursSelected.Add(c);
					curSerialID++;
				}
			}


			// These are the same duplicate checks as in the full recording, here against the
			// selected lists.
			for (int i = 0; i < vertsSelected.Count; i++)
			{
				if (i != vertsSelected[i].serialID)
				{
					Console.WriteLine("WARNING! DCEL_Model.RecordPartialModel() generated an inconsistant vert serialID: " + i + "," + vertsSelected[i].serialID);
					return null;
				}
			}

			for (int i = 0; i < segsSelected.Count; i++)
			{
				if (i != segsSelected[i].serialID)
				{
					Console.WriteLine("WARNING! DCEL_Model.RecordPartialModel() generated an inconsistant seg serialID: " + i + "," + segsSelected[i].serialID);
					return null;
				}
			}

			for (int i = 0; i < edgesSelected.Count; i++)
			{
				if (i != edgesSelected[i].serialID)
				{
					Console.WriteLine("WARNING! DCEL_Model.RecordPartialModel() generated an inconsistant edge serialID: " + i + "," + edgesSelected[i].serialID);
					return null;
				}
			}

			for (int i = 0; i < groupsSelected.Count; i++)
			{
				if (i != groupsSelected[i].serialID)
				{
					Console.WriteLine("WARNING! DCEL_Model.RecordPartialModel() generated an inconsistant group serialID: " + i + "," + groupsSelected[i].serialID);
					return null;
				}
			}

			for (int i = 0; i < contoursSelected.Count; i++)
			{
				if (i != contoursSelected[i].serialID)
				{
					Console.WriteLine("WARNING! DCEL_Model.RecordPartialModel() generated an inconsistant contour serialID: " + i + "," + contoursSelected[i].serialID);
					return null;
				}
			}


			List<DCEL_VertexRecord> vertRecords = new List<DCEL_VertexRecord>();
			List<DCEL_LinesegRecord> segRecords = new List<DCEL_LinesegRecord>();
			List<DCEL_HalfedgeRecord> edgeRecords = new List<DCEL_HalfedgeRecord>();
			List<DCEL_GroupRecord> groupRecords = new List<DCEL_GroupRecord>();
			List<DCEL_ContourRecord> contourRecords = new List<DCEL_ContourRecord>();

			for (int i = 0; i < vertsSelected.Count; i++)
			{
				vertRecords.Add(new DCEL_VertexRecord(vertsSelected[i]));
			}

			for (int i = 0; i < segsSelected.Count; i++)
			{
				segRecords.Add(new DCEL_LinesegRecord(segsSelected[i]));
			}

			for (int i = 0; i < edgesSelected.Count; i++)
			{
				edgeRecords.Add(new DCEL_HalfedgeRecord(edgesSelected[i]));
			}

			for (int i = 0; i < groupsSelected.Count; i++)
			{
				groupRecords.Add(new DCEL_GroupRecord(groupsSelected[i]));
			}

			for (int i = 0; i < contoursSelected.Count; i++)
			{
				contourRecords.Add(new DCEL_ContourRecord(contoursSelected[i]));
			}

			// Each target seg adds itself and two halfedges, so the 2:1 ratio must hold here too.
			if (2 * segRecords.Count != edgeRecords.Count)
			{
				Console.WriteLine("WARNING! DCEL_Model.RecordPartialModel() generated an inconsistant set of segs/edges: " + segRecords.Count + "," + edgeRecords.Count);
				return null;
			}

			//patch up the prev and next serial IDs on the halfedge records in the selected set
			//track down the prev using the serial structure (as computed in GetVertexHalfedge_ClosestCW_Serialized)
			for (int i = 0; i < edgeRecords.Count; i++)
			{
				DCEL_HalfedgeRecord eRec = edgeRecords[i];
				// A negative prevID is treated as a link that leaves the selection. The twin of
				// the halfedge from GetVertexHalfedge_ClosestCW_Serialized becomes the new prev,
				// and that record's nextID is set as well, so the link is fixed in both
				// directions.
				if (eRec.prevID < 0)
				{
					DCEL_Halfedge eHalf = edgesSelected[i];
					DCEL_Halfedge eHalf_prev = this.GetVertexHalfedge_ClosestCW_Serialized(eHalf).twin;
					if (eHalf_prev != null)
					{
						// Indexing edgeRecords by serialID works because the checks above proved
						// that serialID equals the list index for every selected edge.
						DCEL_HalfedgeRecord eRec_prev = edgeRecords[eHalf_prev.serialID];
						eRec.prevID = eHalf_prev.serialID;
						eRec_prev.nextID = eHalf.serialID;

						// edgesSelected and edgeRecords are filled in the same order, so the
						// halfedge behind record i must carry serialID i.
						if (eHalf.serialID != i)
						{
							Console.WriteLine("WARNING! DCEL_Model.RecordPartialModel() found an inconsistant edge serialID: " + eHalf.serialID + "," + i);
						}
					}
					else
					{
						Console.WriteLine("WARNING! DCEL_Model.RecordPartialModel() couldn't patch an edge: " + eHalf.serialID);
					}
				}
			}

			// Any prev or next link still negative after patching is only logged, and the record
			// is returned anyway.
			for (int i = 0; i < edgeRecords.Count; i++)
			{
				DCEL_HalfedgeRecord eRec = edgeRecords[i];
				if (eRec.prevID < 0 || eRec.nextID < 0)
				{
					Console.WriteLine("WARNING! DCEL_Model.RecordPartialModel() left a cut edge: " + i + "," + eRec.prevID + "," + eRec.nextID);
				}
			}

			//assemble these lists into the record object
			DCEL_ModelRecord modelRecord = new DCEL_ModelRecord(vertRecords, segRecords, edgeRecords, groupRecords, contourRecords);

			return modelRecord;
		}

		/// <summary>
		/// Writes the same value into serialID for each object in the list.
		/// </summary>
		private void SetAllSerialIDs(List<DCEL_Object_Base> objList, int val)
		{
			for (int i = 0; i < objList.Count; i++)
			{
				objList[i].serialID = val;
			}
		}
#endregion

#region debug
		/// <summary>
		/// Reports by console only and changes nothing except the group/contour refresh. It runs
		/// four manager self-checks, then per-object link checks, then compares the stored group
		/// and contour counts with the manager counts.
		/// </summary>
		public void ValidateModel()
		{
			UpdateGroupsAndContours();

			Console.WriteLine("..validating DCEL_Model..");

			Console.WriteLine("checking vertex manager..");
			vertMan.VerifyConsistancy();

			Console.WriteLine("checking lineseg manager..");
			segMan.VerifyConsistancy();

			Console.WriteLine("checking halfedge manager..");
			edgeMan.VerifyConsistancy();

			Console.WriteLine("checking group manager..");
			groupMan.VerifyConsistancy();




			List<DCEL_Vertex> verts = vertMan.GetObjectList();
			for (int i = 0; i < verts.Count; i++)
			{
				ValidateVertex(verts[i]);
			}

			List<DCEL_Lineseg> segs = segMan.GetObjectList();
			for (int i = 0; i < segs.Count; i++)
			{
				ValidateLineseg(segs[i]);
			}

			List<DCEL_Halfedge> edges = edgeMan.GetObjectList();
			for (int i = 0; i < edges.Count; i++)
			{
				ValidateHalfedge(edges[i]);
			}


			int temp_numComponents = groupMan.GetObjectList().Count;
			if (numComponents != temp_numComponents)
			{
				Console.WriteLine("WARNING!! inconsistant number of groups: " + numComponents + "," + temp_numComponents);
			}

			int temp_numContours = contourMan.GetObjectList().Count;
			if (numContours != temp_numContours)
			{
				Console.WriteLine("WARNING!! inconsistant number of contours: " + numContours + "," + temp_numContours);
			}


		}

		private void ValidateVertex(DCEL_Vertex v)
		{
			// A vertex's halfedge must start at that same vertex. Objects are compared by UID, not
			// by reference.
			if (v.UID != v.halfedge.startvert.UID)
			{
				Console.WriteLine("WARNING! DCEL_Model.ValidateVertex() found an inconsistant vert: " + v.UID + "," + v.halfedge.startvert.UID);
			}
		}

		private void ValidateLineseg(DCEL_Lineseg s)
		{
			// A seg's halfedge must point back to that seg.
			if (s.UID != s.halfedge.lineseg.UID)
			{
				Console.WriteLine("WARNING! DCEL_Model.ValidateLineseg() found an inconsistant seg: " + s.UID + "," + s.halfedge.lineseg.UID);
			}
		}

		private void ValidateHalfedge(DCEL_Halfedge h)
		{
			bool r = false;

			// Twin links must be symmetric, so twin of twin is h itself.
			r = (h.UID == h.twin.twin.UID);
			if (!r)
			{
				Console.WriteLine("WARNING! DCEL_Model.ValidateLineseg() found inconsistant twin links: " + h.UID + "," + h.twin.twin.UID);
			}

			// Both halves of a twin pair must belong to the same seg.
			r = (h.lineseg.UID == h.twin.lineseg.UID);
			if (!r)
			{
				Console.WriteLine("WARNING! DCEL_Model.ValidateLineseg() found inconsistant twin halfedges: " + h.lineseg.UID + "," + h.twin.lineseg.UID);
			}

			// prev and next must agree, so following prev and then next returns to h.
			r = (h.UID == h.prev.next.UID);
			if (!r)
			{
				Console.WriteLine("WARNING! DCEL_Model.ValidateLineseg() found inconsistant prev edge: " + h.UID + "," + h.prev.next.UID);
			}

			// The mirror check: following next and then prev must also return to h.
			r = (h.UID == h.next.prev.UID);
			if (!r)
			{
				Console.WriteLine("WARNING! DCEL_Model.ValidateLineseg() found inconsistant next edge: " + h.UID + "," + h.next.prev.UID);
			}

		}

		/// <summary>
		/// Vertices are always drawn. drawVerts only picks the box size, 2.0 when set and 1.0
		/// otherwise. Segs, halfedges and groups are drawn only when their flags are set.
		/// </summary>
		public void Draw(SimpleRenderer rend, bool drawVerts, bool drawSegs, bool drawEdges, bool drawGroups)
		{
			List<DCEL_Vertex> verts = vertMan.GetObjectList();
			for (int i = 0; i < verts.Count; i++)
			{
				if (drawVerts)
				{
					DrawVertex(rend, verts[i], 2.0);
				}
				else
				{
					DrawVertex(rend, verts[i], 1.0);
				}
			}


			if (drawSegs)
			{
				List<DCEL_Lineseg> segs = segMan.GetObjectList();
				for (int i = 0; i < segs.Count; i++)
				{
					DrawLineseg(rend, segs[i]);
				}
			}

			if (drawEdges)
			{
				List<DCEL_Halfedge> edges = edgeMan.GetObjectList();
				for (int i = 0; i < edges.Count; i++)
				{
					DrawHalfedge(rend, edges[i]);
				}
			}


			if (drawGroups)
			{
				List<DCEL_Group> groups = groupMan.GetObjectList();
				for (int i = 0; i < groups.Count; i++)
				{
					DrawGroup(rend, groups[i]);
				}
			}
		}

		/// <summary>
		/// Unlike Draw, every type here, vertices included, is drawn only when its flag is set.
		/// </summary>
		public void Draw_Debug(SimpleRenderer rend, bool drawVerts, bool drawSegs, bool drawEdges, bool drawGroups)
		{
			if (drawVerts)
			{
				List<DCEL_Vertex> verts = vertMan.GetObjectList();
				for (int i = 0; i < verts.Count; i++)
				{
					DrawVertex_Debug(rend, verts[i]);
				}
			}

			if (drawSegs)
			{
				List<DCEL_Lineseg> segs = segMan.GetObjectList();
				for (int i = 0; i < segs.Count; i++)
				{
					DrawLineseg_Debug(rend, segs[i]);
				}
			}

			if (drawEdges)
			{
				List<DCEL_Halfedge> edges = edgeMan.GetObjectList();
				for (int i = 0; i < edges.Count; i++)
				{
					DrawHalfedge_Debug(rend, edges[i]);
				}
			}

			if (drawGroups)
			{
				List<DCEL_Group> groups = groupMan.GetObjectList();
				for (int i = 0; i < groups.Count; i++)
				{
					DrawGroup_Debug(rend, groups[i]);
				}
			}
		}

		private void DrawVertex(SimpleRenderer rend, DCEL_Vertex v, double rad)
		{
			vec2 p = GetVertexPosition(v);
			double r = rad;
			rend.SetStyle(1, 0, 0, 0, 1);
			// Draws a square centred on the vertex with half-width rad, so rad 2.0 gives a 4 by 4
			// box.
			rend.DrawAABB(p.x - r, p.x + r, p.y - r, p.y + r);
		}

		private void DrawLineseg(SimpleRenderer rend, DCEL_Lineseg seg)
		{
			vec2 a = GetLinesegStartPos(seg);
			vec2 b = GetLinesegEndPos(seg);
			rend.SetStyle(1, 0, 0, 0, 0.5);
			rend.DrawLine(a.x, a.y, b.x, b.y);
		}

		private void DrawHalfedge(SimpleRenderer rend, DCEL_Halfedge h)
		{
			double r0 = 4.0;
			double r1 = 2.0;

			// Both ends come from the offset helpers with the same r0 and r1, not from the raw
			// vertex positions.
			vec2 a = GetHalfedgeStartPos_Offset(h, r0, r1);
			vec2 b = GetHalfedgeEndPos_Offset(h, r0, r1);

			rend.SetStyle(1, 0, 0, 0, 0.5);
			rend.DrawArrow(a.x, a.y, b.x, b.y, 4);

			// Labels the halfedge with its solver joint type. A value not listed below leaves the
			// label empty.
			if (DEBUG_DrawHalfedgeJointFlags)
			{
				string s = "";
				if (h.solver_jointtype == HalfedgeJointType.colinear)
				{ s = "colinear"; }
				else if (h.solver_jointtype == HalfedgeJointType.concave_bevel)
				{ s = "concave_bevel"; }
				else if (h.solver_jointtype == HalfedgeJointType.concave_regular)
				{ s = "concave_regular"; }
				else if (h.solver_jointtype == HalfedgeJointType.convex_bevel)
				{ s = "convex_bevel"; }
				else if (h.solver_jointtype == HalfedgeJointType.convex_regular)
				{ s = "convex_regular"; }
				else if (h.solver_jointtype == HalfedgeJointType.endcap)
				{ s = "endcap"; }
				else if (h.solver_jointtype == HalfedgeJointType.error)
				{ s = "error"; }
				else if (h.solver_jointtype == HalfedgeJointType.thickness_bevel)
				{ s = "thickness_bevel"; }

				// The label sits 3 units from the arrow's start along a perpendicular of the
				// halfedge direction. For a direction of (10,0), the unit perpendicular is scaled
				// to length 3, whatever the edge length.
				vec2 v = GetHalfedgeVector(h).Perp();
				v.Normalize();
				v.Scale(3.0);

				rend.DrawString(a.x + v.x, a.y + v.y, s);
			}
		}

		private void DrawGroup(SimpleRenderer rend, DCEL_Group group)
		{
			// The marker is drawn at the mean of the group's vertex positions. For verts (0,0),
			// (4,0) and (4,2) the centre is (8/3, 2/3).
			List<DCEL_Vertex> groupVerts = GetGroupVerts(group);
			vec2 center = new vec2(0, 0);
			double numCounted = 0;

			for (int i = 0; i < groupVerts.Count; i++)
			{
				DCEL_Vertex v = groupVerts[i];
				center.x += v.pos.x;
				center.y += v.pos.y;
				numCounted += 1.0;
			}

			// With no vertices the centre stays at (0,0), so the warning is logged and the frame
			// is still drawn at the origin.
			if (numCounted == 0.0)
			{
				Console.WriteLine("WARNING! DCEL_Model.DrawGroup() couldn't find any verts!!: " + numCounted);
			}
			else
			{
				center.x /= numCounted;
				center.y /= numCounted;
			}

			rend.SetStyle(2, 34, 34, 136, 1);
			rend.DrawFrame(center.x, center.y, 0, 8);
		}

		private void DrawVertex_Debug(SimpleRenderer rend, DCEL_Vertex v)
		{
			vec2 p = GetVertexPosition(v);
			double r = 2.0;
			rend.SetStyle(1, 0, 0, 0, 1);
			rend.DrawAABB(p.x - r, p.x + r, p.y - r, p.y + r);

			// Prints the vertex's groupID beside it, r+2 = 4 units right and up.
			rend.DrawString(p.x + r + 2.0, p.y + r + 2.0, "" + v.groupID);


			// Draws a line from the vertex to the offset start of its halfedge, showing which
			// halfedge the vertex refers to.
			vec2 h = GetHalfedgeStartPos_Offset(v.halfedge, 4.0, 4.0);
			rend.SetStyle(1, 0, 0, 0, 1);
			rend.DrawLine(p.x, p.y, h.x, h.y);
		}

		private void DrawLineseg_Debug(SimpleRenderer rend, DCEL_Lineseg seg)
		{
			vec2 a = GetLinesegStartPos(seg);
			vec2 b = GetLinesegEndPos(seg);
			rend.SetStyle(1, 0, 0, 0, 1);
			rend.DrawLine(a.x, a.y, b.x, b.y);

			// h is the seg's midpoint, a + (b - a)/2.
			vec2 v = a.To(b);
			v.Scale(0.5);
			vec2 h = a.Plus(v);


			// Draws a line from the midpoint to the offset start of seg.halfedge, showing which of
			// the two halfedges the seg holds.
			vec2 h2 = GetHalfedgeStartPos_Offset(seg.halfedge, 4.0, 4.0);
			rend.SetStyle(1, 0, 0, 0, 1);
			rend.DrawLine(h.x, h.y, h2.x, h2.y);
		}

#endregion
	}
}
