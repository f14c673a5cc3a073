/*
 * Contract for a single collision feature. It reports its bounding box and type, and answers side
 * and region tests for a point. It also carries a last-tested UID, an owning body and a conveyor
 * belt, and it can draw itself plain or inflated by r.
 */
using TestApp.math;
using TestApp.simulation.collision.aabb;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.constraintgeometry;
using TestApp.simpleFramework;

namespace TestApp.simulation.collision.geometryfeature
{
	public interface GeometryFeature
	{
		AABB GetAABB();
		void DrawAABB(SimpleRenderer rend);
		
		uint GetFeatureType();
		
		bool IsBackfacing(vec2 p);
		bool IsInVR(vec2 v);
		
		ushort GetLastTestedFeatureUID();
		void SetLastTestedFeatureUID(ushort n);
		
		void SetBody(Body bod);
		Body GetBody();
		
		void SetBelt(ConveyorBelt b);
		ConveyorBelt GetBelt();
		
		ushort GetUID();
		
		void Draw(SimpleRenderer rend);
		void Draw_Inflated(SimpleRenderer rend, double r);
	}
}
