/*
 * Holds a rope, spanning a list of nodes, to a configuration target, doing one projection per
 * Solve call. Solve rebuilds the rope configuration from the nodes' current DOFs and global attach
 * pins and evaluates it. It asks the target for the violation c and, when c is nonzero, projects
 * both the target and the configuration with the same Lagrange multiplier.
 */
using System.Collections.Generic;

using TestApp.math;
using TestApp.simpleFramework;


using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.dynrope.dynropenode;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.constraint.configurationtarget;



namespace TestApp.simulation.dynamics.dynrope {
	public class DynRopeConstraint {
        ConfigurationTarget limit;
        DynRopeConfigurationOfDOF cod;

		public DynRopeConstraint( ConfigurationTarget lim, List<DynRopeNode> nodeList ) {
            this.limit = lim;

            this.cod = BuildRopeConfiguration( nodeList );
		}

        /// <summary>
        /// For each node in list order, collects its DOF, its bone-space attach offset and that
        /// offset's global position, into three parallel lists sharing indices.
        /// </summary>
        DynRopeConfigurationOfDOF BuildRopeConfiguration( List<DynRopeNode> nodeList ) {

            List<DOF> doflist = new List<DOF>();
            List<vec2> o_refpin_boneoffsets = new List<vec2>(); // this contains offsets of the node ref pins (in bonespace)
            List<vec2> o_refpin_posList = new List<vec2>(); // this contains the current global positions of the node ref pins

            for( int i=0; i<nodeList.Count; i++ ) {

                DynRopeNode ns = nodeList[i];
                DOF d = ns.GetDOF();

                vec2 boneRelativeRefPin = ns.GetAttachPos();
                vec2 globalRefPin = d.LocalToGlobal_Solver( boneRelativeRefPin.x, boneRelativeRefPin.y );

                doflist.Add( d );
                o_refpin_boneoffsets.Add( boneRelativeRefPin );
                o_refpin_posList.Add( globalRefPin );
            }
                
            DynRopeConfigurationOfDOF cod = new DynRopeConfigurationOfDOF( doflist, o_refpin_boneoffsets, o_refpin_posList );

            return cod;
        }

        public void Solve( List<DynRopeNode> nodeList ) {

            // Rebuilt on every call because the node DOFs move between solves; the configuration
            // built in the constructor is replaced.
            this.cod = BuildRopeConfiguration( nodeList );

            // calc c, we can step Lagrangian with c in this time step
            double cur = cod.CalcCurrentStateAndBuildGradients();            

            double c = limit.CalcC( cur );

            // Only an exact zero skips; any nonzero violation, however small, is projected.
            if( c ==  0.0 ) {
                return;
            }

            double eps = 0.0000001; // a small number to avoid divide-by-0
            // eps keeps kinv finite when both gradient sums are zero; in that case kinv becomes
            // 1e7.
            double kinv = 1.0 / ( limit.CalcSumOfScaledSquaredGradientLengths() + cod.CalcSumOfScaledSquaredGradientLengths() + eps );

            double stiffness = 1.0; // NOTE: increasing this makes rope rigidity worse
            // Example: c=0.5 with gradient sums totalling 2 gives kinv≈0.5 and lambda≈−0.25,
            // applied to both sides.
            double lambda = -c * stiffness * kinv;
            
            limit.Project( lambda );
            cod.Project( lambda );
        }


        public void Draw( SimpleRenderer rend ) {

            // The target draws using the configuration, so the configuration must already exist,
            // which the constructor ensures.
            limit.Draw( rend, cod );
            cod.Draw( rend );
        }
	}
}
