/*
 * Drives a two-legged walk by stepping two point trackers and choosing which of their x, y and
 * angle locks to hold. Each TickTrackers call advances both trackers by speed and lets them decide
 * their local motion. It then clears every lock and sets locks from the current footLiftState, and
 * only afterwards picks the next footLiftState from each tracker's active scale. So a state change
 * takes effect on the locks in the following tick. Positive and non-positive speed use separate
 * transition tables that differ in a few entries.
 */
using TestApp.library;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.dynamics;
using TestApp.simulation.collision;
using TestApp.simulation.collision.geometryfeature;
using TestApp.simulation.regioning.traversal;
using TestApp.simulation;
using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.geomtools;
using TestApp.simulation.dynamics.constraint.configurationofdof;

namespace TestApp.temp
{
    public partial class TestBipedDriver_BlindTrajectory
    {
        LocomotionSettings locoSet;
        SERestrictPointToLoc trackerA, trackerB;
        bool verbose;
        /// <summary>
        /// Ranges 0 to 6. Only TickTrackers changes it, starting from 0.
        /// </summary>
        int footLiftState;

        public TestBipedDriver_BlindTrajectory(MachineController conA, MachineController conB)
        {
            trackerA = new SERestrictPointToLoc(conA, -1, 0);
            trackerB = new SERestrictPointToLoc(conB, 1, 0);
            footLiftState = 0;
            speed = 0.05;
            locoSet = new LocomotionSettings(0.2, 20);
            verbose = false;
        }

