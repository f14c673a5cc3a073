using TestApp.math;
using TestApp.simulation.collision;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.solver;

namespace TestApp.simulation.dynamics.constraint.frame
{
    public class AngularFreedom : Constraint_Base
    {
        DOF dof;
        double limit;

        public AngularFreedom(DOF d, double l)
            : base()
        {
            dof = d;
            limit = l;
        }

        //Begin Constraint interface implementation
        public override int GetDOFCount()
        {
            return 1;
        }
        public override double GetCoefOfRes()
        {
            return 0;
        }
        public override bool CacheConstants()
        {
            return false;
        }

        //maybe gives out of range exception for some idx
        public override DOF GetDOFbyIndex_Unsafe(int idx)
        {
            if (idx != 0)
            {
                throw new System.Exception("you goofed");
            }
            return dof;
        }
        /// <summary>
        /// The DOF counts as free only when its Jacobian map has zero linear part, which means it
        /// only rotates.
        /// </summary>
        public override void SortDOFs()
        {
            //dont calculate these if they are all zero? angle w/ an anchor still has low dof because the linear part of dof is put in a different manifold
            JMap jacMap0 = dof.GetJacMap_Unsafe();
            double dofLinMapX = jacMap0.linearMap.x;
            double dofLinMapY = jacMap0.linearMap.y;

            if (dofLinMapX == 0 && dofLinMapY == 0)
            {
                freeDOFs.Add(dof);
            }
            else
            {
                constDOFs.Add(dof);
            }
        }
        public override void FillAndBufferJacMaps(JMap[] jacMaps, int offset)
        {
            jacMaps[offset] = dof.GetJacMap_Unsafe();
        }

        //returns value such that true velocity = -err / dt
        //this function is setup s.t. it expects the velocity to be set in the main frame
        //but doesnt modify vel0
        //in most cases, velLimit will be abs( deltaAngle / dt )
        public double GetVelWithLimit(double criticalDeltatimeInv)
        {
            //deltaAngle is zero most of the time, so this should get treinepted as a calculate-free pass
            double deltaAngle = dof.CalcOverlap_FaceAngle();

            double minAngle = -limit;
            double maxAngle = limit;

            if (deltaAngle < minAngle)
            {
                return minAngle;
            }
            else if (deltaAngle > maxAngle)
            {
                return maxAngle;
            }
            return (0);
        }
    }
}
