using TestApp.math;
using TestApp.simulation.collision.geometryfeature;

namespace TestApp.editor.ExportedData
{
    /// <summary>
    /// A range of triangles beginning at startingIndex, holding numTris entries.
    /// </summary>
    public partial class ExportedGeometryFill
    {
    }
}
