/*
 * Contract for endcap styles: add an edge's cap geometry to a list and compute S and T while
 * setting up gradients.
 */
using System.Collections.Generic;
using TestApp.math;

namespace TestApp.editor.DCEL
{
	public interface Endcap
	{
		void GenerateAndAddGeometry(DCEL_Halfedge edge, List<vec2> resultList);
		double CalcSAndSetupGradient(DCEL_Halfedge edge);
		double CalcTAndSetupGradient(DCEL_Halfedge edge);
	}
}
