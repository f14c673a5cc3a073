using TestApp.math;
using TestApp.simulation.dynamics.body;

namespace TestApp.simulation.collision.queryresults {
    //result of a closest point query against a body
    public class QueryResult_Point {

        //--private members--
        private vec2 pos_world;
        private Body bod;
        private bool isVert;

        //--public methods--
        //constructor
        public QueryResult_Point( Body b, double x, double y, bool isV ) {
            pos_world = new vec2( x, y );
            bod = b;
            isVert = isV;
        }

        //getters
        public vec2 GetWorldspacePos() {
            return pos_world;
        }

        public Body GetBody() {
            return bod;
        }

        public bool IsVertex() {
            return isVert;
        }
    }
}
