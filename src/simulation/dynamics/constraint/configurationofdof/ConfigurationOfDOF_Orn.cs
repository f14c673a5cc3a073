/*
 * Measures the orientation of the second DOF relative to the first, as o2 - o1 wrapped by
 * mathutils.WrapAngle_Pos, so constraints can act on it. The solver path also builds orientation
 * gradients on both proxies with opposite signs, +1 for the first and -1 for the second, matching
 * that difference. The plain path reads the orientations without touching any gradients.
 */
using System;

using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.dof;

namespace TestApp.simulation.dynamics.constraint.configurationofdof {

    //orientation difference between two DOFs
    public class ConfigurationOfDOF_Orn : ConfigurationOfDOF_Pair_Base {

        //--public methods--
        //constructor
        public ConfigurationOfDOF_Orn( DOF b1, DOF b2 ) : base( b1, b2, 0.0, 0.0, 0.0, 0.0 ) {

            // If neither DOF is a DOF_Stick, this only prints a warning, and the object is still
            // built.
            if (!( (b1 is DOF_Stick) || (b2 is DOF_Stick) )) {
                Console.WriteLine( "WARNING! someone's trying to make a ConfigurationOfDOF_Orn() between two DOFs with kinematic orientation!" );
            }
        }

        public override double CalcCurrentStateAndBuildGradients() {
            proxy1.BuildGradients_Orn( 1.0 );
            proxy2.BuildGradients_Orn( -1.0 );

            double o1 = dof1.GetOrn_Solver();
            double o2 = dof2.GetOrn_Solver();

            double delta = o2 - o1;
            delta = mathutils.WrapAngle_Pos( delta );

            return delta;
        }

        public override double CalcCurrentState() {
            double o1 = dof1.GetOrn();
            double o2 = dof2.GetOrn();

            double delta = o2 - o1;
            delta = mathutils.WrapAngle_Pos( delta );

            return delta;
        }

        //--debug draw--
        public override void Draw( SimpleRenderer rend ) {
        }

        public override void DrawLimit( SimpleRenderer rend, double limit, double dir ) {
        }
    }
}
