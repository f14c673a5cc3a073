/*
 * Plain container that bundles five record lists (vertices, line segments, half-edges, groups,
 * contours) into one model record. The constructor stores the given list references as they are,
 * with no copying or null checks.
 */
using System.Collections.Generic;

using TestApp.math;

namespace TestApp.editor.DCEL
{
	public class DCEL_ModelRecord
	{
		public List<DCEL_VertexRecord> vertRecords;
		public List<DCEL_LinesegRecord> segRecords;
		public List<DCEL_HalfedgeRecord> edgeRecords;
		public List<DCEL_GroupRecord> groupRecords;
		public List<DCEL_ContourRecord> contourRecords;
		
		public DCEL_ModelRecord( List<DCEL_VertexRecord> vertexRecords, List<DCEL_LinesegRecord> linesegRecords, List<DCEL_HalfedgeRecord> halfedgeRecords, List<DCEL_GroupRecord> gRecords, List<DCEL_ContourRecord> cRecords )
		{
			this.vertRecords = vertexRecords;
			this.segRecords = linesegRecords;
			this.edgeRecords = halfedgeRecords;
			this.groupRecords = gRecords;
			this.contourRecords = cRecords;
		}
	}
}
