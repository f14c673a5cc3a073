using System;

using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation.collision.geometryfeature;
using TestApp.simulation.dynamics.dof;

namespace TestApp.simulation.dynamics.constraint.configurationofdof {

    /// <summary>
    /// Distance configurations can first test the feature Voronoi regions, then build gradients
    /// from the normal cached during that test.
    /// </summary>
    public abstract class ConfigurationOfDOF_Distance_Base : ConfigurationOfDOF_Pair_Base {

        public abstract bool IsInVRsAndCacheInfo( GeometryFeature f1, GeometryFeature f2 );
        public abstract double CalcCurrentStateAndBuildGradients_Cached();
        public abstract double CalcCurrentState_Solver();

        public ConfigurationOfDOF_Distance_Base( DOF b1, DOF b2, double r1x, double r1y, double r2x, double r2y ) :
            base( b1, b2, r1x, r1y, r2x, r2y ) {
        }
    }

    //the distance between two attachment points, which are defined in "world space" when the system is at the configuration where that distance is 0
    //  NOTE: 'undirected' means connect the points, for the negative current distance to mean exactly the same thing as the positive one, therefore n direction changes based on where (sides of the center line) the points are
    //       this means the constraint is kinda inefficient because it's a function of fabs( x ) and the derivative changes based on the sign of x
    //       (If you want to have a continuous function, you can't have two different sides of the center line mean the same relative thing!!: ->  (both of them can't be "up" in different cases!)
    public class ConfigurationOfDOF_Distance_Undirected : ConfigurationOfDOF_Distance_Base {

        //--private members--
        //saving this from the vert vs. vert cache precalc, so we don't have to recompute the same thing twice if we know the features are VRs first
        private vec2 n_cached;

        //--public methods--
        //constructor
        public ConfigurationOfDOF_Distance_Undirected( DOF b1, DOF b2, double r1x, double r1y, double r2x, double r2y ) :
            base( b1, b2, r1x, r1y, r2x, r2y ) {

            n_cached = new vec2();
        }

        /// <summary>
        /// Returns true only if the separation direction lies in both features' Voronoi regions.
        /// The normal is cached only when both tests pass.
        /// </summary>
        public override bool IsInVRsAndCacheInfo( GeometryFeature feature1, GeometryFeature feature2 ) {
            vec2 p1 = dof1.LocalToGlobal_Solver( r1.x, r1.y );
            vec2 p2 = dof2.LocalToGlobal_Solver( r2.x, r2.y );

            vec2 n = p2.To( p1 );

            // Feature1 gets the reversed direction because n points from p2 toward p1, and each
            // side is tested facing the other, in its own bone space.
            vec2 n1 = dof1.RotateVector_WorldToBone_Solver( -n.x, -n.y );
            vec2 n2 = dof2.RotateVector_WorldToBone_Solver( n.x, n.y );

            bool isvr = feature1.IsInVR( n1 );
            if (!isvr) {
                return false;
            }
            
            isvr = feature2.IsInVR( n2 );
            if (!isvr) {
                return false;
            }

			// n is copied rather than referenced. CalcCurrentStateAndBuildGradients_Cached relies
			// on this value being the one from the most recent successful test.
			n_cached.Copy( n ); //save the info for CalcCurrentStateAndBuildGradients_Cached() to use

            return true;
        }

        /// <summary>
        /// This uses n_cached as is, so it is only meaningful right after IsInVRsAndCacheInfo
        /// returned true for this pair.
        /// </summary>
        public override double CalcCurrentStateAndBuildGradients_Cached() { //if we've already verified the VR, we can use this one down here in the solver at the last minute to do less building up of constraint info

            vec2 n = n_cached;
            double len = n.Len();

            // At zero distance there is no direction. Gradients are cleared so the solver applies
            // nothing, and the state reads 0.
            if (len == 0.0) { //shit
                Console.WriteLine( "ConfigurationOfDOF_Distance_Undirected.CalcCurrentStateAndBuildGradients_Cached() found a current 0-distance: " + len );

                proxy1.ClearGradients();
                proxy2.ClearGradients();

                return 0.0;
            }

            double nx = n.x / len;
            double ny = n.y / len;

            // Opposite normals for the two proxies make the gradient of |p1 - p2| symmetric. Its
            // sign flips as the points cross, because the distance is undirected.
            proxy1.BuildGradients_UndirectedDistance( nx, ny, r1.x, r1.y );
            proxy2.BuildGradients_UndirectedDistance( -nx, -ny, r2.x, r2.y );

            //return the absolute distance between the two points
            return len;
        }

