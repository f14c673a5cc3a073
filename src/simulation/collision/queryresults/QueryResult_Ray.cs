/*
 * Holds one ray-query hit: the body that was struck, the ray parameter q, and a world-space normal
 * built from the nx, ny components.
 */
using TestApp.math;

using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.dynamics.body;

namespace TestApp.simulation.collision.queryresults
{
	public class QueryResult_Ray
	{
		vec2 n_world;
		double ray_q;
		
		Body bod;
		
		public QueryResult_Ray( Body b, double q, double nx, double ny )
		{
			this.n_world = new vec2( nx, ny );
			this.ray_q = q;
			
			bod = b;
		}
		
		public vec2 GetWorldspaceNormal(){ return n_world; }
		public double GetRayParameter(){ return ray_q; }
		
		public Body GetBody(){ return bod; }
	}
}
