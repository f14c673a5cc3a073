/*
 * A piece of path with a length and end tangents that maps a distance along it to a local position
 * and finds the closest point to p.
 */
using TestApp.math;
using TestApp.simpleFramework;

namespace TestApp.simulation.dynamics.constraintgeometry.pathsegment
{
	public interface PathSegment
	{
		double GetLength();
		vec2 GetTangent_Start();
		vec2 GetTangent_End();
		double CalcDistanceInVR(vec2 p);
		vec2 GetLocalspacePosition(double dist_along_segment);
		bool CalcClosestPointInfo(QueryResult_PathSegment result, vec2 p);
		void Draw(SimpleRenderer rend, vec2 pos, double orn);
	}
}
