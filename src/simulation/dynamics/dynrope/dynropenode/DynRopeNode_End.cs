/*
 * Rope end node pinned to a fixed point in its DOF's bone space. It records that point's global
 * position at the previous and current update (p0 and p1) and a box bounding the segment between
 * them. UpdateSweptPos advances all of these each step. GetVert returns null for this node type.
 */
using System;

using TestApp.simpleFramework;

using TestApp.math;
using TestApp.simulation.dynamics.dynrope;

using TestApp.simulation.collision;
using TestApp.simulation.collision.aabb;
using TestApp.simulation.collision.sweptpolygon;

using TestApp.simulation.dynamics.dof; 

namespace TestApp.simulation.dynamics.dynrope.dynropenode {
    public class DynRopeNode_End : DynRopeNode_Base{

        // The vector from the reference frame (actual node pos) to the anchor pin position
        vec2 r;

        // reference point as offset from the dof origin (in bone space)
        vec2 localP;

        vec2 p0;
        vec2 p1;
        

        AABB sweptbox;


        public DynRopeNode_End( DOF d, vec2 localpos, double s ) : base( d, s ) {
            this.localP = localpos.Clone();
            // r is computed once here and is not refreshed by UpdateSweptPos.
            this.r = d.TransformPosition_BoneToSolver( this.localP.x, this.localP.y );

            vec2 pos = d.GetPos_Solver();
            double orn = d.GetOrn_Solver();

            this.p0 = GeomHelper.TransformVert( pos, orn, localP );
            // p1 starts equal to p0, so until the first update the swept segment is a single
            // point.
            this.p1 = this.p0.Clone();

            // The box stays empty at the origin until UpdateSweptPos fills it.
            sweptbox = new AABB( 0, 0, 0, 0 );
        }

        public override vec2 GetP0() {
            return p0;
        }
        public override vec2 GetP1() {
            return p1;
        }
        public override AABB GetSweptAABB() {
            return sweptbox;
        }

        public override vec2 GetAttachPos() {
            return r;
        }

        public override SweptPoint GetVert() {
            return null;
        }

        public void UpdateSweptPos() {
            // Updated in place, so references obtained earlier from GetP0 and GetP1 see the new
            // values.
            this.p0.x = p1.x;
            this.p0.y = p1.y;

            vec2 pos = this.dof.GetPos_Solver();
            double orn = this.dof.GetOrn_Solver();

            vec2 localP_global = GeomHelper.TransformVert( pos, orn, this.localP );
            this.p1.x = localP_global.x;
            this.p1.y = localP_global.y;

            // There is no padding, so a node that has not moved gets a zero-area box.
            sweptbox.Set_MinMax( Math.Min( p0.x, p1.x ), Math.Min( p0.y, p1.y ),
                                 Math.Max( p0.x, p1.x ), Math.Max( p0.y, p1.y ) );
        }

        
    }
}
