/*
 * Builds a dynamic group from the base runs, plus its collision contour's index in the contour
 * list and its centre of mass, mass and moment of inertia.
 */
using System.Collections.Generic;

using TestApp.math;
using TestApp.editor.DCEL;

namespace TestApp.editor.ExportedData
{
    public partial class ExportedGeometryGroup_Dynamic : ExportedGeometryGroup_Base
    {
        public ExportedGeometryGroup_Dynamic(List<vec2> pList, int startC, int contourNum, int startF, int fillNum, int colC,
            vec2 _centerOfMass, double _mass, double _momentOfInertia)
            : base(pList, startC, contourNum, startF, fillNum)
        {
            collisionContourIndex = colC;
            centerOfMass = _centerOfMass;
            mass = _mass;
            momentOfInertia = _momentOfInertia;
        }
    }
}
