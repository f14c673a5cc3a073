using TestApp.simpleFramework;

namespace TestApp.simulation.dynamics.constraint.frictionconstraint {
    //a constraint on a pair of bodies, that applies the configuration of their DOFs
    //  to a Configuration Target, like a motor or limit
    public class FrictionConstraint_Null : FrictionConstraint { //(for a motor or a friction limit, or whatever)

        //--public methods--
        //constructor
        public FrictionConstraint_Null() {
        }

        //solver functions
        public void PreSolve() {
        }

        /// <summary>
        /// Every step is a no-op, so this can be placed where a friction constraint is required but
        /// none is wanted.
        /// </summary>
        public void Solve() {
        }
		
        public void CalculateTargetState() {
        }

        public void UpdateController() {
        }

        //--debug draw--
        public void Draw( SimpleRenderer rend ) {

        }

    }
}
