using System.Collections.Generic;

using TestApp.simpleFramework;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.solver;

namespace TestApp.simulation.dynamics.constraint
{
    /// <summary>
    /// Base for constraints that are solved through their hooks: the solver asks for the DOFs,
    /// lets SortDOFs split them into constDOFs and freeDOFs, and reads the Jacobian maps from
    /// FillAndBufferJacMaps. Solve itself moves nothing.
    /// </summary>
    public abstract class Constraint_Base : Constraint
    {
        public int UID;

        protected List<DOF> constDOFs;
        protected List<DOF> freeDOFs;

        public Constraint_Base()
        {
            UID = -1;
            constDOFs = new List<DOF>();
            freeDOFs = new List<DOF>();
        }

        public void SetUID(int n)
        {
            UID = n;
        }

        public virtual void Solve()
        {
        }

        public virtual void Draw(SimpleRenderer rend)
        {
        }

        //Abstracts
        //-----------------------------------
        public abstract int GetDOFCount();
        public abstract double GetCoefOfRes();
        public abstract bool CacheConstants();
        public abstract DOF GetDOFbyIndex_Unsafe(int idx);
        public abstract void SortDOFs();
        public abstract void FillAndBufferJacMaps(JMap[] jacMaps, int offset);
        //-----------------------------------
        //End abstracts
    }
}
