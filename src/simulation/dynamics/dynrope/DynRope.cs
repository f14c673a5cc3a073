using System;
using System.Collections.Generic;

// project-specific includes
using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation.collision;
using TestApp.simulation.collision.aabb;
using TestApp.simulation.collision.sweptpolygon;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.dynamics.constraint.configurationtarget;
using TestApp.simulation.dynamics.constraint.configurationtarget.region1d;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.dynrope.dynropenode;

namespace TestApp.simulation.dynamics.dynrope {
    /// <summary>
    /// Rope between two end nodes on separate DOFs, wrapping around shape vertices by inserting
    /// internal nodes and unwrapping by removing them, all held to a maximum total length.
    /// </summary>
    public class DynRope {
        public int UID;

        // constituent nodes, in order
        private List<DynRopeNode> nodeList;

        // top-level constituents
        private DynRopeNode_End firstNode;
        private DynRopeNode_End lastNode;

        // internal constraint
        private DynRopeConstraint con;

        // reference to collision system for rope self-collision detection
        private CollisionSystem colsys;

        #region CTOR / INIT / SETUP

        /// <summary>
        /// Starts as a straight two-node rope; internal nodes appear only when CollideRope finds
        /// wrap events.
        /// </summary>
        public DynRope(DOF dof0, vec2 local0, DOF dof1, vec2 local1, double len) {
            UID = -1;
            colsys = null;

            // init constituents
            firstNode = new DynRopeNode_End(dof0, local0, 0.0);
            lastNode = new DynRopeNode_End(dof1, local1, 0.0);
            nodeList = new List<DynRopeNode>();
            nodeList.Add(firstNode);
            nodeList.Add(lastNode);

            // init internal constraint
            Region1D_Linear_Max region = new Region1D_Linear_Max(len);
            // Region1D_Linear_Max limits length only from above, so the rope can go slack but
            // never stretch past len.
            ConfigurationTarget_Limit target = new ConfigurationTarget_Limit(region);
            // The constraint shares this nodeList, so the node inserts and removals done during
            // collision are seen by later Solve calls.
            con = new DynRopeConstraint(target, nodeList);
        }

        public void SetUID(int n) {
            UID = n;
        }

        /// <summary>
        /// The collision system is stored before the scan because CacheEarliestSegCollision queries
        /// colsys, which is null until this is called.
        /// </summary>
        public void CollideRope(CollisionSystem cs) {
            colsys = cs;
            CollideRope_Private();
        }

        /// <summary>
        /// Only the end nodes are updated here; internal nodes are not touched by this call.
        /// </summary>
        public void UpdateSweptPoints() {
            firstNode.UpdateSweptPos();
            lastNode.UpdateSweptPos();
        }

        #endregion

        public void Solve() { con.Solve(nodeList); }

        public void Draw(SimpleRenderer rend, bool isDrawDebug) {
            rend.SetStyle(0.0, 0, 0, 0, 1.0);
            con.Draw(rend);

            if (isDrawDebug) {
                // highlight first and last segments
                rend.SetStyle(0.0, 0, 0, 255, 1.0);
                vec2 p0 = firstNode.GetP0();
                vec2 p1 = firstNode.GetP1();
                vec2 p2 = lastNode.GetP0();
                vec2 p3 = lastNode.GetP1();
                rend.DrawLine(p0.x, p0.y, p1.x, p1.y);
                rend.DrawLine(p2.x, p2.y, p3.x, p3.y);

                // show AABB's
                firstNode.GetSweptAABB().Draw(rend);
                lastNode.GetSweptAABB().Draw(rend);
            }
        }

        #region Rope Node Maintenance

        private void InsertNode(int i, DOF dof, SweptPoint vert, double sign) {
            DynRopeNode_Internal node = new DynRopeNode_Internal(dof, vert, sign);
            nodeList.Insert(i, node);
        }

        private void RemoveNode(int i) { nodeList.RemoveAt(i); }

        #endregion

        #region Collision

