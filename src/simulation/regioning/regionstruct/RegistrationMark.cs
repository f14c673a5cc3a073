using System.Collections.Generic;

namespace TestApp.simulation.regioning.regionstruct
{
    /// <summary>
    /// One cell of the region tree, named by its radix. A mark is occupied by one body, holds a
    /// proxy, or else carries ghosts: bodies that cross the cell without being registered there.
    /// </summary>
    public class RegistrationMark
    {
        uint radix;
        CollisionBody occupier;
        Proxy proxyRef;
        List<CollisionBody> ghosts;

        public bool isProxy;

        public RegistrationMark(uint _radix, CollisionBody _occupier, Proxy _proxyRef)
        {
            radix = _radix;
            occupier = _occupier;
            proxyRef = _proxyRef;
            isProxy = (_proxyRef != null);
            ghosts = new List<CollisionBody>();
        }

        public uint GetRadix()
        {
            return radix;
        }
        public bool IsOccupied()
        {
            return occupier != null;
        }
        public CollisionBody GetOccupier()
        {
            return occupier;
        }
        public Proxy GetProxyRef()
        {
            return proxyRef;
        }
        public List<CollisionBody> GetGhostList()
        {
            return ghosts;
        }
        public int GetNumGhosts()
        {
            return ghosts.Count;
        }
        public CollisionBody GetGhost(int idx)
        {
            return ghosts[idx];
        }
    }
}
