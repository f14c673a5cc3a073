using TestApp.simpleFramework;
using TestApp.math;
using TestApp.simulation.collision;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.dof;

namespace TestApp.simulation.dynamics.constraint.configurationofdof
{
    public class ConfigurationOfDOF_Axial : ConfigurationOfDOF
    {
        vec2 referenceVec;

        /// <summary>
        /// The reference vector is turned into curFrame's local space once here, so later angles
        /// are measured in that frame.
        /// </summary>
        public ConfigurationOfDOF_Axial(DOF dofA, DOF dofB, DOF curFrame,
            double aU, double aV, double bU, double bV, double rU, double rV) : base(dofA, dofB, curFrame)
        {
            vec2 aLocal = new vec2(aU, aV);
            vec2 bLocal = new vec2(bU, bV);
            vec2 referenceVecLocal = new vec2(rU, rV);

            // The A and B anchors are stored in global coordinates, even though they are named as
            // if they were in A and B.
            this.referenceVec = curFrame.GlobalToLocal_Dir(dofA.LocalToGlobal_Dir(referenceVecLocal));

            vec2 extremeAInA = FindExtremeInDOF(dofA, aLocal);
            vec2 extremeBInB = FindExtremeInDOF(dofB, bLocal);

            this.anchorAinA = dofA.LocalToGlobal(extremeAInA.x, extremeAInA.y);
            this.anchorBinB = dofB.LocalToGlobal(extremeBInB.x, extremeBInB.y);

            // The rest state is the angle at construction time, so a newly built config starts
            // with zero error.
            this.restState = CalcCurrentState();
        }

        public override double CalcCurrentState()
        {
            vec2 PAnchorAinFrame = curFrame.GlobalToLocal_Pos(anchorAinA);
            vec2 PAnchorBinFrame = curFrame.GlobalToLocal_Pos(anchorBinB);

            vec2 axialLocal = PAnchorAinFrame.Subtract(PAnchorBinFrame);

            // Gives the angle from the reference vector to the line running from anchor B to
            // anchor A, measured in curFrame.
            double angle = GeomHelper.AngleBetween(axialLocal.x, axialLocal.y, referenceVec.x, referenceVec.y);
            return angle;
        }
    }
}