        /// <summary>
        /// Sweeps the rope through the normalized step time [0,1], applying wrap and unwrap events
        /// one at a time in time order so each event is tested against the rope shape left by the
        /// earlier ones.
        /// </summary>
        private void CollideRope_Private() {
            // init RECUR event scan
            double prevTime = 0.0;
            List<DynRopeEventRecord> eventCache = new List<DynRopeEventRecord>();
            InitEventCache(eventCache, prevTime);

            // init debug max iteration limit
            double iters = 0.0;
            // Caps how many events one step may apply; on reaching it the scan stops and the rope
            // keeps whatever nodes it has at that point.
            uint maxIters = 100;

            // init vars to test-end-condition thru-lifetime
            double eps = GeomHelper.HACKY_FLOAT_EPSILON;

            // recursive insertion/deletion split/merge event scan
            while (prevTime < 1.0 + eps) {
                ++iters;
                if (iters > maxIters) {
                    Console.WriteLine("WARNING! Rope.CollideRope_Private() ITERATION LIMIT REACHED!!");
                    return;
                }

                // hunt down the NEXT events
                double next_N = 2.0;
                int nodeI = -1;
                for (int i = 0; i < eventCache.Count; ++i) {
                    if (eventCache[i].time_N < next_N) {
                        next_N = eventCache[i].time_N;
                        nodeI = i;
                    }
                }

                double next_S = 2.0;
                int segI = -1;
                for (int i = 0; i < eventCache.Count; ++i) {
                    if (eventCache[i].time_S < next_S) {
                        next_S = eventCache[i].time_S;
                        segI = i;
                    }
                }

                // end condition: if we're done, break out
                if (nodeI == -1 && segI == -1)
                    break;

                // execute the NEXT event!
                if (next_N < next_S && nodeI != -1) {
                    prevTime = next_N;
                    // The cache is indexed in step with nodeList, so every node insert or removal
                    // is paired with a cache insert or removal at the same index.
                    RemoveNode(nodeI);
                    eventCache.RemoveAt(nodeI);
                    // Removing node nodeI merges two segments into one starting at nodeI-1, so
                    // both neighbours' unwrap times and the merged segment's wrap time must be
                    // recomputed from prevTime.
                    CacheEarliestNodeUnCollision(eventCache, nodeI - 1, prevTime);
                    CacheEarliestNodeUnCollision(eventCache, nodeI, prevTime);
                    CacheEarliestSegCollision(eventCache, nodeI - 1, prevTime);
                }
                else if (segI != -1) {
                    prevTime = next_S;
                    // A wrap on segment segI inserts the hit vertex as a new node between segI and
                    // segI+1, splitting that segment in two.
                    InsertNode(segI + 1, eventCache[segI].dof, eventCache[segI].vert, eventCache[segI].sign_S);
                    DynRopeEventRecord newRecord = new DynRopeEventRecord();
                    eventCache.Insert(segI + 1, newRecord);
                    // The new node and both of its neighbours change shape, so their unwrap times
                    // are refreshed along with the two new segments.
                    CacheEarliestNodeUnCollision(eventCache, segI, prevTime);
                    CacheEarliestNodeUnCollision(eventCache, segI + 1, prevTime);
                    CacheEarliestNodeUnCollision(eventCache, segI + 2, prevTime);
                    CacheEarliestSegCollision(eventCache, segI, prevTime);
                    CacheEarliestSegCollision(eventCache, segI + 1, prevTime);
                }
            }
        }

        /// <summary>
        /// Cache entry i holds the unwrap time of node i and the wrap time of the segment from node
        /// i to node i+1.
        /// </summary>
        private void InitEventCache(List<DynRopeEventRecord> cache, double startT) {
            for (int i = 0; i < nodeList.Count; ++i)
                cache.Add(new DynRopeEventRecord());

            // End nodes are skipped because they can never unwrap.
            for (int i = 1; i < nodeList.Count - 1; ++i)
                CacheEarliestNodeUnCollision(cache, i, startT);

            for (int i = 0; i < nodeList.Count - 1; ++i)
                CacheEarliestSegCollision(cache, i, startT);
        }

        /// <summary>
        /// Finds the earliest time after startT at which internal node nodeI should leave the
        /// vertex it wraps, tested in a frame that moves with that vertex.
        /// </summary>
        private void CacheEarliestNodeUnCollision(List<DynRopeEventRecord> cache, int nodeI, double startT) {
            // init to impossible invalid value
            cache[nodeI].time_N = 2.0;

            // return if node is invalid -- end nodes - these guys are NOT dummies, but CANNOT un-collide
            if (nodeI == 0 || nodeI == nodeList.Count - 1)
                return;

            // init prev/next nodes
            DynRopeNode node_P = nodeList[nodeI - 1];
            DynRopeNode node_N = nodeList[nodeI + 1];

            // init cast to internal node type
            DynRopeNode_Internal node = (DynRopeNode_Internal)nodeList[nodeI];

            // init static pt
            vec2 a0 = node.GetP0();
            // a is the wrapped vertex's motion over the step; subtracting it from every other
            // motion makes the vertex fixed in this frame.
            vec2 a = node.GetP0().To(node.GetP1());

            // init moving segment
            vec2 b0 = node_P.GetP0();
            vec2 b1 = node_N.GetP0();
            vec2 db = node_P.GetP0().To(node_P.GetP1()).Minus(a);
            vec2 db_N = node_N.GetP0().To(node_N.GetP1()).Minus(a);

            // init moving belt seg
            SweptPoint belt = node.GetVert();
            SweptPoint belt_prev = belt.GetPrevPoint();
            vec2 p = belt_prev.GetP0();
            vec2 dp = belt_prev.GetP0().To(belt_prev.GetP1()).Minus(a);
            SweptPoint belt_next = belt.GetNextPoint();
            vec2 q = belt_next.GetP0();
            vec2 dq = belt_next.GetP0().To(belt_next.GetP1()).Minus(a);

            // perform swept collision testing
            GeomHelper.SweepTestResults info = new GeomHelper.SweepTestResults();
            // The -1.0 side argument is the opposite of the 1.0 passed by the wrap test, so this
            // checks the segment crossing back over the vertex.
            bool result = GeomHelper.CalculateFirstIntersection_StaticPointSweptLine(info, startT, -1.0, b0, db, b1, db_N, a0, p, dp, q, dq);
            if (result)
                cache[nodeI].time_N = info.t;
        }

