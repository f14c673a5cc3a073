using System;

namespace TestApp.math {

    /// <summary>
    /// 2x2 matrix [a b; c d] in row-major form; rotation builders produce [cos -sin; sin cos].
    /// </summary>
    public class mat22 {
        public double a;
        public double b;
        public double c;
        public double d;

        public mat22( double in_a, double in_b, double in_c, double in_d ) {
            this.a = in_a;
            this.b = in_b;
            this.c = in_c;
            this.d = in_d;
        }
        /** 
        * Zero-args constructor initializes to the identity matrix 
        */
        public mat22() {
            this.a = 1.0f;
            this.b = 0.0f;
            this.c = 0.0f;
            this.d = 1.0f;
        }
        
        /** Builds an element of SO(2) from a given angle parameter, in radians  */
        public static mat22 BuildRotMatrix( double rot ) {
            double cos = Math.Cos( rot );
            double sin = Math.Sin( rot );
            mat22 M = new mat22( cos, -sin, sin, cos );
            return M;
        }

        /** Transforms a d into global space. */
        public static vec2 MatRotToGlobal( vec2 d, mat22 M ) {
            vec2 p = new vec2( (d.x * M.a) + (d.y * M.b), 
                               (d.x * M.c) + (d.y * M.d) );
            return p;
        }

        /** Transforms a d into global space. */
        public static vec2 MatRotToGlobal_S( double x, double y, mat22 M ) {
            vec2 p = new vec2( (x * M.a) + (y * M.b), 
                               (x * M.c) + (y * M.d) );
            return p;
        }

        /** Transforms a d into local space */
        public static vec2 MatRotToLocal( vec2 d, mat22 M ) {
            vec2 p = new vec2( (d.x * M.a) + (d.y * M.c), 
                               (d.x * M.b) + (d.y * M.d) );
            return p;
        }

        /** Transforms a d into local space. */
        public static vec2 MatRotToLocal_S( double x, double y, mat22 M ) {
            vec2 p = new vec2( (x * M.a) + (y * M.c), 
                               (x * M.b) + (y * M.d) );
            return p;
        }

        /** Return the Identity matrix. */
        public static mat22 Identity() {
            mat22 M = new mat22( 1.0, 0.0, 0.0, 1.0 );
            return M;
        }

        /** Returns the matrix product of the input matrices */
        public static mat22 MatMult( mat22 M1, mat22 M2 ) {
            mat22 res = new mat22( ( M1.a * M2.a ) + ( M1.b * M2.c ),
                                   ( M1.a * M2.b ) + ( M1.b * M2.d ),
                                   ( M1.c * M2.a ) + ( M1.d * M2.c ),
                                   ( M1.c * M2.b ) + ( M1.d * M2.d ) );
            return res;
        }
        
        /** Returns the element-wise sum of the input matrices */
        public static mat22 MatAdd( mat22 M1, mat22 M2 ) {
            mat22 res = new mat22( M1.a + M2.a, M1.b + M2.b, M1.c + M2.c, M1.d + M2.d );
            return res;
        }

        /** Returns the inverse matrix of the input. If the matrix is singular, returns the identity matrix. */
        public static mat22 MatInv( mat22 X ) {
            // A singular matrix returns identity rather than throwing; callers get a harmless but
            // wrong result.
            double det = ( X.a * X.d ) - ( X.b * X.c );

            // Exact compare only: nearly singular matrices still invert and can produce huge
            // values.
            if( det == 0.0 ) {
                // NOTE: this prevents the program from crashing, but 
                // doesn't make anything physically plausible happen.                

                Console.WriteLine( "WARNING! " + "mat22.MatInv() found a singular matrix: " + X.a + "," + X.b + "," + X.c + "," + X.d );
                return Identity();
            }

            double invdet = 1.0 / det;

            // Adjugate divided by the determinant; e.g. [2 0; 0 4] gives [0.5 0; 0 0.25].
            mat22 res = new mat22( invdet * X.d, invdet * - X.b, invdet * - X.c, invdet * X.a );
            return res;
        }

        /** Returns the determinant of the inputted matrix */
        public static double MatDet( mat22 X ) {
            double det = ( X.a * X.d ) - ( X.b * X.c );
            return det;
        }

        /** Scales a matrix by w */
        public static mat22 MatScale( double w, mat22 inM ) {
            mat22 M = new mat22( inM.a * w, inM.b * w, inM.c * w, inM.d * w );
            return M;
        }

        /** Returns a deep copy of M1 */
        public static mat22 MatClone( mat22 M1 ) {
            mat22 res = new mat22( M1.a, M1.b, M1.c, M1.d );
            return res;
        }


        /** Returns the string expansion of a matrix. */
        public static string MatToString( mat22 M ) {
            string s = "a: " + M.a + " b: " + M.b + " c: " + M.c + " d: " + M.d;
            return s;
        }

        /** Matrix method: transforms a vector into global space. */
        public vec2 RotToGlobal( vec2 p ) {
            vec2 p2 = new vec2( ( p.x * this.a ) + ( p.y * this.b ), 
                                ( p.x * this.c ) + ( p.y * this.d ) );
            return p2;
        }

        /** Matrix method: transforms a vector into global space. */
        public vec2 RotToGlobal_S( double x, double y ) {
            vec2 p2 = new vec2( ( x * this.a ) + ( y * this.b ), 
                                ( x * this.c ) + ( y * this.d ) );
            return p2;
        }

