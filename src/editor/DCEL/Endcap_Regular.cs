/*
 * Maps a stored list of points into world points that cap one halfedge's start vertex, spanning
 * from the twin's offset point to the edge's own offset point. It also derives two scalar values
 * from the first and last stored points.
 */
using System.Collections.Generic;
using TestApp.math;
using TestApp.editor.DCEL;
using TestApp.simulation.dynamics.body;

namespace TestApp.editor.DCEL
{
	public class Endcap_Regular : Endcap
	{
		private List<vec2> geomList;

		public Endcap_Regular (List<vec2> inList)
		{
			geomList = new List<vec2>();
			for (int i=0; i<inList.Count; i++)
			{
				geomList.Add(inList[i].Clone());
			}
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
			vec2 uVec = vE0.To(vE1);
			vec2 vVec = uVec.Perp();
			// Each g maps to vE0 + g.x·vVec + g.y·uVec, so g=(0,0) lands on vE0 and g=(0,1) on
			// vE1, while g.x moves off that chord in multiples of its length.
			for (int i=0; i<geomList.Count; i++)
			{
				vec2 g = geomList[i];
				vec2 res = new vec2(vE0.x + vVec.x * g.x + uVec.x * g.y, 
									vE0.y + vVec.y * g.x + uVec.y * g.y);
				resultList.Add(res);
			}
		}
		public double CalcSAndSetupGradient(DCEL_Halfedge edge)
		{
			vec2 v = geomList[this.geomList.Count-1];
			double th = edge.solver_thickness + edge.prev.solver_thickness;
			return th * -v.x;
		}
		public double CalcTAndSetupGradient(DCEL_Halfedge edge)
		{
			vec2 v = geomList[0];
			double th = edge.solver_thickness + edge.prev.solver_thickness;
			return (edge.solver_edgelen) + th * v.x;
		}
	}
}