        /// <summary>
        /// Finds the earliest time after startT at which the segment from node segI to node segI+1
        /// sweeps into some vertex, and caches that vertex and the wrap side.
        /// </summary>
        private void CacheEarliestSegCollision(List<DynRopeEventRecord> cache, int segI, double startT) {
            // return if node is invalid
            if (segI == nodeList.Count - 1)
                return;

            // init static seg
            DynRopeNode node_P = nodeList[segI];
            DynRopeNode node_N = nodeList[segI + 1];
            vec2 b0 = node_P.GetP0();
            vec2 b1 = node_N.GetP0();
            vec2 db = node_P.GetP0().To(node_P.GetP1());
            vec2 db_N = node_N.GetP0().To(node_N.GetP1());

            // unify the AABB's of the adjacent nodes to get a combined swept AABB
            AABB aabb_P = node_P.GetSweptAABB();
            AABB aabb_N = node_N.GetSweptAABB();
            // The union of the two end nodes' swept boxes bounds the whole segment over the step,
            // so the broad-phase query cannot miss a vertex the segment could reach.
            AABB combinedSegSweptAABB = new AABB(Math.Min(aabb_P.xmin, aabb_N.xmin), Math.Min(aabb_P.ymin, aabb_N.ymin), Math.Max(aabb_P.xmax, aabb_N.xmax), Math.Max(aabb_P.ymax, aabb_N.ymax));

            // query for nearby moving belt seg
            List<SweptPoint> possibleSegs = colsys.QuerySweptPoints(combinedSegSweptAABB);

            // init cached event info
            cache[segI].time_S = 2.0;
            cache[segI].sign_S = 0.0;
            cache[segI].dof = null;
            cache[segI].vert = null;

            // init collision info
            GeomHelper.SweepTestResults info = new GeomHelper.SweepTestResults();

            // perform detailed swept collision testing
            for (int k = 0; k < possibleSegs.Count; ++k) {
                // get N, which will be validated in the following lines
                SweptPoint N = possibleSegs[k];

                // ensure candidate A-point is not owned by this segment, including our own top-level stuff!
                Body body_N = N.GetBody();
                int dofUID_N = body_N.GetDOF().GetUID();
                // Vertices on the bodies the rope is attached to are never wrapped.
                if (dofUID_N == firstNode.GetDOF().GetUID())
                    continue;
                if (dofUID_N == lastNode.GetDOF().GetUID())
                    continue;

                // ensure candidate A-point is not owned by either of these segments as a vert!
                if (N == nodeList[segI].GetVert())
                    continue;
                if (N == nodeList[segI + 1].GetVert())
                    continue;

                // ensure candidate A-point's AABB at least *PARTICIPATES* in our overall combined swept AABB
                AABB N_aabb = N.GetAABB();
                bool c = combinedSegSweptAABB.TestAABB(N_aabb);
                if (c == false)
                    continue;

                // init candidate params
                vec2 a0 = N.GetP0();
                vec2 da = N.GetP0().To(N.GetP1());
                SweptPoint belt = N.GetPrevPoint();
                vec2 p = belt.GetP0();
                // Every motion is made relative to candidate vertex N's motion da, so N is static
                // in the test frame.
                vec2 dp = belt.GetP0().To(belt.GetP1()).Minus(da);
                SweptPoint belt_next = N.GetNextPoint();
                vec2 q = belt_next.GetP0();
                vec2 dq = belt_next.GetP0().To(belt_next.GetP1()).Minus(da);

                // in the local recursion frame, test for the first collision resulting from candidate A-point
                bool result = GeomHelper.CalculateFirstIntersection_StaticPointSweptLine(info, startT, 1.0, b0, db.Minus(da), b1, db_N.Minus(da), a0, p, dp, q, dq);

                // for a mergable collision..
                if (result == true) {
                    // also ensuring it's closest to us!
                    if (info.t < cache[segI].time_S) {
                        cache[segI].time_S = info.t;
                        cache[segI].sign_S = info.s;
                        cache[segI].vert = N;
                        cache[segI].dof = body_N.GetDOF();
                    }
                }
            }
        }

        #endregion
    }
}
