/*
 * Fits an outline, kept in its own frame and rotated by the vertex's endcapOrn, between the two
 * offset points at a halfedge's start vertex. The constructor rotates the outline to start at the
 * edge with the largest wrapped angle and stores each edge's angle. GetSupportMappingIndex
 * searches those angles to pick the outline points matching the twin's and the edge's directions.
 * GenerateAndAddGeometry emits the points between those two, scaled to the summed thicknesses. The
 * Calc methods repeat that setup and project one end point onto an edge direction.
 */
using System;
using System.Collections.Generic;
using TestApp.math;
using TestApp.editor.DCEL;
using TestApp.simulation.dynamics.body;

namespace TestApp.editor.DCEL
{
	public class Endcap_Swept : Endcap
	{
		private List<vec2> geomList;
		/// <summary>
		/// dirList[i] is the wrapped angle of the outline edge leaving geomList[i]; the modulo
		/// below closes the outline, and both lists share one rotation.
		/// </summary>
		private List<double> dirList;

		public Endcap_Swept (List<vec2> inList)
		{
			geomList = new List<vec2>();
			dirList = new List<double>();
			List<double> dirTemp = new List<double>();
			int max = 0;
			for (int i=0; i<inList.Count; i++)
			{
				vec2 v0 = inList[i];
				vec2 v1 = inList[(i+1)%inList.Count];
				vec2 dir = v0.To(v1);
				dirTemp.Add(mathutils.WrapAngle_Directed(Math.Atan2(dir.y,dir.x), -1.0));
				if (dirTemp[dirTemp.Count-1]>dirTemp[max])
				{
					max = i;
				}
			}
			for (int i=0; i<inList.Count; i++)
			{
				int index = (max+i)%inList.Count;
				geomList.Add(inList[index]);
				dirList.Add(dirTemp[index]);
			}
		}

		/// <summary>
		/// Counts the leading dirList entries not below v's angle; e.g. with angles [3.0, 1.5, 0.2]
		/// and a = 1.0 the result is 2. An entry within 0.01 of a stops the search at that entry
		/// (searchDir -1) or the one after it (searchDir 1); for a = 1.505 that gives 1 or 2. If
		/// nothing stops it, the count equals the list size and wraps to 0.
		/// </summary>
		private int GetSupportMappingIndex(vec2 v, int searchDir)
		{
			double a = mathutils.WrapAngle_Directed(Math.Atan2(v.y, v.x), -1.0);
			int index = 0;
			for (int i=0; i<dirList.Count; i++)
			{
				if (Math.Abs(a-dirList[i])<0.01)
				{
					if (searchDir==1) { index = (i+1); }
					else { index = (i); }
					break;
				}
				else if (dirList[i]<a)
				{
					break;
				}
				index++;
			}
			index %= dirList.Count;
			return index;
		}

		public void GenerateAndAddGeometry(DCEL_Halfedge edge, List<vec2> resultList)
		{
			DCEL_Vertex v = edge.startvert;
			DCEL_Halfedge he = edge.twin;
			vec2 pos = v.pos;
			double trE0 = edge.twin.solver_thickness;
			double trE1 = edge.solver_thickness;
			vec2 nE1 = he.solver_edgedir;
			vec2 prE0 = nE1.Perp();
			vec2 prE1 = edge.solver_edgedir.Perp();
			vec2 vE0 = new vec2(pos.x+trE0*prE0.x, pos.y+trE0*prE0.y);
			vec2 vE1 = new vec2(pos.x+trE1*prE1.x, pos.y+trE1*prE1.y);

			mat22 M = mat22.BuildRotMatrix(v.endcapOrn);
			vec2 dirE0 = M.RotToLocal(nE1);
			vec2 dirE1 = M.RotToLocal(edge.solver_edgedir);
			int maxIndex = GetSupportMappingIndex(dirE0,1);
			int minIndex = GetSupportMappingIndex(dirE1,-1);
			// Ng counts forward steps from maxIndex to minIndex around the outline; the loop below
			// emits Ng+1 points, a single point when both indices match.
			int Ng = (minIndex-maxIndex+geomList.Count)%geomList.Count;
			vec2 maxV = geomList[maxIndex];
			vec2 minV = geomList[minIndex];
			vec2 uTemp = M.RotToGlobal(maxV.To(minV));
			// scale stretches the outline so the max-to-min chord's extent across the edge equals
			// trE0+trE1; e.g. thicknesses 1 and 1 with uDot 0.5 give scale 4. A zero extent would
			// divide by zero, so nothing is emitted then.
			double uDot = Math.Abs(uTemp.Dot( edge.solver_edgedir.Perp()) );
			if (uDot==0.0) 
			{
				Console.WriteLine("WARNING!! Endcap_Swept.GenerateAndAddGeometry() found a null endcap width!");
				return;
			}
			double scale = (trE0+trE1)/uDot;
			vec2 u = M.RotToGlobal(new vec2(scale,0.0));
			vec2 vm = M.RotToGlobal(new vec2(0.0,scale));
			vec2 mid1 = vE0.Plus(vE1);
			mid1.Scale(0.5);

			// Points are placed about the midpoint of vE0 and vE1, with u and vm as the rotated,
			// scaled local axes.
			for (int j=0; j<=Ng; j++)
			{
				vec2 c = geomList[(maxIndex+j)%geomList.Count];
				vec2 resV = new vec2(mid1.x + u.x * c.x + vm.x * c.y,
								 mid1.y + u.y * c.x + vm.y * c.y);
				resultList.Add(resV);
			}


		}

