using TestApp.simulation.collision.aabb;

namespace TestApp.simulation.regioning.regionstruct
{
    /// <summary>
    /// A body as the region structure sees it: a bounding box and the path ID of the last query
    /// that visited it.
    /// </summary>
    public class CollisionBody
    {
        AABB aabb;
        uint regioningPathID;

        public CollisionBody(AABB box)
        {
            aabb = box;
            regioningPathID = 0;
        }

        public AABB GetAABB()
        {
            return aabb;
        }
        public bool HasRegioningPathID(uint pathID)
        {
            return regioningPathID == pathID;
        }
        public void MarkRegioningPathID(uint pathID)
        {
            regioningPathID = pathID;
        }
    }
}
