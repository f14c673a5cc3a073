/*
 * Drives a circular stick body as a test character by adding transient motor constraints each tick
 * for every collision point found within max_normal_dist. For each point, one directed distance
 * measured along the point-to-body direction is motored toward rest_normal_dist. A second one,
 * along the perpendicular of that direction, is motored toward a sideways target set by the arrow
 * keys. Holding B lowers the rest distance, and Draw shows the body, the rest radius and the query
 * radius.
 */
using System;
using System.Collections.Generic;

using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation;
using TestApp.simulation.collision;
using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.collision.queryresults;
using TestApp.simulation.dynamics;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.dof;

namespace TestApp.temp {

    public class TestCharacterControllerA : TestCharacterController {

        private Body bod;
        private double core_radius;
        private double max_normal_dist;
        private double rest_normal_dist;
        private double motorlimit_pos;
        private double motorlimit_neg;

        public TestCharacterControllerA( Metaphysics sim, vec2 pos, double r ) {
            core_radius = r;
            // Points up to 64 away are queried, and the rest distance defaults to 60% of that,
            // 38.4.
            max_normal_dist = 64.0;
            rest_normal_dist = max_normal_dist * 0.6;
            motorlimit_pos = 0.5;
            motorlimit_neg = 0.0;

            List<vec2> verts = new List<vec2>();

            // The polygon starts with no vertices; its shape comes only from the added circle of
            // radius r.
            CollisionPolygon col_poly = new CollisionPolygon( verts, 0.0 );
            col_poly.AddCircle( new vec2( 0.0, 0.0 ), r );

            bod = sim.MakeAndAddDynamicStickBody( 100.0, col_poly, pos.x, pos.y, 1.0, false );
        }

        public void Tick( Metaphysics sim, SimpleInput input ) {

            CollisionSystem col = sim.GetCollisionSystem();
            DynamicsSystem dyn = sim.GetDynamicsSystem();
            DOF bod_dof = bod.GetDOF();

            //build a target ornientation for self
            vec2 self_pos = bod_dof.GetPos();

            // The body's own collision group is passed to the closest-point query.
            uint self_col_group = bod.GetCollisionShape().GetCollisionGroup();

            double p_xj = self_pos.x;
            double p_yj = self_pos.y;

            // Holding B sets the rest distance to 30% of max, 19.2. Because it is recomputed every
            // tick, releasing B restores 38.4.
            if ( input.IsKeyDown( System.Windows.Forms.Keys.B ) ) { //B
                rest_normal_dist = max_normal_dist * 0.3;
            }
            else {
                rest_normal_dist = max_normal_dist * 0.6;
            }

            //normal constraint
            List<QueryResult_Point> close_verts_norm = col.ClosestPointQuery_List( self_col_group, p_xj, p_yj, max_normal_dist );

            for ( int i = 0; i < close_verts_norm.Count; i++ ) {
                QueryResult_Point res = close_verts_norm[i];

                Body o_bod = res.GetBody();
                DOF o_dof = o_bod.GetDOF();

                vec2 p_o = res.GetWorldspacePos();
                // Unit direction from the found point to the body's center; the normal distance is
                // measured along it.
                vec2 n = p_o.To( self_pos );
                n.Normalize();

                //case A
                vec2 my_attach_pos = bod_dof.TransformPosition_BoneToSolver( 0.0, 0.0 );
                vec2 o_attach_pos = o_dof.GlobalToLocal( p_o.x, p_o.y );
                vec2 o_attach_n = o_dof.RotToLocal( n.x, n.y );
                ConfigurationOfDOF_Distance_Directed config_normaldist_a = new ConfigurationOfDOF_Distance_Directed( bod_dof, o_dof,
                    my_attach_pos.x, my_attach_pos.y, o_attach_pos.x, o_attach_pos.y, o_attach_n.x, o_attach_n.y );

                double normaldist_a = config_normaldist_a.CalcCurrentState();

                // The target moves only 5% of the way to the rest distance per tick; for example,
                // a current distance of 30 with rest 38.4 gives a target of 30.42.
                double delta_normaldist_a = rest_normal_dist - normaldist_a;
                delta_normaldist_a *= 0.05;
                double normaldist_target_a = normaldist_a + delta_normaldist_a;

                // No normal motor is added when the body is at or beyond the rest distance, only
                // when it is closer.
                if ( delta_normaldist_a > 0 ) {
                    Constraint_PairDOF_Motor joiner_a = new Constraint_PairDOF_Motor( config_normaldist_a, normaldist_target_a, motorlimit_neg, motorlimit_pos );
                    // Transient constraints are rebuilt every tick from fresh query results.
                    dyn.AddTransientConstraint( joiner_a );
                }
            }

            //tangent constraint
            for ( int i = 0; i < close_verts_norm.Count; i++ ) {
                QueryResult_Point res = close_verts_norm[i];

                Body o_bod = res.GetBody();
                DOF o_dof = o_bod.GetDOF();

                vec2 p_o = res.GetWorldspacePos();
                vec2 n_a = p_o.To( self_pos );
                n_a.Normalize();

                // The tangent direction is the perpendicular of the point-to-body direction, so
                // sideways motion is measured along the surface.
                vec2 n = n_a.Perp();

                //case A
                vec2 my_attach_pos = bod_dof.TransformPosition_BoneToSolver( 0.0, 0.0 );
                vec2 o_attach_pos = o_dof.GlobalToLocal( p_o.x, p_o.y );
                vec2 o_attach_n = o_dof.RotToLocal( n.x, n.y );
                ConfigurationOfDOF_Distance_Directed config_tandist_a = new ConfigurationOfDOF_Distance_Directed( bod_dof, o_dof,
                    my_attach_pos.x, my_attach_pos.y, o_attach_pos.x, o_attach_pos.y, o_attach_n.x, o_attach_n.y );

                //get from input
                double tandist = 0.0;
                double max_tandist = 3.0;
                double max_asin_manip = 0.07;

                // Left takes precedence over right. With neither key held the target stays 0, and
                // a motor is still added.
                if ( input.IsKeyDown( SimpleInput.VK_LEFT ) ) { //left
                    tandist -= max_tandist;
                }
                else if ( input.IsKeyDown( SimpleInput.VK_RIGHT ) ) { //right
                    tandist += max_tandist;
                }

                // Unlike the normal motor, this one is added for every found point, with symmetric
                // limits of -0.07 and 0.07.
                Constraint_PairDOF_Motor joiner_cw_a = new Constraint_PairDOF_Motor( config_tandist_a, tandist, -max_asin_manip, max_asin_manip );
                dyn.AddTransientConstraint( joiner_cw_a );
            }
        }

        public void Draw(SimpleRenderer rend) {
            vec2 p = bod.GetDOF().GetPos();

            // The three style calls differ only in their last value (1.0, 0.3 and 0.1) for the
            // body, the rest radius and the query radius.
            rend.SetStyle( 1.0, 0, 0, 0, 1.0 );
            rend.DrawCross( p.x, p.y, 2.0 );
            rend.DrawCircle( p.x, p.y, core_radius );

            rend.SetStyle( 1.0, 0, 0, 0, 0.3 );
            rend.DrawCircle( p.x, p.y, rest_normal_dist );

            rend.SetStyle( 1.0, 0, 0, 0, 0.1 );
            rend.DrawCircle( p.x, p.y, max_normal_dist );
        }
    }
}
