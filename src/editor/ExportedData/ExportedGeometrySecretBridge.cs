/*
 * Links a point in one group to a point in another, each given as a group index and a point index.
 */
namespace TestApp.editor.ExportedData
{
    public class ExportedGeometrySecretBridge
    {
        public int groupA;
        public int indexA;

        public int groupB;
        public int indexB;

        public ExportedGeometrySecretBridge(int gA, int iA, int gB, int iB)
        {
            groupA = gA;
            indexA = iA;

            groupB = gB;
            indexB = iB;
        }
    }
}
