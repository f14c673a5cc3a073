/*
 * Builds the joint geometry at an edge's start vertex. It offsets the vertex along the
 * perpendiculars of the edge and of its twin, each by that halfedge's thickness. It then appends
 * either those two points, or those two with a corner point taking one coordinate from each.
 * CalcSAndSetupGradient returns 0 and CalcTAndSetupGradient returns the edge length.
 */
using System;
using System.Collections.Generic;

using TestApp.math;

using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.constraint.configurationtarget;
using TestApp.simpleFramework;

namespace TestApp.editor.DCEL {

	public class Endcap_Aligned : Endcap{

        /// <summary>
        /// Limit in coordinate units, tested separately against each axis of the gap between the
        /// two offset points.
        /// </summary>
        static double parallelThreshold = 0.1;

		public Endcap_Aligned () {
		}

		public void GenerateAndAddGeometry( DCEL_Halfedge edge, List<vec2> resultList ) {

            DCEL_Vertex v = edge.startvert;

            DCEL_Halfedge t = edge.twin;

            vec2 c = v.pos;

            double t_thick = edge.twin.solver_thickness;
            double e_thick = edge.solver_thickness;
            

            vec2 neighboringLineNorm = t.solver_edgedir.Perp();
            vec2 currentLineNorm = edge.solver_edgedir.Perp();

            vec2 leftline = new vec2( c.x + (t_thick * neighboringLineNorm.x), c.y + (t_thick * neighboringLineNorm.y) );
            vec2 rightline = new vec2( c.x + (e_thick * currentLineNorm.x), c.y + (e_thick * currentLineNorm.y) );

            // Example: with leftline at (0,0) and rightline at (5,0.05), the y gap 0.05 is under
            // 0.1, so only the two points are added.
            vec2 leftToRight = leftline.To( rightline );

            // Don't generate an endcap if the two offset points are nearly aligned on either axis
            if( Math.Abs( leftToRight.x ) < parallelThreshold ||
                Math.Abs( leftToRight.y ) < parallelThreshold ) {

                resultList.Add( leftline );
                resultList.Add( rightline );

                return;
            }

            // otherwise, do the proper geom generation

            vec2 ln = leftToRight.Perp();

            vec2 corner = new vec2( 0d, 0d );

            // When the product is negative the corner takes leftline's x and rightline's y,
            // otherwise rightline's x and leftline's y. Either way, the two legs to the offset
            // points run along the axes.
            if( ( ( ln.x * ln.y ) < 0 ) ) {
                corner.x = leftline.x;  corner.y = rightline.y;
            }
            else {
                corner.x = rightline.x; corner.y = leftline.y;
            }

            resultList.Add( leftline );
            resultList.Add( corner );
            resultList.Add( rightline );

        }

        /// <summary>
        /// Returns 0 whatever the edge.
        /// </summary>
        public double CalcSAndSetupGradient( DCEL_Halfedge edge ) {
            return 0.0f;
        }

        public double CalcTAndSetupGradient( DCEL_Halfedge edge ) {

            return edge.solver_edgelen;
        }
	}
}
