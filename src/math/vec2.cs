/*
 * Mutable 2D vector of doubles. Every method that returns a vec2 allocates a new one, while Copy,
 * Normalize and Scale change this vector in place. To gives the vector from this point to b, and
 * Perp turns by a quarter, mapping (x,y) to (-y,x).
 */
using System;

namespace TestApp.math
{
	public partial class vec2
	{
		public double x;
		public double y;
		
		public vec2()
		{
			x = 0.0;
			y = 0.0;
		}
		
		public vec2(double in_x, double in_y)
		{
			x = in_x;
			y = in_y;
		}
		
		public static vec2 FromDir(double orn)
		{
			return new vec2(Math.Cos(orn), Math.Sin(orn));
		}
		
		public static vec2 VecTo(vec2 a, vec2 b)
		{
			return new vec2(b.x - a.x, b.y - a.y);
		}
		
		public vec2 VecPerp(vec2 a)
		{
			return new vec2(-a.y, a.x);
		}
		
		public double VecDot(vec2 a, vec2 b)
		{
			return a.x*b.x + a.y*b.y;
		}
		
		public vec2 To(vec2 b)
		{
			return new vec2(b.x - x, b.y - y);
		}
		
		public vec2 Perp()
		{
			return new vec2(-y, x);
		}
		
		/// <summary>
		/// Equals Perp().Dot(v), the 2D cross product x*v.y − y*v.x; for example (1,0) with (0,1)
		/// gives 1, and with (0,-1) gives -1.
		/// </summary>
		public double PerpDot(vec2 v)
		{
			return -y*v.x + x*v.y;
		}
		
		public vec2 Clone()
		{
			return new vec2(x, y);
		}
		
		public vec2 Plus(vec2 a)
		{
			return new vec2(x + a.x, y + a.y);
		}
		
		public vec2 Minus(vec2 a)
		{
			return new vec2(x - a.x, y - a.y);
		}
		
		public double Dot(vec2 v)
		{
			return x*v.x + y*v.y;
		}
		
		public double Len()
		{
			return Math.Sqrt(x*x + y*y);
		}
		
		public double LenSq()
		{
			return x*x + y*y;
		}
		
		public override string ToString()
		{
			return "(" + x + "," + y + ")";
		}
		
		public void Copy(vec2 v)
		{
			x = v.x;
			y = v.y;
		}
		
		/// <summary>
		/// A zero-length vector is left unchanged rather than divided by zero.
		/// </summary>
		public void Normalize()
		{
			var len = Math.Sqrt(x*x + y*y);
			
			if(len != 0.0)
			{
				x /= len;
				y /= len;
			}
		}
		
		public void Scale(double w)
		{
			x *= w;
			y *= w;
		}
	}
}
