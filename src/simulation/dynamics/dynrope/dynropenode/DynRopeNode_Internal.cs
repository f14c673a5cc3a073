/*
 * Represents a rope node tied to one swept point of a DOF's shape, forwarding that point's start
 * and end positions, swept bounding box and the point itself.
 */
using TestApp.math;
using TestApp.simulation.collision.aabb;
using TestApp.simulation.collision.sweptpolygon;
using TestApp.simulation.dynamics.dof;

namespace TestApp.simulation.dynamics.dynrope.dynropenode {
    //vert rope node
    class DynRopeNode_Internal : DynRopeNode_Base {
        private SweptPoint vert;
        
        //constructor
        public DynRopeNode_Internal( DOF d, SweptPoint v, double s ) : base( d, s ) {
            vert = v;
        }

        //manipulation functions
        public override vec2 GetP0() {
            return vert.GetP0();
        }

        public override vec2 GetP1() {
            return vert.GetP1();
        }

        public override AABB GetSweptAABB() {
            return vert.GetAABB();
        }

        public override vec2 GetAttachPos() {
            vec2 local_pos = vert.GetLocalPos();
            // The point's local position is carried from the DOF's bone frame into solver space,
            // so the attachment follows the DOF's current solver state.
            vec2 pos = dof.TransformPosition_BoneToSolver( local_pos.x, local_pos.y );
            return pos;
        }

        public override SweptPoint GetVert() {
            return vert;
        }
    }
}
