/*
 * Snapshots a half-edge as the serial IDs of its start vertex, segment, twin and neighbours plus
 * its thickness; all five links must be set, since each is dereferenced.
 */
using TestApp.math;

namespace TestApp.editor.DCEL
{
    public class DCEL_HalfedgeRecord
    {
        public int startvertID;
        public int linesegID;
        public int twinID;
        public int prevID;
        public int nextID;
        public double thickness;

		public DCEL_HalfedgeRecord(DCEL_Halfedge edge)
		{
			this.startvertID = edge.startvert.serialID;
			this.linesegID = edge.lineseg.serialID;
			this.twinID = edge.twin.serialID;
			this.prevID = edge.prev.serialID;
			this.nextID = edge.next.serialID;

			this.thickness = edge.thickness;
		}
    }
}
