namespace TestApp.simulation.regioning.regionstruct
{
    public class RegioningHelper
    {
        // Path IDs come in pairs (2k, 2k+1); 0 and 1 are never handed out, so a fresh stamp of 0
        // matches no query.
        private static uint nextPathID = 0;

        /// <summary>
        /// Each query takes a new even ID. The counter is static and not synchronized.
        /// </summary>
        public static uint GetNewPathID()
        {
            nextPathID += 2;
            return nextPathID;
        }

        /// <summary>
        /// The other ID of the pair, used to restamp what a query touched so that it no longer
        /// reads as visited.
        /// </summary>
        public static uint GetPathIDPartner(uint pathID)
        {
            return pathID ^ 1;
        }
    }
}
