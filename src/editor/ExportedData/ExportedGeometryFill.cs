/*
 * Names a run of numTris triangles in the shared triangle list, starting at startingIndex.
 */
using TestApp.math;
using TestApp.editor.DCEL;

namespace TestApp.editor.ExportedData
{
    //stores an arbitrary set of IndexedTriangle
    public class ExportedGeometryFill
    {
        public int startingIndex;
        public int numTris;

        public ExportedGeometryFill(int startI, int num)
        {
            startingIndex = startI;
            numTris = num;
        }
    }

}
