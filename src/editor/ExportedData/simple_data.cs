namespace TestApp.editor.ExportedData{
	// holds an indexed triangle
	public struct IndexedTriangle {
		public int i0;
		public int i1;
		public int i2;
		public IndexedTriangle( int in0, int in1, int in2 ){
			i0 = in0;
			i1 = in1;
			i2 = in2;
		}
	}

	// a group and an index for each corner of a triangle
	public struct HeteroIndexedTriangle {
		public int g0;
		public int g1;
		public int g2;
		public int i0;
		public int i1;
		public int i2;
		public HeteroIndexedTriangle( int group0, int index0, int group1, int index1, int group2, int index2 ){
			g0 = group0;
			g1 = group1;
			g2 = group2;
			i0 = index0;
			i1 = index1;
			i2 = index2;
		}
	}


} // end namespace
