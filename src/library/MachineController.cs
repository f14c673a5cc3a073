using System;

namespace TestApp.library
{
    /// <summary>
    /// The machine whose point a tracker restricts; the trackers only keep it.
    /// </summary>
    public class MachineController
    {
    }

    public class LocomotionSettings
    {
        public double liftFraction;
        public double strideLength;

        /// <summary>
        /// liftFraction is the part of the swing spent lifting (and again lowering) the foot;
        /// strideLength is the travel of one whole stride.
        /// </summary>
        public LocomotionSettings(double _liftFraction, double _strideLength)
        {
            liftFraction = _liftFraction;
            strideLength = _strideLength;
        }
    }

    public class LocoParameterScale
    {
        public double alpha;
        public double beta;
    }

    public class FootState
    {
        // Phase through the stride, 0..1: standing for the first half, swinging for the second.
        public double t;
        public double liftFraction;

        /// <summary>
        /// alpha is the phase; beta is 0 while standing, rises to 1 over liftFraction of the swing,
        /// holds there, and falls back to exactly 0 at the end.
        /// </summary>
        public LocoParameterScale CalcActiveScale()
        {
            LocoParameterScale scale = new LocoParameterScale();
            scale.alpha = t;
            double s = (t - 0.5) * 2;
            if (s > 0 && liftFraction > 0)
            {
                scale.beta = Math.Min(1, Math.Min(s, 1 - s) / liftFraction);
            }
            return scale;
        }
    }

    public class SERestrictPointToLoc
    {
        public MachineController con;
        public int side;
        public double offset;

        // Distance travelled along the locomotion path.
        public double l;
        public bool lockA, lockX, lockY;
        public bool returningLegCrossedOver;
        public FootState leftFootState = new FootState();

        public SERestrictPointToLoc(MachineController _con, int _side, double _offset)
        {
            con = _con;
            side = _side;
            offset = _offset;
        }

        /// <summary>
        /// Sets the foot's phase from l; the two sides are half a stride apart. The swinging leg
        /// crosses the standing one at phase 0.75, going either way.
        /// </summary>
        public void DecideLocalMotion(LocomotionSettings settings)
        {
            double phase = (l + offset) / settings.strideLength + (side > 0 ? 0.5 : 0);
            double t = phase - Math.Floor(phase);
            if ((leftFootState.t < 0.75) != (t < 0.75) && Math.Abs(t - leftFootState.t) < 0.5)
            {
                returningLegCrossedOver = true;
            }
            leftFootState.t = t;
            leftFootState.liftFraction = settings.liftFraction;
        }
    }
}
