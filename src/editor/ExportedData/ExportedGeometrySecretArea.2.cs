namespace TestApp.editor.ExportedData {
    /// <summary>
    /// Points to runs in shared triangle and bridge arrays: first index plus count for each.
    /// </summary>
    public struct ExportedGeometrySecretArea {
        public int startingTriIndex;
        public int numTris;
        public int startingBridgeIndex;
        public int numBridges;

        public ExportedGeometrySecretArea(int firstTriIndex, int triCount, int firstBridgeIndex, int bridgeCount) {
            startingTriIndex = firstTriIndex;
            numTris = triCount;
            startingBridgeIndex = firstBridgeIndex;
            numBridges = bridgeCount;
        }
    }
}