        void TickTrackers()
        {
            double s = speed;
            // Both trackers advance by the same amount. At the starting speed of 0.05, l grows by
            // 0.05 per tick, and by 0.15 per tick at the clamp used by the app.
            trackerA.l += s; trackerB.l += s;
            trackerA.DecideLocalMotion(locoSet);
            trackerB.DecideLocalMotion(locoSet);
            // Every lock is cleared first, so a lock holds only in the ticks whose state sets it.
            trackerA.lockA = false;
            trackerB.lockA = false;
            trackerA.lockX = false; trackerA.lockY = false;
            trackerB.lockX = false; trackerB.lockY = false;

            // Locks per state: 0 none; 1 A y and B x; 2 A x and A angle; 3 A x, A y and B y; 4 A
            // x, A y and B x; 5 A x, A y and B angle; 6 B x, B y and B angle.
            if (footLiftState == 1)
            {
                trackerA.lockY = true;
                trackerB.lockX = true;
            }
            else if (footLiftState == 2)
            {
                trackerA.lockX = true;
                trackerA.lockA = true;
            }
            else if (footLiftState == 3)
            {
                trackerA.lockX = true;
                trackerA.lockY = true;
                trackerB.lockY = true;
            }
            else if (footLiftState == 4)
            {
                trackerA.lockX = true;
                trackerA.lockY = true;
                trackerB.lockX = true;
            }
            else if (footLiftState == 5)
            {
                trackerA.lockX = true;
                trackerA.lockY = true;
                trackerB.lockA = true;
            }
            else if (footLiftState == 6)
            {
                trackerB.lockY = true;
                trackerB.lockX = true;
                trackerB.lockA = true;
            }

            // Conditions are tested in order and the first match wins. beta values are compared
            // with ==, so only exact 0 or 1 qualify in those tests.
            if (speed > 0)
            {
                LocoParameterScale alphaScaleA = trackerA.leftFootState.CalcActiveScale();
                LocoParameterScale alphaScaleB = trackerB.leftFootState.CalcActiveScale();

                // Forward walking leaves state 0 only after tracker A's returning leg crosses
                // over. For example, with A beta 0.3 and B beta 0, the both-zero test fails and A
                // beta at least 0.25 gives state 1.
                if (footLiftState == 0 && trackerA.returningLegCrossedOver)
                {
                    if (alphaScaleA.beta == 0 && alphaScaleB.beta == 0)
                    {
                        footLiftState = 1;
                    }
                    else if (alphaScaleA.beta >= 0.25)
                    {
                        footLiftState = 1;
                    }
                    else if (alphaScaleB.beta >= 0.25)
                    {
                        footLiftState = 2;
                    }
                }
                else if (footLiftState == 1)
                {
                    // Going back to 0 from 1 clears tracker B's crossover flag, and going back
                    // from 2 clears A's.
                    if (alphaScaleA.beta == 1 && alphaScaleB.beta == 0)
                    {
                        footLiftState = 0;
                        trackerB.returningLegCrossedOver = false;
                    }
                    else if (alphaScaleB.beta == 0 && alphaScaleA.beta <= 0.25)
                    {
                        footLiftState = 3;
                    }
                }
                else if (footLiftState == 2)
                {
                    if (alphaScaleA.beta == 0 && alphaScaleB.beta == 1)
                    {
                        footLiftState = 0;
                        trackerA.returningLegCrossedOver = false;
                    }
                    else if (alphaScaleA.beta == 0 && alphaScaleB.beta <= 0.25)
                    {
                        footLiftState = 4;
                    }
                    else if (alphaScaleA.alpha <= 0.25)
                    {
                        footLiftState = 5;
                    }
                }
                else if (footLiftState == 3)
                {
                    if (alphaScaleA.beta == 0 && alphaScaleB.beta == 0)
                    {
                        footLiftState = 2;
                    }
                }
                else if (footLiftState == 4)
                {
                    // A's test comes first, so when A beta is at most 0.25 and B beta is 0, the
                    // state becomes 1, not 2.
                    if (alphaScaleA.beta <= 0.25)
                    {
                        footLiftState = 1;
                    }
                    else if (alphaScaleB.beta == 0)
                    {
                        footLiftState = 2;
                    }
                }
                else if (footLiftState == 5)
                {
                    if (alphaScaleB.beta == 0 && alphaScaleA.alpha >= 0.75)
                    {
                        footLiftState = 1;
                    }
                    else if (alphaScaleA.beta == 0 && alphaScaleB.alpha >= 0.75)
                    {
                        footLiftState = 2;
                    }
                }
                else if (footLiftState == 6)
                {
                    // No forward transition sets state 6; the driver is in it here only if it
                    // entered while speed was not positive.
                    if (alphaScaleB.beta == 0 && alphaScaleA.alpha >= 0.25)
                    {
                        footLiftState = 1;
                    }
                    else if (alphaScaleB.beta == 0 && trackerB.leftFootState.t <= 0.05)
                    {
                        footLiftState = 0;
                    }
                }
            }
            else if (speed <= 0)
            {
                // A NaN speed matches neither branch, so the state stays where it is for that
                // tick.
                LocoParameterScale alphaScaleA = trackerA.leftFootState.CalcActiveScale();
                LocoParameterScale alphaScaleB = trackerB.leftFootState.CalcActiveScale();
                // Backward walking waits on tracker B's crossover flag instead, and with both
                // betas at 0 it goes to state 2 rather than 1.
                if (footLiftState == 0 && trackerB.returningLegCrossedOver)
                {
                    if (alphaScaleA.beta == 0 && alphaScaleB.beta == 0)
                    {
                        footLiftState = 2;
                    }
                    else if (alphaScaleA.beta >= 0.25)
                    {
                        footLiftState = 1;
                    }
                    else if (alphaScaleB.beta >= 0.25)
                    {
                        footLiftState = 2;
                    }
                }
                else if (footLiftState == 1)
                {
                    if (alphaScaleA.beta == 1 && alphaScaleB.beta == 0)
                    {
                        footLiftState = 0;
                        trackerB.returningLegCrossedOver = false;
                    }
                    else if (trackerA.leftFootState.t <= 0.05 && alphaScaleB.beta == 0)
                    {
                        // Differs from forward walking: the second exit from state 1 checks A's t
                        // and leads to state 6 instead of 3.
                        footLiftState = 6;
                    }
                }
                else if (footLiftState == 2)
                {
                    if (alphaScaleA.beta == 0 && alphaScaleB.beta == 1)
                    {
                        footLiftState = 0;
                        trackerA.returningLegCrossedOver = false;
                    }
                    else if (alphaScaleA.beta == 0 && alphaScaleB.beta <= 0.25)
                    {
                        footLiftState = 4;
                    }
                    else if (alphaScaleA.alpha <= 0.25)
                    {
                        footLiftState = 5;
                    }
                }
                else if (footLiftState == 3)
                {
                    // No backward transition sets state 3, so this case applies only after a
                    // forward tick left the driver in it.
                    if (alphaScaleA.beta == 0 && alphaScaleB.beta == 0)
                    {
                        footLiftState = 2;
                    }
                }
                else if (footLiftState == 4)
                {
                    if (alphaScaleA.beta <= 0.25)
                    {
                        footLiftState = 1;
                    }
                    else if (alphaScaleB.beta == 0)
                    {
                        footLiftState = 2;
                    }
                }
                else if (footLiftState == 5)
                {
                    if (alphaScaleB.beta == 0 && alphaScaleA.alpha >= 0.75)
                    {
                        footLiftState = 1;
                    }
                    else if (alphaScaleA.beta == 0 && alphaScaleB.alpha >= 0.75)
                    {
                        footLiftState = 2;
                    }
                }
                else if (footLiftState == 6)
                {
                    if (alphaScaleB.beta == 0 && alphaScaleA.alpha >= 0.25)
                    {
                        footLiftState = 1;
                    }
                    else if (alphaScaleB.beta == 0 && trackerB.leftFootState.t <= 0.05)
                    {
                        footLiftState = 0;
                    }
                }
            }
        }
    }
}
