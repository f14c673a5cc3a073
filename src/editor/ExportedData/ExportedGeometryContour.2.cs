namespace TestApp.editor.ExportedData
{
    /// <summary>
    /// Marks a run of numPoints points in a shared point list, starting at startingIndex.
    /// </summary>
    public partial class ExportedGeometryContour
	{
	}
}