        /// <summary>
        /// Reads solver-space positions without touching proxy gradients, so it can run between
        /// other constraints' gradient builds.
        /// </summary>
        public override double CalcCurrentState_Solver() { //this is the same as CalcCurrentStateAndBuildGradients() but doesn't mess with any gradient info that might have been arbitrarily cached for other constraints

            vec2 p1 = dof1.LocalToGlobal_Solver( r1.x, r1.y );
            vec2 p2 = dof2.LocalToGlobal_Solver( r2.x, r2.y );

            vec2 n = p2.To( p1 );

            double len = n.Len();

            return len;
        }

        public override double CalcCurrentStateAndBuildGradients() { //same as above, but without that optimizing assumption about valid features and such

            vec2 p1 = dof1.LocalToGlobal_Solver( r1.x, r1.y );
            vec2 p2 = dof2.LocalToGlobal_Solver( r2.x, r2.y );

            vec2 n = p2.To( p1 );
            double len = n.Len();
            
            if (len == 0.0) { //shit
                Console.WriteLine( "ConfigurationOfDOF_Distance_Undirected.BuildGradients() found a current 0-distance: " + len );

                proxy1.ClearGradients();
                proxy2.ClearGradients();

                return 0.0;
            }
            
            n.Scale( 1.0 / len );
            
            proxy1.BuildGradients_UndirectedDistance( n.x, n.y, r1.x, r1.y );
            proxy2.BuildGradients_UndirectedDistance( -n.x, -n.y, r2.x, r2.y );

            //return the absolute distance between the two points
            return len;
        }

        /// <summary>
        /// Uses the non-solver transforms, so it reports the committed pose rather than the one
        /// being iterated.
        /// </summary>
        public override double CalcCurrentState() { //this is the same as CalcCurrentStateAndBuildGradients() but doesn't mess with any gradient info that might have been arbitrarily cached for other constraints
            
			vec2 p1 = dof1.LocalToGlobal( r1.x, r1.y );
            vec2 p2 = dof2.LocalToGlobal( r2.x, r2.y );

            vec2 n = p2.To( p1 );
            double len = n.Len();
            
            //return the absolute distance between the two points
            return len;
        }

        //--debug draw--
        public override void Draw( SimpleRenderer rend ) {
            
            vec2 o1 = dof1.GetPos();
            vec2 o2 = dof2.GetPos();

            vec2 p1 = dof1.LocalToGlobal( r1.x, r1.y );
            vec2 p2 = dof2.LocalToGlobal( r2.x, r2.y );

            //draw the line
            rend.DrawLine( p1.x, p1.y, p2.x, p2.y );

            base.Draw( rend );
        }

        /// <summary>
        /// The limit mark is placed at distance `limit` from p2 along the p2-to-p1 line. Its end
        /// ticks point against n, scaled by dir.
        /// </summary>
        public override void DrawLimit( SimpleRenderer rend, double limit, double dir ) {

            vec2 p1 = dof1.LocalToGlobal( r1.x, r1.y );
            vec2 p2 = dof2.LocalToGlobal( r2.x, r2.y );

            vec2 n = p2.To( p1 );
            n.Normalize();

            vec2 perp = n.Perp();

            double w = 3.0;
            double lil = dir * 2.0;

            vec2 pA = new vec2( p2.x + limit*n.x, p2.y + limit*n.y );
            vec2 pL = new vec2( pA.x - w*perp.x, pA.y - w*perp.y );
            vec2 pR = new vec2( pA.x + w*perp.x, pA.y + w*perp.y );

            rend.DrawLine( pL.x, pL.y, pR.x, pR.y );
            rend.DrawLine( pL.x, pL.y, pL.x - lil*n.x, pL.y - lil*n.y );
            rend.DrawLine( pR.x, pR.y, pR.x - lil*n.x, pR.y - lil*n.y );
        }
    }
}
