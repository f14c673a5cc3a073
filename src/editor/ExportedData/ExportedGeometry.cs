/*
 * Holds exported level geometry as flat shared lists that groups address by start index and count,
 * and draws it in several debug views. Each group owns a point list and names a run of contours
 * and a run of fills. A contour is a run of indices into that group's points, and a fill is a run
 * of triList triangles whose indices also point into the group's points. Secret areas instead name
 * runs of secretTriList and secretBridgeList, whose entries carry their own group indices into
 * groupList, so one secret triangle can join points of different groups. Every draw method follows
 * these index chains.
 */
using System.Collections.Generic;

using TestApp.math;
using TestApp.editor.DCEL;
using TestApp.editor.SecretComputation;
using TestApp.simpleFramework;
using TestApp.simulation.geomtools;

namespace TestApp.editor.ExportedData
{
    public class ExportedGeometry
    {
        public List<ExportedGeometryContour> contourList;
        public List<IndexedTriangle> triList;
        public List<ExportedGeometryFill> fillList;
        public List<ExportedGeometryGroup_Static> staticGroupList;
        public List<ExportedGeometryGroup_Dynamic> dynamicGroupList;
        public List<ExportedGeometryGroup_Base> groupList;

        /// <summary>
        /// Triangles whose three corners may come from different groups; each corner pairs a
        /// groupList index with a point index.
        /// </summary>
        public List<HeteroIndexedTriangle> secretTriList;
        public List<ExportedGeometrySecretBridge> secretBridgeList;
        public List<ExportedGeometrySecretArea> secretAreaList;


        public ExportedGeometry(List<ExportedGeometryContour> cList, List<ExportedGeometryFill> fList, List<IndexedTriangle> tList,
            List<ExportedGeometryGroup_Base> groups,
            List<ExportedGeometryGroup_Static> staticGroups, List<ExportedGeometryGroup_Dynamic> dynamicGroups,
            List<HeteroIndexedTriangle> secretTris, List<ExportedGeometrySecretBridge> secretBridges, List<ExportedGeometrySecretArea> secretAreas)
        {
            contourList = cList;
            triList = tList;
            fillList = fList;

            groupList = groups;
            staticGroupList = staticGroups;
            dynamicGroupList = dynamicGroups;

            secretTriList = secretTris;
            secretBridgeList = secretBridges;
            secretAreaList = secretAreas;
        }

        /// <summary>
        /// The counter keeps running from the static loop into the dynamic loop, so dynamic groups
        /// continue the colour cycle. For example, with 4 static and 3 dynamic groups, the dynamic
        /// ones get colour states 4, 5 and 0.
        /// </summary>
        public void Draw_Debug_Full(SimpleRenderer rend)
        {
            int counter = 0;
            for (int i = 0; i < staticGroupList.Count; ++i)
            {
                Draw_Debug_FullHelper_DrawGroup(counter++, staticGroupList[i], rend);
            }
            for (int i = 0; i < dynamicGroupList.Count; ++i)
            {
                Draw_Debug_FullHelper_DrawGroup(counter++, dynamicGroupList[i], rend);
            }
        }

        private void Draw_Debug_FullHelper_DrawGroup(int colourCounter, ExportedGeometryGroup_Base group, SimpleRenderer rend)
        {
            // Six colours cycle by group position, so the seventh group drawn reuses the first
            // colour.
            int colourstate = colourCounter % 6;
            int r = 0, g = 0, b = 0;
            if (colourstate == 0) { r = 136; g = 034; b = 034; } //Maroon
            else if (colourstate == 1) { r = 034; g = 136; b = 034; } //Green
            else if (colourstate == 2) { r = 034; g = 034; b = 136; } //Blue
            else if (colourstate == 3) { r = 136; g = 034; b = 136; } //Purple-Mageta
            else if (colourstate == 4) { r = 034; g = 136; b = 136; } //Teal
            else if (colourstate == 5) { r = 136; g = 136; b = 034; } //Gold

            // Point, contour and fill indices in this method are all resolved against this one
            // group's point list.
            List<vec2> tempPointList = group.pointList;
            //draw contour points
            rend.SetStyle(1, r, g, b, 1);
            for (int i = 0; i < tempPointList.Count; ++i)
            {
                vec2 p = tempPointList[i];
                rend.DrawPlus(p.x, p.y, 2);
            }

            //draw contour edges
            for (int i = 0; i < group.numContours; ++i)
            {
                ExportedGeometryContour contour = contourList[group.startingContourIndex + i];
                for (int j = 0; j < contour.numPoints; ++j)
                {
                    vec2 p0 = tempPointList[contour.startingIndex + j];
                    // The modulo closes the loop. For a contour with startingIndex 10 and
                    // numPoints 4, the edges are 10-11, 11-12, 12-13 and 13-10.
                    vec2 p1 = tempPointList[contour.startingIndex + (j + 1) % contour.numPoints];
                    rend.DrawLine(p0.x, p0.y, p1.x, p1.y);
                }
            }

            // Fills reuse the group colour at alpha 0.2, so the contour edges drawn above stay
            // visible through them.
            rend.SetStyle(1, r, g, b, 0.2);
            //draw fill tris
            for (int i = 0; i < group.numFills; ++i)
            {
                ExportedGeometryFill fill = fillList[group.startingFillIndex + i];
                for (int j = 0; j < fill.numTris; ++j)
                {
                    // triList positions are shared across groups, but tri.i0, tri.i1 and tri.i2
                    // index this group's own points.
                    IndexedTriangle tri = triList[fill.startingIndex + j];
                    vec2 p0 = tempPointList[tri.i0];
                    vec2 p1 = tempPointList[tri.i1];
                    vec2 p2 = tempPointList[tri.i2];
                    rend.FillTriangle(p0.x, p0.y, p1.x, p1.y, p2.x, p2.y);
                }
            }
        }

