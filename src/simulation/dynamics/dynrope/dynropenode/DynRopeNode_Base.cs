/*
 * Base for rope nodes. Each node takes a UID from a static counter that rises with every
 * construction, and stores its DOF and a sign; subclasses supply endpoints, swept bounds, attach
 * position and vertex.
 */
using TestApp.simpleFramework;
using TestApp.math;

using TestApp.simulation.dynamics.dof;
using TestApp.simulation.collision.aabb;

using TestApp.simulation.collision.sweptpolygon;

namespace TestApp.simulation.dynamics.dynrope.dynropenode
{
	public abstract class DynRopeNode_Base : DynRopeNode
	{
		private static int nextUID = 0;
		
		public int UID;
		protected DOF dof;
		protected double sign;

		public DynRopeNode_Base( DOF d, double s )
		{
			UID = nextUID++;
			this.dof = d;
			this.sign = s;
		}
		
		public abstract vec2 GetP0();
		public abstract vec2 GetP1();
		
		public DOF GetDOF(){ return this.dof; }
		
		public abstract AABB GetSweptAABB();
		
		public double GetSign(){ return sign; }
		
		public abstract vec2 GetAttachPos();
		public abstract SweptPoint GetVert();
	}
}
