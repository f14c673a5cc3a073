/*
 * Two vertex collision features. ConvexVert is never backfacing; it draws its base form plus a
 * cross, and when inflated, an arc of radius r between directions taken from its neighbouring
 * segments. CircleVert is a ConvexVert with a radius and no neighbouring segments. It is always
 * inside its region and never backfacing, and it draws a circle of its radius, grown by r when
 * inflated. Because CircleVert replaces both draw methods, the ConvexVert versions that read
 * prevseg and nextseg are not reached through it.
 */
using TestApp.math;
using TestApp.simulation.geomtools;
using TestApp.simpleFramework;

namespace TestApp.simulation.collision.geometryfeature
{
    public class ConvexVert : Vertex_Base
    {
        public ConvexVert(vec2 v, vec2 vS, Lineseg prev, Lineseg next)
            : base(v, vS, prev, next)
        { }

        //Begin GeometryFeature interface implementation
        public override uint GetFeatureType()
        {
            return GeomHelper.GEOMETRYFEATURE_CONVEXVERT;
        }
        public override bool IsBackfacing(vec2 p)
        {
            return false;
        }
        public override void Draw(SimpleRenderer rend)
        {
            base.Draw(rend);
            rend.DrawCross(vert.x, vert.y, 1);
        }
        public override void Draw_Inflated(SimpleRenderer rend, double r)
        {
            Draw(rend);

            // Perp of each neighbouring segment's tangent, added to the vertex, gives the two
            // points that bound the arc.
            vec2 prevTan = prevseg.GetTangent().Perp();
            vec2 nextTan = nextseg.GetTangent().Perp();
            rend.DrawCircularArc(vert.x, vert.y, vert.x + prevTan.x, vert.y + prevTan.y, vert.x + nextTan.x, vert.y + nextTan.y, r);
        }
    }

    public class CircleVert : ConvexVert
    {
        double radius;

        /// <summary>
        /// Passing null segments to the base is why this class must not fall back to ConvexVert's
        /// inflated draw.
        /// </summary>
        public CircleVert(vec2 v, vec2 vS, double r) : base(v, vS, null, null)
        {
            radius = r;
        }

        //Begin GeometryFeature interface implementation
        public override double GetRadius()
        {
            return radius;
        }
        public override uint GetFeatureType()
        {
            return GeomHelper.GEOMETRYFEATURE_CIRCLEVERT;
        }
        public override bool IsBackfacing(vec2 p)
        {
            return false;
        }
        public override bool IsInVR(vec2 v)
        {
            return true;
        }
        public override void Draw(SimpleRenderer rend)
        {
            rend.SetStyle(1, 0, 0, 0, 1);
            rend.DrawCircle(vert.x, vert.y, radius);
            rend.DrawPlus(vert.x, vert.y, 2);
        }
        public override void Draw_Inflated(SimpleRenderer rend, double r)
        {
            rend.SetStyle(1, 0, 0, 0, 1);
            // Inflation just grows the drawn radius. For example, radius 5 inflated by 2 draws a
            // circle of radius 7.
            rend.DrawCircle(vert.x, vert.y, radius + r);
            rend.DrawPlus(vert.x, vert.y, 2);
        }
    }
}
