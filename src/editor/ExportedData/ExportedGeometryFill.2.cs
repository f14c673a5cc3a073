using TestApp.math;
using TestApp.simulation.collision.geometryfeature;

namespace TestApp.editor.ExportedData
{
    /// <summary>
    /// A range of triangles beginning at startingIndex, holding numTris entries.
    /// </summary>
    public struct ExportedGeometryFill
    {
        public int startingIndex;
        public int numTris;

        public ExportedGeometryFill(int startIndex, int triCount)
        {
            startingIndex = startIndex;
            numTris = triCount;
        }
    }
}
