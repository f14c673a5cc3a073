/*
 * Names one secret area as two runs: numTris triangles from startingTriIndex, and numBridges
 * bridges from startingBridgeIndex, in their shared lists.
 */
using TestApp.editor.DCEL;

namespace TestApp.editor.ExportedData
{
    public class ExportedGeometrySecretArea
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
