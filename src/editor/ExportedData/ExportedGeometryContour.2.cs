namespace TestApp.editor.ExportedData
{
    /// <summary>
    /// Marks a run of numPoints points in a shared point list, starting at startingIndex.
    /// </summary>
    public struct ExportedGeometryContour
	{
		public int startingIndex;
		public int numPoints;
		public int typeflag;

		public ExportedGeometryContour(int startIndex, int pointCount, int ctype)
		{
			startingIndex = startIndex;
			numPoints = pointCount;
			typeflag = ctype;
		}
	}
}
