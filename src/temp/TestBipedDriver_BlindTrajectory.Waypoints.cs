/*
 * Drives two feet around a closed loop of four waypoints. Each foot keeps a segment index and a
 * fraction along that segment. Each Tick advances both feet by speed and sends the interpolated
 * point to that foot's x and y controllers. The right foot starts two segments ahead, half the
 * loop away from the left.
 */
using TestApp;
using TestApp.math;
using TestApp.simulation.dynamics.body;

namespace TestApp.temp
{
    public partial class TestBipedDriver_BlindTrajectory
    {
        private TestController xL;
        private TestController yL;
        private TestController xR;
        private TestController yR;

        private Body pelvis;
        private vec2[] pList;
        private uint curIL;
        private double curPL;
        private uint curIR;
        private double curPR;

        private double speed;

        public TestBipedDriver_BlindTrajectory(Body pelv, TestController uL, TestController vL, TestController uR, TestController vR, vec2 p0, vec2 p1, vec2 p2, vec2 p3, double s)
        {
            //save the input parameters
            this.speed = s;
            this.pelvis = pelv;
            this.xL = uL; this.yL = vL;
            this.xR = uR; this.yR = vR;

            //create the trajectory
            pList = new vec2[4];
            pList[0] = p0;
            pList[1] = p1;
            pList[2] = p2;
            pList[3] = p3;

            //set initial target position on the trajectory
            curIL = 0;
            curPL = 0;
            curIR = 2;
            curPR = 0;
        }


        public void Tick()
        {
            // With no waypoint list, only the trackers are ticked.
            if (pList == null) { TickTrackers(); return; }
            MoveTargetsForward(speed);

            vec2 newL1 = pList[curIL];
            vec2 newL2 = pList[(curIL + 1) % 4];
            // This is the point a fraction curPL of the way from waypoint curIL to the next one,
            // wrapping from index 3 back to 0.
            vec2 diffL = newL1.To(newL2); diffL.Scale(curPL);
            vec2 newL = newL1.Plus(diffL);

            vec2 newR1 = pList[curIR];
            vec2 newR2 = pList[(curIR + 1) % 4];
            vec2 diffR = newR1.To(newR2); diffR.Scale(curPR);
            vec2 newR = newR1.Plus(diffR);

            xL.SetTarget(newL.x);
            yL.SetTarget(newL.y);
            xR.SetTarget(newR.x);
            yR.SetTarget(newR.y);
        }


        public void SetSpeed(double n) { speed = n; }
        public double GetSpeed() { return speed; }


        private void MoveTargetsForward(double step)
        {
            curPL += step;
            // One call moves across at most one segment. For example, speed 0.3 from a fraction of
            // 0.9 gives 1.2, so the index advances and the fraction becomes 0.2. A negative speed
            // steps back the same way, and adding 4 before the modulo keeps index 0 mapping to 3.
            if (curPL > 1) { curIL = (curIL + 1) % 4; curPL--; }
            else if (curPL < 0) { curIL = (curIL - 1 + 4) % 4; curPL++; }

            curPR += step;
            if (curPR > 1) { curIR = (curIR + 1) % 4; curPR--; }
            else if (curPR < 0) { curIR = (curIR - 1 + 4) % 4; curPR++; }
        }


    }
}
