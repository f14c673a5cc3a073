/*
 * Base types for collision geometry features. GeometryFeature_Base gives every feature a 16-bit
 * UID from a counter shared by all subclasses. It also holds a bounding box, optional Body and
 * ConveyorBelt links, and a slot for the UID of the last feature tested against it. Vertex_Base
 * adds a world and a local position plus its previous and next line segments. On construction it
 * registers itself as the end vertex of each segment it is given, so both sides stay linked.
 */
using TestApp.math;
using TestApp.simulation.collision;
using TestApp.simulation.collision.aabb;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.constraintgeometry;
using TestApp.simpleFramework;
using System;

namespace TestApp.simulation.collision.geometryfeature {

    public abstract class GeometryFeature_Base : GeometryFeature {

        /// <summary>
        /// Starts at 1, so the 0 that the constructor gives lasttestedfeatureUID matches no
        /// feature's UID until the counter has been used up.
        /// </summary>
        private static ushort nextUID = 1;

        protected ushort lasttestedfeatureUID;
        protected ushort UID;

        protected AABB box;

        protected Body body;
        protected ConveyorBelt belt;

        abstract public uint GetFeatureType();
        abstract public bool IsBackfacing(vec2 p);
        abstract public bool IsInVR(vec2 v);

        abstract public void Draw(SimpleRenderer rend);
        abstract public void Draw_Inflated(SimpleRenderer rend, double r);

        public GeometryFeature_Base() {
            body = null;
            belt = null;

            // Starts as a zero-size box at the origin.
            box = new AABB(0.0, 0.0, 0.0, 0.0);

            UID = nextUID;
            ++nextUID;
            if (nextUID >= 0xFFFF) {
                Console.WriteLine("FATAL!!! GeometryFeature_Base has found a UID overflow! " + nextUID);
            }

            lasttestedfeatureUID = 0;
        }

        public ushort GetUID() {
            return this.UID;
        }

        public ushort GetLastTestedFeatureUID() {
            return this.lasttestedfeatureUID;
        }

        public void SetLastTestedFeatureUID(ushort n) {
            this.lasttestedfeatureUID = n;
        }

        public void SetBody(Body bod) {
            this.body = bod;
        }

        public Body GetBody() {
            return this.body;
        }

        public void SetBelt(ConveyorBelt b) {
            this.belt = b;
        }

        public ConveyorBelt GetBelt() {
            return this.belt;
        }

        public AABB GetAABB() {
            return this.box;
        }

        public void DrawAABB(SimpleRenderer rend) {
            this.box.Draw(rend);
        }

    }

    public abstract class Vertex_Base : GeometryFeature_Base {

        protected Lineseg prevseg;    // CCW order
        protected Lineseg nextseg;    // CCW order

        protected vec2 vert;
        protected vec2 vert_local;

        /// <summary>
        /// v is the world position and vS the local one, and both are handed to the neighbouring
        /// segments. Either segment may be null, and then that side is left unlinked.
        /// </summary>
        public Vertex_Base(vec2 v, vec2 vS, Lineseg prev, Lineseg next) {
            this.vert = v;
            this.vert_local = vS;

            this.prevseg = prev;
            this.nextseg = next;

            if (prev != null) {
                prevseg.LinkNextVert(this, vert, vert_local);
            }

            if (next != null) {
                nextseg.LinkPrevVert(this, vert, vert_local);
            }
        }

        public vec2 GetPos() {
            return this.vert;
        }

        public vec2 GetPos_Local() {
            return this.vert_local;
        }

        public Lineseg GetPrevSeg() {
            return this.prevseg;
        }

        public Lineseg GetNextSeg() {
            return this.nextseg;
        }

        public virtual double GetRadius() {
            return 0.0;
        }

        /// <summary>
        /// Needs both segments set, since it reads the local tangent of each and tests v against
        /// the slice those two tangents bound.
        /// </summary>
        public override bool IsInVR(vec2 v) {
            return GeomHelper.IsInVRBounds_Slice(v, this.prevseg.GetTangent_Local(), this.nextseg.GetTangent_Local());
        }

        public override void Draw(SimpleRenderer rend) {
            rend.SetStyle(0.0, 0, 0, 0, 1.0);
            double dim = 2.5;
            rend.DrawAABB(vert.x - dim, vert.x + dim, vert.y - dim, vert.y + dim);
        }

        /// <summary>
        /// Ignores r and draws the same 5-by-5 box as Draw, using half-size 2.5 around the vertex.
        /// </summary>
        public override void Draw_Inflated(SimpleRenderer rend, double r) {
            rend.SetStyle(0.0, 0, 0, 0, 1.0);
            double dim = 2.5;
            rend.DrawAABB(vert.x - dim, vert.x + dim, vert.y - dim, vert.y + dim);
        }
    }
}
