/*
 * Sets the group's point list and the start and count of its contour and fill runs in the shared
 * exported lists.
 */
using System.Collections.Generic;

using TestApp.math;
using TestApp.editor.DCEL;

namespace TestApp.editor.ExportedData
{
    public partial class ExportedGeometryGroup_Base
    {
        public ExportedGeometryGroup_Base(List<vec2> pList, int startC, int cNum, int startF, int fNum)
        {
            pointList = pList;
            startingContourIndex = startC;
            numContours = cNum;
            startingFillIndex = startF;
            numFills = fNum;
        }
    }
}
