/*
 * Extends the 2D vector with in-place arithmetic and adds a 4-component color vector that packs
 * itself into integers.
 */
using System;


namespace TestApp.math{

	// simple 2D vector with basic ops

	public partial class vec2 {
		public void Reverse(){
			// Negates both components in place, so the vector points the other way.
			x *= -1f;
			y *= -1f;
		}
		public double Mag(){
			return Math.Sqrt( x*x + y*y );
		}
		public double SqMag(){
			return x*x + y*y;
		}
		public void Plus( double px, double py ){
			x += px;
			y += py;
		}
		public void Minus( double px, double py ){
			x -= px;
			y -= py;
		}
		public double Dot( double px, double py ){
			return x*px + y*py;
		}
		public void MultMatrix2x2( double m00, double m01, double m10, double m11 ){
			// Both results are computed from the old x and y before either is written back.
			double a = m00*x + m01*y;
			double b = m10*x + m11*y;
			x = a;
			y = b;
		}
		public void MultMatrix4x4( double m00, double ignore01, double ignore02, double m03, double ignore10, double m11, double ignore12, double m13, double ignore20, double ignore21, double ignore22, double ignore23 ){
			// Only the scale entries (m00, m11) and translation entries (m03, m13) are applied:
			// m00 = 2 and m03 = 10 turn x = 3 into 16.
			double a = m00*x + m03;
			double b = m11*y + m13;
			x = a;
			y = b;
		}
	} // end vec2


	// simple 4D vector with basic ops

	public struct vec4 {
		public double x; // r
		public double y; // g
		public double z; // b
		public double w; // a

		public vec4( double px, double py, double pz, double pw ){
			x = px;
			y = py;
			z = pz;
			w = pw;
		}

		public vec4 ToIntegerComposite(){
			// assumes 0-255, returns 0-(256^3-1)
			double x2 = x*255;
			double y2 = y*255;
			double z2 = z*255;
			double w2 = w*255;

			int i0 = ( (int)x2 * 256 + (int)y2 ) * 256 + (int)z2;
			int i1 = (int)w2;

			vec4 out1 = new vec4( i0, i1, 0.0f, 0.0f );
			return out1;
		}

	} // end vec4


} // end namespace
