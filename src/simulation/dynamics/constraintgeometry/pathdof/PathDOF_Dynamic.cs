/*
 * A single path coordinate with inverse mass w, kept wrapped onto the path by the geometry on
 * every change. Project moves it against the given correction scaled by w and adds the same step
 * to movement. Movement is not wrapped and keeps growing until ResetMovement.
 */
using TestApp.simulation.dynamics.constraintgeometry.pathsegment;

namespace TestApp.simulation.dynamics.constraintgeometry.pathdof
{
	public class PathDOF_Dynamic : PathDOF
	{
		private ConstraintGeometry geom;
		private double state;
		private double movement;
		private double w;
		
		public PathDOF_Dynamic(ConstraintGeometry path, double initial_state, double inv_mass)
		{
            geom = path;
            
            state = geom.ConvertRawDistanceToDistanceAlongPath_AlwaysWrap(initial_state);
            
            movement = 0;
            
            w = inv_mass;
		}
		
        public double GetState()
        {
            return state;
        }
        
		public double GetMovement()
		{
			return movement;
		}
        
        public void ResetMovement()
        {
            movement = 0;
        }
        
        
        
        /// <summary>
        /// The gradient of the state with respect to itself is 1, so w times 1 squared is just w.
        /// </summary>
        public double CalcSumOfScaledSquaredGradientLengths()
        {
            return w;
        }
        
        
        
        /// <summary>
        /// For example, w = 0.5 and d = 2 give a step of -1: state moves back 1 and is rewrapped,
        /// and movement drops by 1.
        /// </summary>
        public void Project(double d)
        {
            double d_ = d * w * (-1);
            
            state = geom.ConvertRawDistanceToDistanceAlongPath_AlwaysWrap( state + d_ );
            
            movement += d_;
        }
	}
}
