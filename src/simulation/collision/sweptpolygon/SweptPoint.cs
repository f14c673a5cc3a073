/*
 * Holds one vertex of a swept polygon: a local position, the two points p0 and p1 given at
 * construction, and an AABB that starts as the zero box. The body and the prev/next neighbours
 * stay null until SetBodyAndLinkToNeighbors is called, so their getters return null before that.
 */
using TestApp.math;
using TestApp.simulation.collision.aabb;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.dof;

namespace TestApp.simulation.collision.sweptpolygon
{
    public class SweptPoint
    {
        Body body;
        SweptPoint prev;
        SweptPoint next;

        vec2 localpos;


        vec2 p0;
        vec2 p1;
        AABB sweptbox;

        public SweptPoint(vec2 loc, vec2 pA, vec2 pB)
        {
            body = null;
            prev  = null;
            next = null;

            localpos = loc;

            p0 = pA;
            p1 = pB;

            sweptbox = new AABB(0, 0, 0, 0);
        }


        //link to siblings, and SweptPolygon to Body.
        public void SetBodyAndLinkToNeighbors(Body bod, SweptPoint p, SweptPoint n )
        {
            body = bod;
            prev = p;
            next = n;
        }


        public Body GetBody() { return body; }


        public SweptPoint GetPrevPoint() { return prev; }
        public SweptPoint GetNextPoint() { return next; }

        public vec2 GetLocalPos() { return localpos; }
        public vec2 GetP0() { return p0; }
        public vec2 GetP1() { return p1; }

        public AABB GetAABB() { return sweptbox; }
    }
}
