/*
 * A node of a dynamic rope: start and end points, a swept bounding box, an attachment on a DOF, a
 * sign and a swept vertex.
 */
using TestApp.math;
using TestApp.simulation.collision.aabb;
using TestApp.simulation.collision.sweptpolygon;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.dynamics.particle;
using TestApp.simulation.dynamics.dof;
using TestApp.simpleFramework;

namespace TestApp.simulation.dynamics.dynrope.dynropenode
{
	public interface DynRopeNode
	{
		vec2 GetP0();
		vec2 GetP1();
		
		AABB GetSweptAABB();
		
		vec2 GetAttachPos();
		DOF GetDOF();
		double GetSign();
		
		SweptPoint GetVert();
	}
}
