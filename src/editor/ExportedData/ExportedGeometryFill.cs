using TestApp.math;
using TestApp.editor.DCEL;

namespace TestApp.editor.ExportedData
{
    //stores an arbitrary set of IndexedTriangle
    public partial class ExportedGeometryFill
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
