/*
 * Copies one vertex's position, endcap ID and orientation, and bridge flag into plain fields.
 */
using TestApp.math;

namespace TestApp.editor.DCEL
{
    public class DCEL_VertexRecord
    {
        public double x;
        public double y;
        public int endcapID;
        public double endcapOrn;
        public bool isBridge;
        public int halfedgeID;

        public DCEL_VertexRecord(DCEL_Vertex vert)
        {
            this.x = vert.pos.x;
            this.y = vert.pos.y;
            this.endcapID = vert.endcapID;
            this.endcapOrn = vert.endcapOrn;
            this.isBridge = vert.isSecretBridge;

            // The outgoing halfedge is kept as its serialID, not as a reference; a vertex with no
            // halfedge would throw here.
            this.halfedgeID = vert.halfedge.serialID;
        }
    }
}
