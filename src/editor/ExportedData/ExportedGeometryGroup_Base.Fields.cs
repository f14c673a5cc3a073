/*
 * Holds one exported geometry group: its points, and ranges of contours and fills, each given as a
 * starting index and a count, plus one collision contour index. The constructor starts with an
 * empty point list.
 */
using System.Collections.Generic;

// project-specific includes
using TestApp.math;

namespace TestApp.editor.ExportedData {
    public abstract partial class ExportedGeometryGroup_Base {
        // geometry
        public List<vec2> pointList;

        // low-level groups
        public int startingContourIndex;
        public int numContours;

        public int startingFillIndex;
        public int numFills;

        public int collisionContourIndex;

        public ExportedGeometryGroup_Base() {
            pointList = new List<vec2>();
            // Every index and count starts at -1, a value that no real index or count can take.
            startingContourIndex = -1;
            numContours = -1;
            startingFillIndex = -1;
            numFills = -1;
            collisionContourIndex = -1;
        }
    }
}
