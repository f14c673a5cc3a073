using System.Collections.Generic;

using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation.regioning.traversal;
using TestApp.simulation.collision;
using TestApp.simulation.collision.aabb;
using TestApp.simulation.collision.geometryfeature;
using TestApp.simulation.regioning.regionstruct;
using TestApp.simulation.geomtools;

namespace TestApp.simulation.regioning.search
{
    /// <summary>
    /// A regioning traversal that finds bodies whose bounding boxes a segment crosses. Each query
    /// takes a fresh path ID and stamps it on every body and proxy it checks, so each is accepted
    /// at most once. RunCheckRoutine accepts occupied and proxy marks outright, and tests ghosts
    /// against the segment only beyond the registry's algorithm stop. ExpandContent pushes ghosts
    /// down to child radix slots. Terminate stamps every body, proxy and ghost in the registry with
    /// the partner of this query's path ID.
    /// </summary>
    public class LinesegQuery : RegioningTraversal
    {
        double p0x, p0y;
        double p1x, p1y;
        double thickness;
        GeometryFeature closestFeature;
        bool closestFeatureCalculated;

        double closestFeatureT;
        double closestFeatureS;

        /// <summary>
        /// Issued once per query, so visit stamps from another query do not count as visited here.
        /// </summary>
        uint pathID;

        public LinesegQuery(double _p0x, double _p0y, double _p1x, double _p1y, double _thickness)
        {
            p0x = _p0x;
            p0y = _p0y;
            p1x = _p1x;
            p1y = _p1y;
            thickness = _thickness;
            closestFeature = null;
            closestFeatureCalculated = false;
            pathID = RegioningHelper.GetNewPathID();
        }

        public double GetT()
        {
            return closestFeatureT;
        }
        public double GetS()
        {
            return closestFeatureS;
        }
        public GeometryFeature GetClosestFeature()
        {
            return closestFeature;
        }

        //Begin RegioningTraversal interface implementation
        public override bool RunCheckRoutine(RegistrationRecord registry, RegistrationMark mark)
        {
            // Marks are handled in order: an occupier, then a proxy, then ghosts, but ghosts only
            // above the algorithm stop; any other mark is rejected.
            uint radix = mark.GetRadix();
            if (mark.IsOccupied())
            {
                CollisionBody body = mark.GetOccupier();
                // Occupied marks are accepted without an AABB test; the path ID only prevents
                // accepting the same body twice.
                if (body.HasRegioningPathID(pathID))
                {
                    return false;
                }
                body.MarkRegioningPathID(pathID);
                return true;
            }
            else if (mark.isProxy)
            {
                Proxy proxy = mark.GetProxyRef();
                if (proxy.HasRegioningPathID(pathID))
                {
                    return false;
                }
                proxy.MarkRegioningPathID(pathID);
                return true;
            }
            else if (radix > registry.GetAlgorithmStop())
            {
                // Each ghost is stamped before its box is tested, so a miss is not retested
                // through another mark. On the first hit the method returns, and ghosts after it
                // stay unstamped for this call.
                List<CollisionBody> bodyList = mark.GetGhostList();
                for (int i = 0; i < bodyList.Count; ++i)
                {
                    CollisionBody body = bodyList[i];
                    if (body.HasRegioningPathID(pathID))
                    {
                        continue;
                    }
                    body.MarkRegioningPathID(pathID);

                    AABB aabb = body.GetAABB();
                    bool result = aabb.IntersectSegment(p0x, p0y, p1x, p1y);
                    if (result)
                    {
                        return true;
                    }
                    //depth before breadth flavour would turn this this into return false;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Walks every mark in the registry, including ghosts below the algorithm stop that
        /// RunCheckRoutine never tested.
        /// </summary>
        public override void Terminate(RegistrationRecord registry)
        {
            for (int i = 0; i < registry.GetNumMarks(); ++i)
            {
                RegistrationMark mark = registry.Get(i);
                if (mark.IsOccupied())
                {
                    mark.GetOccupier().MarkRegioningPathID(RegioningHelper.GetPathIDPartner(pathID));
                }
                else if (mark.isProxy)
                {
                    mark.GetProxyRef().MarkRegioningPathID(RegioningHelper.GetPathIDPartner(pathID));
                }
                else
                {
                    for (int j = 0; j < mark.GetNumGhosts(); ++j)
                    {
                        mark.GetGhost(j).MarkRegioningPathID(RegioningHelper.GetPathIDPartner(pathID));
                    }
                }
            }
        }

        /// <summary>
        /// radix &lt;&lt; 2 gives the child slot; for example, radix 5 becomes 20. An occupied mark
        /// also forces its child as the focus, so the traversal continues there.
        /// </summary>
        public override void ExpandContent(RegistrationRecord registry, RegistrationMark mark)
        {
            uint radix = mark.GetRadix();

            if (radix > registry.GetAlgorithmStop() && !mark.IsOccupied())
            {
                List<CollisionBody> ghosts = mark.GetGhostList();
                for (int i = 0; i < ghosts.Count; ++i)
                {
                    CollisionBody colbod = ghosts[i];
                    registry.AddGhost(colbod, radix << 2);
                }
            }
            else if (mark.IsOccupied())
            {
                CollisionBody ghost = mark.GetOccupier();
                registry.AddGhost(ghost, radix << 2);
                registry.ForceSetFocusChild(radix << 2);
            }

        }
        //End RegioningTraversal interface implementation
    }
}
