/*
 * Flattens a DCEL_Group into plain values: the reference vertex's serialID, which serves as an
 * index into the parent DCEL, and the group's static flag.
 */
using TestApp.simulation.collision;
using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.collision.geometryfeature;
using TestApp.math;
using TestApp.simpleFramework;

namespace TestApp.editor.DCEL {
    public class DCEL_GroupRecord {

          // indices in parent DCEL
        public int refvertID;

        // core data
        public bool isStatic;

        public DCEL_GroupRecord(DCEL_Group group) {
            this.refvertID = group.referenceVert.serialID;
            this.isStatic = group.isStatic;
        }
    }
}
