using System.Collections.Generic;

using TestApp.math;
using TestApp.editor.ExportedData;

namespace TestApp.editor.SecretComputation
{
    /// <summary>
    /// One secret area of an exported model: its triangles, and the bridges that lead into it.
    /// Bridge ends and triangle corners index the point lists of geometry's groups.
    /// </summary>
    public class Secret
    {
        public ExportedGeometry geometry;
        public ExportedGeometrySecretArea area;
        public List<ExportedGeometrySecretBridge> bridgeList;

        /// <summary>
        /// One path per bridge: the bridge's start, where it lands, and the centre of the area's
        /// triangle closest to the landing.
        /// </summary>
        public List<List<vec2>> pathList;

        public Secret(ExportedGeometry geom, ExportedGeometrySecretArea secretArea)
        {
            geometry = geom;
            area = secretArea;
            bridgeList = geom.secretBridgeList.GetRange(secretArea.startingBridgeIndex, secretArea.numBridges);
            pathList = new List<List<vec2>>();
        }

        public void GeneratePathToBridges()
        {
            for (int i = 0; i < bridgeList.Count; i++)
            {
                ExportedGeometrySecretBridge bridge = bridgeList[i];
                vec2 start = geometry.groupList[bridge.groupA].pointList[bridge.indexA];
                vec2 landing = geometry.groupList[bridge.groupB].pointList[bridge.indexB];

                List<vec2> path = new List<vec2>();
                path.Add(start);
                path.Add(landing);

                vec2 closest = null;
                for (int j = 0; j < area.numTris; j++)
                {
                    HeteroIndexedTriangle tri = geometry.secretTriList[area.startingTriIndex + j];
                    vec2 centre = geometry.groupList[tri.g0].pointList[tri.i0]
                        .Plus(geometry.groupList[tri.g1].pointList[tri.i1])
                        .Plus(geometry.groupList[tri.g2].pointList[tri.i2]);
                    centre.Scale(1.0 / 3.0);
                    if (closest == null || landing.To(centre).LenSq() < landing.To(closest).LenSq())
                    {
                        closest = centre;
                    }
                }
                if (closest != null)
                {
                    path.Add(closest);
                }

                pathList.Add(path);
            }
        }

        /// <summary>
        /// Each bridge also gets its reverse, so the area can be entered from either end.
        /// </summary>
        public void AddBridgesMutual()
        {
            int numBridges = bridgeList.Count;
            for (int i = 0; i < numBridges; i++)
            {
                ExportedGeometrySecretBridge bridge = bridgeList[i];
                bridgeList.Add(new ExportedGeometrySecretBridge(bridge.groupB, bridge.indexB, bridge.groupA, bridge.indexA));
            }
        }
    }
}
