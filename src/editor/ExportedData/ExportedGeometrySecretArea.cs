using TestApp.editor.DCEL;

namespace TestApp.editor.ExportedData
{
    /// <summary>
    /// Holds ranges into ExportedGeometry's secret triangle list and secret bridge list.
    /// </summary>
    public partial class ExportedGeometrySecretArea
    {
        public int startingTriIndex;
        public int numTris;

        public int startingBridgeIndex;
        public int numBridges;

        public ExportedGeometrySecretArea(int startI, int numT, int startB, int numB)
        {
            startingTriIndex = startI;
            numTris = numT;

            startingBridgeIndex = startB;
            numBridges = numB;
        }
    }
}
