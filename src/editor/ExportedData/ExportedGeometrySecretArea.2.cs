namespace TestApp.editor.ExportedData {
    /// <summary>
    /// Points to runs in shared triangle and bridge arrays: first index plus count for each.
    /// </summary>
    public partial class ExportedGeometrySecretArea {
    }
}
