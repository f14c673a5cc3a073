/*
 * Angle helpers. They convert between degrees and radians and wrap angles into [-π, π], [0, 2π] or
 * [-2π, 0]. They also interpolate between two orientations, taking the difference either the short
 * way or in a given direction. CalcConvexity labels the turn between two tangents +1, -1 or 0 from
 * the sign of a perpendicular projection.
 */
using System;

namespace TestApp.math {
    public class mathutils {
        #region rad/deg conversion

        public static double DegToRad(double deg) { return deg * (System.Math.PI / 180.0); }
        public static double RadToDeg(double rad) { return rad * (180.0 / System.Math.PI); }
        
        #endregion

        #region angle generation/wrapping

        /// <summary>
        /// Steps by 2π toward zero until the angle lies within [-π, π]. For example, 4 becomes 4 -
        /// 2π ≈ -2.28.
        /// </summary>
        public static double WrapAngle_Shortest(double angle) {
            while (System.Math.PI < System.Math.Abs(angle)) {
                if (angle < 0.0)
                    angle += 2.0*System.Math.PI;
                else
                    angle -= 2.0*System.Math.PI;
            }
            return angle;
        }

        public static double WrapAngle_Directed(double angle, double dir) {
            // Positive dir wraps into [0, 2π] and negative dir into [-2π, 0]. Zero dir prints a
            // warning and yields 0.
            if (0.0 < dir)
                return WrapAngle_Pos(angle);
            else if (dir < 0.0) {
                while (angle > 0.0 || angle < -2.0 * System.Math.PI) {
                    if (angle > 0.0)
                        angle -=2.0*System.Math.PI;

                    if (-2.0*System.Math.PI > angle)
                        angle += 2.0*System.Math.PI;
                }
                return angle;
            } else {
                Console.WriteLine("WARNING! WrapAngle_Directed() was passed a null-dir!: " + dir);
                return 0.0;
            }
        }

        public static double WrapAngle_Pos(double angle) {
            while (angle < 0.0 || angle > 2.0*System.Math.PI) {
                if (angle < 0.0)
                    angle += 2.0*System.Math.PI;
                else if (2.0*System.Math.PI < angle)
                    angle -= 2.0*System.Math.PI;
            }
            return angle;
        }

        /// <summary>
        /// Both ends are first wrapped into [0, 2π]. A hint of 0 takes the shorter way; otherwise
        /// the sign of hint picks the direction. Example in degrees: start 350, end 10, hint 0
        /// gives delta -340, which wraps to +20. With q = 0.5 the result is 360, and it is not
        /// wrapped again.
        /// </summary>
        public static double InterpolateOrn(double start, double end, double q, double hint) {
            double start_ = WrapAngle_Pos(start);
            double end_ = WrapAngle_Pos(end);
            double delta = end_ - start_;
            if (hint == 0.0)
                delta = WrapAngle_Shortest(delta);
            else
                delta = WrapAngle_Directed(delta, hint);
            delta *= q;
            return start_ + delta;
        }
        #endregion

        #region curvedir (is the vertex at (0,dira) +-CW/CCW from (0,dirb)?)

        /// <summary>
        /// Returns 1 when t_start projects negatively onto the perpendicular of t_end and -1 when
        /// positively. A 1e-7 dead zone catches parallel tangents.
        /// </summary>
        public static double CalcConvexity(vec2 t_start, vec2 t_end) {
            vec2 perp_end = t_end.Perp();

            double dProjA = t_start.Dot(perp_end);

            double epsilon = 0.0000001;
            if (dProjA < -epsilon)
                return 1.0;
            else if (dProjA > epsilon)
                return -1.0;
            else {
                // we're right on the inflection point..
                double mag = t_start.Dot(t_end);

                // if mag > 0, 0 or 360deg arc!
                if (mag > 0.0) {
                    // Parallel tangents pointing the same way have no turn to classify, so the
                    // result is 0.
                    Console.WriteLine("WARNING!! mathutils.CalcConvexity() was passed a 0 or 360deg curve!!");
                    return 0.0;
                }

                // mag <= 0, 180deg arc..
                // backup by performing projection on the perp of t_start, which is perpped toward the *OUTSIDE*
                vec2 perp_from = t_start.Perp();
                // For opposite tangents, the sign of the dot product of both perpendiculars
                // decides instead.
                double dProjB = perp_from.Dot(perp_end);
                if (dProjB > 0.0)
                    return 1.0;
                else
                    return -1.0;
            }
        }

        #endregion
    }
}
