/*
 * Parameterless constructor for the static group; the base constructor still sets every field.
 */
namespace TestApp.editor.ExportedData {
    public partial class ExportedGeometryGroup_Static : ExportedGeometryGroup_Base {
        public ExportedGeometryGroup_Static() {}
    }
}
