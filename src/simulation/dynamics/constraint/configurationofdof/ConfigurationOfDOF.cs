using System;

using TestApp.simpleFramework;
using TestApp.math;
using TestApp.simulation.collision;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.momentofmanifold;
using TestApp.simulation.dynamics.solver;
using TestApp.simulation.error;

namespace TestApp.simulation.dynamics.constraint.configurationofdof
{
    /// <summary>
    /// Base for a scalar measurement of the pose between two DOFs, seen in curFrame. Both DOFs
    /// always count as constrained.
    /// </summary>
    public abstract class ConfigurationOfDOF : Constraint
    {
        protected DOF dofA, dofB;
        protected vec2 anchorAinA;
        protected vec2 anchorBinB;

        protected DOF curFrame;
        protected double restState;

        public ConfigurationOfDOF(DOF _dofA, DOF _dofB, DOF _curFrame) : base()
        {
            dofA = _dofA;
            dofB = _dofB;
            curFrame = _curFrame;
        }
        public double CalcRestState()
        {
            return restState;
        }
        public abstract double CalcCurrentState();

        //Begin Constraint interface implementation
        public override int GetDOFCount()
        {
            return 2;
        }
        public override double GetCoefOfRes()
        {
            return 0;
        }
        public override bool CacheConstants()
        {
            return true;
        }

        public override DOF GetDOFbyIndex_Unsafe(int idx)
        {
            if (idx == 0) { return dofA; }
            else if (idx == 1) { return dofB; }
            throw new System.Exception("goof");
        }
        public override void SortDOFs()
        {
            constDOFs.Add(dofA);
            constDOFs.Add(dofB);
        }
        public override void FillAndBufferJacMaps(JMap[] jacMaps, int offset)
        {
            jacMaps[0] = dofA.GetJacMap_Unsafe();
            jacMaps[1] = dofB.GetJacMap_Unsafe();
        }

        //utility for the inheriting things
        protected vec2 FindExtremeInDOF(DOF dof, vec2 u)
        {
            Overlap extremeOverlap = dof.Support(u);

            return extremeOverlap.point;
        }
    }
}
