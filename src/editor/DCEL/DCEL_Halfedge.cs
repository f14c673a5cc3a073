/*
 * Holds one half-edge's links (start vertex, segment, twin, previous and next half-edge), its
 * thickness, contour bookkeeping and working values for a solver. The constructor and Clear assign
 * the same defaults, so a cleared half-edge can be reused as if newly built. Clear zeroes
 * solver_edgedir in place instead of allocating a new vector, then runs the base Clear.
 */
using TestApp.math;

namespace TestApp.editor.DCEL
{
    public class DCEL_Halfedge : DCEL_Object_Base
    {
        public DCEL_Vertex startvert = null;
        public DCEL_Lineseg lineseg = null;
        public DCEL_Halfedge twin = null;

        public DCEL_Halfedge prev = null;
        public DCEL_Halfedge next = null;

        public double thickness = 8.0;
        public int contourID = -1;
        public int contourID_old = -1;
        public int firstContourPointIndex = -1;
        public int numContourPoints = 0;

        public int tempFlag = -1;

        // For solving.
        public double solver_thickness;
        /// <summary>
        /// solver_edgelen stays -1 until something sets it, and solver_edgedir starts as the zero
        /// vector.
        /// </summary>
        public double solver_edgelen;
        public vec2 solver_edgedir;

        /// <summary>
        /// solver_jointtype starts as HalfedgeJointType.error, with the joint thickness and both
        /// bevel values at 0.
        /// </summary>
        public HalfedgeJointType solver_jointtype;
        public double solver_thickJ;
        public double solver_bevelS, solver_bevelT;

        public DCEL_Halfedge()
        {
            this.startvert = null;
            this.lineseg = null;
            this.twin = null;

            this.prev = null;
            this.next = null;

            this.thickness = 8.0;
            this.contourID = -1;
            this.contourID_old = -1;
            this.firstContourPointIndex = -1;
            this.numContourPoints = 0;

            this.tempFlag = -1;

            // Copies thickness, so it must come after the thickness assignment; a later change to
            // thickness does not update it.
            this.solver_thickness = this.thickness;
            this.solver_edgelen = -1.0;
            this.solver_edgedir = new vec2();

            this.solver_jointtype = HalfedgeJointType.error;
            this.solver_thickJ = 0.0;
            this.solver_bevelS = 0.0;
            this.solver_bevelT = 0.0;
        }

        public override void Clear()
        {
            this.startvert = null;
            this.lineseg = null;
            this.twin = null;
            this.prev = null;
            this.next = null;

            this.thickness = 8.0;
            this.contourID = -1;
            this.contourID_old = -1;
            this.firstContourPointIndex = -1;
            this.numContourPoints = 0;

            this.tempFlag = -1;

            this.solver_thickness = this.thickness;
            this.solver_edgelen = -1.0;
            this.solver_edgedir.x = 0.0;
            this.solver_edgedir.y = 0.0;

            this.solver_jointtype = HalfedgeJointType.error;
            this.solver_thickJ = 0.0;
            this.solver_bevelS = 0.0;
            this.solver_bevelT = 0.0;

            base.Clear();
        }
    }
}