		public double CalcSAndSetupGradient(DCEL_Halfedge edge)
		{
			DCEL_Vertex v = edge.startvert;
			DCEL_Halfedge he = edge.twin;
			vec2 pos = v.pos;
			double trE0 = edge.twin.solver_thickness;
			double trE1 = edge.solver_thickness;
			vec2 nE1 = he.solver_edgedir;
			vec2 prE0 = nE1.Perp();
			vec2 prE1 = edge.solver_edgedir.Perp();
			vec2 vE0 = new vec2(pos.x+trE0*prE0.x, pos.y+trE0*prE0.y);
			vec2 vE1 = new vec2(pos.x+trE1*prE1.x, pos.y+trE1*prE1.y);

			mat22 M = mat22.BuildRotMatrix(v.endcapOrn);
			vec2 dirE0 = M.RotToLocal(nE1);
			vec2 dirE1 = M.RotToLocal(edge.solver_edgedir);
			int maxIndex = GetSupportMappingIndex(dirE0,1);
			int minIndex = GetSupportMappingIndex(dirE1,-1);
			vec2 maxV = geomList[maxIndex];
			vec2 minV = geomList[minIndex];
			vec2 uTemp = M.RotToGlobal(maxV.To(minV));
			double uDot = Math.Abs(uTemp.Dot( edge.solver_edgedir.Perp()) );
			if (uDot==0.0) 
			{
				Console.WriteLine("WARNING!! Endcap_Swept.CalcSAndSetupGradient() found a null endcap width!");
				return 0.0;
			}
			double scale = (trE0+trE1)/uDot;
			vec2 u = M.RotToGlobal(new vec2(scale,0.0));
			vec2 vm = M.RotToGlobal(new vec2(0.0,scale));
			// Global offset of the min outline point from the cap centre; the result is its
			// component along the edge direction, and 0 is returned when the width is zero.
			vec2 dV_dT = new vec2(minV.x * u.x + minV.y * vm.x,
								 minV.x * u.y + minV.y * vm.y);
			double retVal = edge.solver_edgedir.Dot(dV_dT);
			return retVal;
		}

		public double CalcTAndSetupGradient(DCEL_Halfedge edge)
		{
			DCEL_Vertex v = edge.startvert;
			DCEL_Halfedge he = edge.twin;
			vec2 pos = v.pos;
			double trE0 = edge.twin.solver_thickness;
			double trE1 = edge.solver_thickness;
			vec2 nE1 = he.solver_edgedir;
			vec2 prE0 = nE1.Perp();
			vec2 prE1 = edge.solver_edgedir.Perp();
			vec2 vE0 = new vec2(pos.x+trE0*prE0.x, pos.y+trE0*prE0.y);
			vec2 vE1 = new vec2(pos.x+trE1*prE1.x, pos.y+trE1*prE1.y);

			mat22 M = mat22.BuildRotMatrix(v.endcapOrn);
			vec2 dirE0 = M.RotToLocal(nE1);
			vec2 dirE1 = M.RotToLocal(edge.solver_edgedir);
			int maxIndex = GetSupportMappingIndex(dirE0,1);
			int minIndex = GetSupportMappingIndex(dirE1,-1);
			vec2 maxV = geomList[maxIndex];
			vec2 minV = geomList[minIndex];
			vec2 uTemp = M.RotToGlobal(maxV.To(minV));
			double uDot = Math.Abs(uTemp.Dot( edge.solver_edgedir.Perp()) );
			if (uDot==0.0) 
			{
				Console.WriteLine("WARNING!! Endcap_Swept.CalcTAndSetupGradient() found a null endcap width!");
				return he.solver_edgelen;
			}
			double scale = (trE0+trE1)/uDot;
			vec2 u = M.RotToGlobal(new vec2(scale,0.0));
			vec2 vm = M.RotToGlobal(new vec2(0.0,scale));
			// Same as the S case but for the max point, projected on the twin's direction and
			// added to the twin's edge length, which is also the zero-width fallback.
			vec2 dV_dT = new vec2(maxV.x * u.x + maxV.y * vm.x,
								 maxV.x * u.y + maxV.y * vm.y);
			double retVal = he.solver_edgedir.Dot(dV_dT);
			return he.solver_edgelen + retVal;
		}
	}
}