        /// <summary>
        /// Draws every group's contour outlines in black. When omitFilledContours is set, contours
        /// with typeflag 1 are left out.
        /// </summary>
        public void Draw_Debug_Contours(SimpleRenderer rend, bool omitFilledContours)
        {
            rend.SetStyle(1, 0, 0, 0, 1);
            for (int i = 0; i < staticGroupList.Count; ++i)
            {
                Draw_Debug_ContoursHelper_DrawGroupContours(rend, staticGroupList[i], omitFilledContours);
            }
            for (int i = 0; i < dynamicGroupList.Count; ++i)
            {
                Draw_Debug_ContoursHelper_DrawGroupContours(rend, dynamicGroupList[i], omitFilledContours);
            }
        }

        private void Draw_Debug_ContoursHelper_DrawGroupContours(SimpleRenderer rend, ExportedGeometryGroup_Base group, bool omitFilledContours)
        {
            List<vec2> tempPointList = group.pointList;
            //draw contour edges
            for (int i = 0; i < group.numContours; ++i)
            {
                ExportedGeometryContour contour = contourList[group.startingContourIndex + i];
                if (omitFilledContours && contour.typeflag == 1)
                {
                    //skip this contour
                }
                else
                {
                    for (int j = 0; j < contour.numPoints; ++j)
                    {
                        int offset = contour.startingIndex;
                        vec2 p0 = tempPointList[offset + j];
                        vec2 p1 = tempPointList[offset + (j + 1) % contour.numPoints];
                        rend.DrawLine(p0.x, p0.y, p1.x, p1.y);
                    }
                }
            }
        }

        /// <summary>
        /// drawMode 0 draws only the bridge markers, any positive value adds the translucent secret
        /// triangles, and 2 also outlines each triangle. Every secret area shares one purple
        /// colour.
        /// </summary>
        public void Draw_Debug_Secrets(SimpleRenderer rend, int drawMode)
        {
            for (int i = 0; i < secretAreaList.Count; ++i)
            {
                ExportedGeometrySecretArea area = secretAreaList[i];
                if (drawMode > 0)
                {
                    for (int j = 0; j < area.numTris; ++j)
                    {
                        HeteroIndexedTriangle tri = secretTriList[area.startingTriIndex + j];
                        // Each corner looks up its own group, which is why this uses groupList
                        // rather than the static or dynamic lists.
                        vec2 p0 = groupList[tri.g0].pointList[tri.i0];
                        vec2 p1 = groupList[tri.g1].pointList[tri.i1];
                        vec2 p2 = groupList[tri.g2].pointList[tri.i2];

                        if (drawMode == 2)
                        {
                            rend.SetStyle(1, 136, 034, 136, 1);
                            rend.DrawLine(p0.x, p0.y, p1.x, p1.y);
                            rend.DrawLine(p1.x, p1.y, p2.x, p2.y);
                            rend.DrawLine(p2.x, p2.y, p0.x, p0.y);
                        }
                        rend.SetStyle(1, 136, 034, 136, 0.2);
                        rend.FillTriangle(p0.x, p0.y, p1.x, p1.y, p2.x, p2.y);
                    }
                }

                // Bridges are drawn in every drawMode, including 0.
                for (int j = 0; j < area.numBridges; ++j)
                {
                    ExportedGeometrySecretBridge bridge = secretBridgeList[area.startingBridgeIndex + j];

                    vec2 p0 = groupList[bridge.groupA].pointList[bridge.indexA];
                    vec2 p1 = groupList[bridge.groupB].pointList[bridge.indexB];

                    rend.SetStyle(1, 136, 034, 136, 1);
                    // Endpoint A gets a box spanning plus or minus 6 in x and 2 in y, and endpoint
                    // B the transpose, so the two ends of a bridge can be told apart.
                    rend.DrawAABB(p0.x - 6, p0.x + 6, p0.y - 2, p0.y + 2);
                    rend.DrawAABB(p1.x - 2, p1.x + 2, p1.y - 6, p1.y + 6);
                }
            }
        }


