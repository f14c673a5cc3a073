/*
 * Builds a static group from the base point list and runs, plus the index of its collision contour
 * in the shared contour list.
 */
using System.Collections.Generic;

using TestApp.math;
using TestApp.editor.DCEL;

namespace TestApp.editor.ExportedData
{
    public partial class ExportedGeometryGroup_Static : ExportedGeometryGroup_Base
    {
        public ExportedGeometryGroup_Static(List<vec2> pList, int startC, int contourNum, int startF, int fillNum, int colC)
            : base(pList, startC, contourNum, startF, fillNum)
        {
            collisionContourIndex = colC;
        }
    }
}
