/*
 * Keeps per-frame input state that other code reads. TickGravity decides what GetGrav reports and,
 * while the mouse is held, moves either the stored gravity value or one of two edge endpoints to
 * the mouse, depending on Caps Lock. IsKeyDown looks up the key-state array by virtual-key code,
 * given as a Keys value or one of the integer constants, which follow the numbering of the Keys
 * enum.
 */
using System.Windows.Forms;

using TestApp.math;

namespace TestApp.simpleFramework
{
    public partial class SimpleInput
    {
        // Set up before the constructor's two Tick() calls read them.
        vec2 mousePos = new vec2(), mouseDelta = new vec2();
        vec2 edge0 = new vec2(), edge1 = new vec2(), edgeTranslation = new vec2();


        /// <summary>
        /// Writes the direction from a to b turned a quarter turn. For a=(0,0) and b=(1,0), into
        /// becomes (0,1).
        /// </summary>
        void MakePerp(vec2 a, vec2 b, vec2 into)
        {
            into.x = a.y - b.y;
            into.y = b.x - a.x;
        }
        /// <summary>
        /// into is set to half of a+b plus c, then flipped with Reverse when it lies on the
        /// negative side of the a-to-b perpendicular. For a=(0,0), b=(2,0) and c=(1,1), into is
        /// (2,1) and the dot product is 2, so it is kept.
        /// </summary>
        void MakeInward(vec2 a, vec2 b, vec2 c, vec2 into)
        {
            vec2 perp = new vec2();
            MakePerp(a, b, perp);
            vec2 mean = a.Plus(b);
            into.x = mean.x * 0.5 + c.x;
            into.y = mean.y * 0.5 + c.y;
            if (perp.Dot(into.Minus(a)) < 0)
            {
                into.Reverse();
            }
        }
        double grav_x = 0, grav_y = 1;
        double cur_grav_x, cur_grav_y;
        bool gravMono = false;
        /// <summary>
        /// Called by Tick once per frame. Gravity is reported only while Pause, or the left
        /// Windows key and Ctrl together, are held; otherwise it is zero.
        /// </summary>
        void TickGravity()
        {
            gravMono = CapsLock();
            bool gravityKeysHeld = IsKeyDown(Keys.Pause) || (IsKeyDown(Keys.LWin) && IsKeyDown(Keys.ControlKey));
            // cur_grav is copied before the mouse can change grav below, so a gravity value set
            // this frame is reported by GetGrav only from the next frame on.
            if (gravityKeysHeld)
            {
                cur_grav_x = grav_x;
                cur_grav_y = grav_y;
            }
            else
            {
                cur_grav_x = 0;
                cur_grav_y = 0;
            }
            // Nothing below runs without a held mouse, so mouseDelta keeps its last value.
            if (!IsMouseDown()) { return; }
            mousePos = GetMousePos();
            if (gravMono)
            {
                if (IsKeyDown(kb_A))
                {
                    // The stored gravity becomes the mouse position itself, not a direction
                    // derived from it.
                    grav_x = mousePos.x;
                    grav_y = mousePos.y;
                }
            }
            else
            {
                if (IsKeyDown(kb_X))
                {
                    // MakeInward reads the old edge1 before it is replaced. When X and Z are both
                    // held, the Z branch then works with the edge1 just set here.
                    MakeInward(edge0, mousePos, edge1, edgeTranslation);
                    edge1.x = mousePos.x;
                    edge1.y = mousePos.y;
                }
                if (IsKeyDown(kb_Z))
                {

                    MakeInward(mousePos, edge1, edge0, edgeTranslation);
                    edge0.x = mousePos.x;
                    edge0.y = mousePos.y;
                }
            }
            mouseDelta = GetMouseVel();
        }


        /// <summary>
        /// Reports the value chosen by the last TickGravity, which is zero unless the gravity keys
        /// were held.
        /// </summary>
        public void GetGrav(out double x, out double y)
        {
            x = cur_grav_x;
            y = cur_grav_y;
        }
        public bool IsKeyDown(Keys k)
        {
            return keys[(int)k];
        }
        public bool IsKeyDown(int k)
        {
            return keys[k];
        }

        //some keys...
        public static int kb_0 = 48;
        public static int kb_1 = 49;
        public static int kb_2 = 50;
        public static int kb_3 = 51;
        public static int kb_4 = 52;
        public static int kb_5 = 53;
        public static int kb_6 = 54;
        public static int kb_7 = 55;
        public static int kb_8 = 56;
        public static int kb_9 = 57;
        public static int kb_Z = 90;
        public static int kb_X = 88;
        public static int kb_ESCAPE = 27;
        public static int kb_Minus = 189;
        public static int kb_Equals = 187;
        public static int kb_A = 65;
        public static int kb_D = 68;
        public static int kb_Tilde = 192;
        public static int kb_LeftBrace = 219;
        public static int kb_RightBrace = 221;
        public const int VK_C = 67, VK_LEFT = 37, VK_RIGHT = 39;
        /// <summary>
        /// ArrowLeft and ArrowRight repeat VK_LEFT and VK_RIGHT under other names.
        /// </summary>
        public const int ArrowLeft = 37, ArrowRight = 39;
    }
}
