/*
 * A concave vertex feature between a previous and a next line segment, passing its positions and
 * segments to Vertex_Base; it draws through the base class and draws nothing when inflated.
 */
using TestApp.math;
using TestApp.simpleFramework;

namespace TestApp.simulation.collision.geometryfeature
{
    public class ConcaveVert : Vertex_Base
    {
        public ConcaveVert(vec2 v, vec2 vS, Lineseg prev, Lineseg next)
            : base(v, vS, prev, next)
        {

        }

        public override uint GetFeatureType()
        {
            return GeomHelper.GEOMETRYFEATURE_CONCAVEVERT;
        }

        /// <summary>
        /// A point counts as back-facing if either segment reports it so, or if it falls outside
        /// the general region check built from both segments' far endpoints and tangents.
        /// </summary>
        public override bool IsBackfacing(vec2 p)
        {
            vec2 segP = prevseg.GetPrevVert().GetPos();
            vec2 segDir = prevseg.GetTangent();

            vec2 segN = nextseg.GetNextVert().GetPos();
            vec2 segNDir = nextseg.GetTangent();

            return (prevseg.IsBackfacing(p) || nextseg.IsBackfacing(p) || !GeomHelper.IsInVRBounds_General(p, segP, segDir, segN, segNDir));
        }


        public override void Draw(SimpleRenderer rend)
        {
            base.Draw(rend);
        }

        public override void Draw_Inflated(SimpleRenderer rend, double r)
        {

        }
    }
}
