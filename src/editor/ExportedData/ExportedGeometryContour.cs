/*
 * Names one closed contour as numPoints entries from startingIndex in its group's point list, plus
 * a type flag.
 */
using TestApp.math;
using TestApp.editor.DCEL;

namespace TestApp.editor.ExportedData
{
    public class ExportedGeometryContour
    {
        public int startingIndex;
        public int numPoints;
        public int typeflag;
        
        public ExportedGeometryContour(int startI, int num, int tf)
        {
            startingIndex = startI;
            numPoints = num;
            typeflag = tf;
        }
    }
}
