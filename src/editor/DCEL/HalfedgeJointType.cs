/*
 * Classifies the joint at a halfedge, with fixed codes from 0 (error) to 8 (filled).
 */
using TestApp.math;

namespace TestApp.editor.DCEL
{
	public enum HalfedgeJointType
	{
		error = 0,
		concave_regular = 1,
		concave_bevel = 2,
		colinear = 3,
		thickness_bevel = 4,
		convex_regular = 5,
		convex_bevel = 6,
		endcap = 7,
		filled = 8
	}
}
