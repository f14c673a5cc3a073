// project-specific includes
using TestApp.math;

namespace TestApp.editor.ExportedData {
    public partial class ExportedGeometryGroup_Dynamic : ExportedGeometryGroup_Base {
        // geometry
        public double mass;
        public vec2 centerOfMass;
        public double momentOfInertia;

        public ExportedGeometryGroup_Dynamic() {
            // Mass and moment of inertia start at -1, which no physical body can have. The center
            // of mass starts at the origin.
            mass = -1.0;
            centerOfMass = new vec2(0.0,0.0);
            momentOfInertia = -1.0;
        }
    }
}