        /// <summary>
        /// Fills are drawn in one maroon tone regardless of group. addWireframe also outlines each
        /// triangle at full alpha.
        /// </summary>
        public void Draw_Debug_Fills(SimpleRenderer rend, bool addWireframe)
        {
            for (int i = 0; i < staticGroupList.Count; ++i)
            {
                Draw_Debug_FillsHelper_DrawGroupFills(rend, staticGroupList[i], addWireframe);
            }
            for (int i = 0; i < dynamicGroupList.Count; ++i)
            {
                Draw_Debug_FillsHelper_DrawGroupFills(rend, dynamicGroupList[i], addWireframe);
            }
        }

        private void Draw_Debug_FillsHelper_DrawGroupFills(SimpleRenderer rend, ExportedGeometryGroup_Base group, bool addWireframe)
        {
            List<vec2> tempPointList = group.pointList;
            //draw fill contours
            for (int i = 0; i < group.numFills; ++i)
            {
                ExportedGeometryFill fill = fillList[group.startingFillIndex + i];

                rend.SetStyle(1, 136, 34, 34, 0.2);
                for (int j = 0; j < fill.numTris; ++j)
                {
                    IndexedTriangle tri = triList[fill.startingIndex + j];
                    vec2 v0 = tempPointList[tri.i0];
                    vec2 v1 = tempPointList[tri.i1];
                    vec2 v2 = tempPointList[tri.i2];
                    rend.FillTriangle(v0.x, v0.y, v1.x, v1.y, v2.x, v2.y);
                }

                if (addWireframe)
                {
                    rend.SetStyle(1, 136, 34, 34, 1);
                    for (int j = 0; j < fill.numTris; ++j)
                    {
                        IndexedTriangle tri = triList[fill.startingIndex + j];
                        vec2 v0 = tempPointList[tri.i0];
                        vec2 v1 = tempPointList[tri.i1];
                        vec2 v2 = tempPointList[tri.i2];
                        rend.DrawLine(v0.x, v0.y, v1.x, v1.y);
                        rend.DrawLine(v1.x, v1.y, v2.x, v2.y);
                        rend.DrawLine(v2.x, v2.y, v0.x, v0.y);
                    }
                }
            }
        }

        /// <summary>
        /// Each point is labelled with its group's index within its own list. Static and dynamic
        /// groups both count from 0, so a label alone does not tell the two kinds apart.
        /// </summary>
        public void Draw_Debug_Groups(SimpleRenderer rend)
        {
            //draw first contour and indices of static groups
            for (int i = 0; i < staticGroupList.Count; ++i)
            {
                rend.SetStyle(1, 034, 136, 034, 1);
                ExportedGeometryGroup_Static staticGroup = staticGroupList[i];

                List<vec2> pList = staticGroup.pointList;
                for (int j = 0; j < pList.Count; ++j)
                {
                    vec2 p = pList[j];
                    rend.DrawString(p.x - 6, p.y - 6, "" + (i));
                }

                rend.SetStyle(5, 34, 136, 34, 0.2);
                // collisionContourIndex addresses the shared contour list, while its point indices
                // still resolve in this group's points.
                ExportedGeometryContour col_contour = contourList[staticGroup.collisionContourIndex];
                for (int j = 0; j < col_contour.numPoints; ++j)
                {
                    int offset = col_contour.startingIndex;
                    vec2 p0 = pList[offset + j];
                    vec2 p1 = pList[offset + (j + 1) % col_contour.numPoints];
                    rend.DrawLine(p0.x, p0.y, p1.x, p1.y);
                }
            }
            //draw first contour and indices of dynamic groups
            for (int i = 0; i < dynamicGroupList.Count; ++i)
            {
                rend.SetStyle(1, 136, 034, 136, 1);

                ExportedGeometryGroup_Dynamic dynamicGroup = dynamicGroupList[i];

                List<vec2> pList = dynamicGroup.pointList;
                for (int j = 0; j < pList.Count; ++j)
                {
                    vec2 p = pList[j];
                    rend.DrawString(p.x - 6, p.y - 6, "" + (i));
                }

                rend.SetStyle(3, 136, 034, 136, 1);
                //draw com
                rend.DrawFrame(dynamicGroup.centerOfMass.x, dynamicGroup.centerOfMass.y, 0, 8);
                rend.DrawString(dynamicGroup.centerOfMass.x, dynamicGroup.centerOfMass.y - 30, "mass: " + dynamicGroup.mass);
                rend.DrawString(dynamicGroup.centerOfMass.x, dynamicGroup.centerOfMass.y - 15, " MOI: " + dynamicGroup.momentOfInertia);

                rend.SetStyle(5, 136, 034, 136, 0.2);
                ExportedGeometryContour col_contour = contourList[dynamicGroup.collisionContourIndex];
                for (int j = 0; j < col_contour.numPoints; ++j)
                {
                    int offset = col_contour.startingIndex;
                    vec2 p0 = pList[offset + j];
                    vec2 p1 = pList[offset + (j + 1) % col_contour.numPoints];
                    rend.DrawLine(p0.x, p0.y, p1.x, p1.y);
                }
            }
        }
    }
}
