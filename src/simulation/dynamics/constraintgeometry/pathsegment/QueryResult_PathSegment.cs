/*
 * Holds one path-segment query result: a length, a position and a tangent.
 */
using TestApp.math;

namespace TestApp.simulation.dynamics.constraintgeometry.pathsegment
{
	public class QueryResult_PathSegment
	{
		private double length;
		private vec2 p;
		private vec2 t;
		
		public QueryResult_PathSegment()
		{
			length = 0.0;
			p = new vec2(0.0, 0.0);
			t = new vec2(0.0, 0.0);
		}
		
		/// <summary>
		/// Copies the values into vectors this object owns, so callers may reuse pos and tan
		/// afterwards.
		/// </summary>
		public void SetValues(
			double len,
			vec2 pos,
			vec2 tan)
		{
			this.length = len;
			this.p.Copy(pos);
			this.t.Copy(tan);
		}
		
		public double GetLength()
		{
			return length;
		}
		
		/// <summary>
		/// Returns the stored vector itself, so changing it changes this result.
		/// </summary>
		public vec2 GetPosition()
		{
			return p;
		}
		
		public vec2 GetTangent()
		{
			return t;
		}
	}
}