        /** Matrix method: transforms a d into local space */
        public vec2 RotToLocal( vec2 p ) {
            vec2 p2 = new vec2( ( p.x * this.a ) + ( p.y * this.c ), 
                                ( p.x * this.b ) + ( p.y * this.d ) );
            return p2;
        }

        /** Matrix method: transforms a d into local space */
        public vec2 RotToLocal_S( double x, double y ) {
            vec2 p2 = new vec2( ( x * this.a ) + ( y * this.c ), 
                                ( x * this.b ) + ( y * this.d ) );
            return p2;
        }

        /** Matrix method: returns the matrix product of Input (this) and M2. */
        public mat22 Mult( mat22 M2 ) {
            mat22 res = new mat22( ( this.a * M2.a ) + ( this.b * M2.c ),
                                   ( this.a * M2.b ) + ( this.b * M2.d ),
                                   ( this.c * M2.a ) + ( this.d * M2.c ),
                                   ( this.c * M2.b ) + ( this.d * M2.d ) );
            return res;
        }

        /** Matrix method: returns the element-wise sum of the two matrices */
        public mat22 Add( mat22 M1 ) {
            mat22 res = new mat22( M1.a + this.a, M1.b + this.b, M1.c + this.c, M1.d + this.d );
            return res;
        }

        /** Matrix method: returns the inverse of this matrix. If the matrix is singular, returns the identity matrix. */
        public mat22 Inv() {
            double det = ( this.a * this.d ) - ( this.b * this.c );

            if( det == 0.0 ) {
                // NOTE: this prevents the program from crashing, but 
                // doesn't make anything physically plausible happen.                

                Console.WriteLine( "WARNING! " + "mat22.Inv() found a singular matrix: " + this.a + "," + this.b + "," + this.c + "," + this.d );
                return Identity();
            }

            double invdet = 1.0 / det;

            mat22 inv = new mat22( invdet * this.d, invdet * - this.b, invdet * - this.c, invdet * this.a );
            return inv;
        }

        /** Matrix method: returns the determinant of this matrix */
        public double MatDet() {
            double det = ( this.a * this.d ) - ( this.b * this.c );
            return det;
        }

        // Scales all elements up by w
        /** Matrix method: scales all elements of the matrix by w */
        public mat22 Scale( double w ) {
            mat22 M1 = new mat22( this.a * w, this.b * w, this.c * w, this.d * w );
            return M1;
        }
        // Returns a clone of the calling instance
        /** Matrix method: returns a deep copy of this matrix */
        public mat22 Clone() {
            mat22 m1 = new mat22( this.a, this.b, this.c, this.d );
            return m1;
        }

        ///<summary>
        ///Returns a string form of the matrix.
        ///</summary>
        public override string ToString() {
            string s = "a: " + this.a + " b: " + this.b + " c: " + this.c + " d: " + this.d;
            return s;
        }

        ///<summary>
        ///Replaces the data in this matrix with the data in the inputted matrix M.
        ///</summary>
        public void Copy( mat22 M ) {
            this.a = M.a;
            this.b = M.b;
            this.c = M.c;
            this.d = M.d;
        }

        ///<summary>
        ///Performs matrix multiplication on the calling instance. 
        ///Places the result in the current Matrix (calling) instance.
        ///</summary>
        public void Mult_InPlace( mat22 M2 ) {
            // Old values are saved first because every new element reads from two of the
            // originals.
            double old_a = this.a;
            double old_b = this.b;
            double old_c = this.c;
            double old_d = this.d;

            this.a = ( old_a * M2.a ) + ( old_b * M2.c );
            this.b = ( old_a * M2.b ) + ( old_b * M2.d );
            this.c = ( old_c * M2.a ) + ( old_d * M2.c );
            this.d = ( old_c * M2.b ) + ( old_d * M2.d );
        }

        ///<summary>
        ///Performs element-wise addition on the calling instance. 
        ///Places the result in the current Matrix (calling) instance.
        ///</summary>
        public void Add_InPlace( mat22 M ) {
            this.a = this.a + M.a;
            this.b = this.b + M.b;
            this.c = this.c + M.c;
            this.d = this.d + M.d;
        }

        /** Matrix method: replaces the contents of the calling instance with the its inverse. 
        * If the matrix is singular, sets contents to the identity matrix. */
        public void Inv_InPlace() {
            double det = ( this.a * this.d ) - ( this.b * this.c );

            if( det == 0.0 ) {
                // NOTE: this prevents the program from crashing, but 
                // doesn't make anything physically plausible happen.                

                Console.WriteLine( "WARNING! " + "mat22.Inv_InPlace() found a singular matrix: " 
                                   + a + "," + b + "," + c + "," + d );

                // On a singular matrix, the matrix is silently reset to identity and its old
                // contents are lost.
                this.a = 1.0;
                this.b = 0.0;
                this.c = 0.0;
                this.d = 1.0;
                return;
            }

            double invdet = 1.0 / det;

            // Copies are needed because a and d swap, and each new value reads the old opposite
            // entry.
            double old_a = this.a;
            double old_b = this.b;
            double old_c = this.c;
            double old_d = this.d;

            this.a = invdet * old_d;
            this.b = invdet * - old_b;
            this.c = invdet * - old_c;
            this.d = invdet * old_a;
        }

        /** Matrix method: replaces the calling matrix w/ its itself with all elements scaled by w. */
        public void Scale_InPlace( double w ) {
            this.a = this.a * w;
            this.b = this.b * w;
            this.c = this.c * w;
            this.d = this.d * w;
        }
    }
}
