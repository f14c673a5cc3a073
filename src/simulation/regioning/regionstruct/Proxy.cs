namespace TestApp.simulation.regioning.regionstruct
{
    /// <summary>
    /// A stand-in registered at a mark in place of a body. Like a body, it keeps the path ID of
    /// the last query that visited it.
    /// </summary>
    public class Proxy
    {
        uint regioningPathID;

        public Proxy()
        {
            regioningPathID = 0;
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
