/*
 * Contract that every collision shape implements. A shape is bound to a body and pose through
 * InitCollisionData, then moved into world space either statically at one pose or swept from a
 * start pose to a final pose. It then exposes its convex vertices, line segments, other features,
 * a swept polygon and a radius to the collision code, along with a collision group, a UID and
 * drawing.
 */
using System.Collections.Generic;
using TestApp.math;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.collision.geometryfeature;
using TestApp.simulation.collision.queryresults;
using TestApp.simulation.collision.aabb;
using TestApp.simulation.collision.sweptpolygon;
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.constraintgeometry;

namespace TestApp.simulation.collision.collisionshape
{
	public interface CollisionShape
	{
		uint GetShapeType();
		
		void InitCollisionData(vec2 p, double orn, Body bod);
		void TransformToWorldspace(vec2 p, double orn);
		
		/// <summary>
		/// The swept form takes the start pose (p, orn) and the final pose (pF, ornF), while the
		/// static form takes a single pose.
		/// </summary>
		void UpdateCollisionGeometry_Swept(
			vec2 p, double orn,
			vec2 pF, double ornF);
		void UpdateCollisionGeometry_Static(
			vec2 p, double orn);
			
		double GetRadius();
			
		List<ConvexVert> GetConvexVerts();
		
		List<Lineseg> GetLinesegs();
		
		List<GeometryFeature> GetNonConvexFeatures();
		
		SweptPolygon GenerateSweptPolygon();
		
		void SetCollisionGroup(uint gUID);
		uint GetCollisionGroup();
		
		ConstraintGeometry RegisterBelt(int startIndex, int endIndex, ConveyorBelt belt);
		
		void SetUID(int n);
		int GetUID();
		
		void Draw(SimpleRenderer rend);
		
		void Draw_AABBs(SimpleRenderer rend);
	}
}
