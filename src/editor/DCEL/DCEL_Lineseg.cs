/*
 * Holds one line segment's link to a halfedge plus a scratch flag; construction and Clear both set
 * them to null and -1.
 */
namespace TestApp.editor.DCEL {
    public class DCEL_Lineseg : DCEL_Object_Base {

        public DCEL_Halfedge halfedge;
        public int tempFlag;

        public DCEL_Lineseg() {
            halfedge = null;
            tempFlag = -1;
        }

        public override void Clear() {
            halfedge = null;
            tempFlag = -1;

            base.Clear();
        }
    }
}
