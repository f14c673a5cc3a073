/*
 * Defines the three contour kinds in the DCEL editor namespace: regular, filled and border.
 */
using TestApp.math;
using mathutils = TestApp.math.mathutils;
using TestApp.editor.DCEL;
using TestApp.simulation.collision.collisionshape;

namespace TestApp.editor.DCEL
{
	public enum ContourType
	{
		regular,
		filled,
		border
	}
}
