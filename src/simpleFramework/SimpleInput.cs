using System.Windows.Forms;

using TestApp.math;

namespace TestApp.simpleFramework
{
    public class SimpleInput
    {
        Form form;

        bool lmValid, lmPressed;
        vec2 mousePos, mouseDelta;
        vec2 edge0, edge1, edgeTranslation;

        public SimpleInput(Form _form)
        {
            form = _form;
            // Indexed by KeyValue, so it only works for keys with a code under 256.
            keytable = new bool[256];
            form.MouseDown += new MouseEventHandler(form_MouseDown);
            form.MouseUp += new MouseEventHandler(form_MouseUp);
            form.KeyDown += new KeyEventHandler(form_KeyDown);
            form.KeyUp += new KeyEventHandler(form_KeyUp);
            mousePos = new vec2();
            mouseDelta = new vec2();
            edge0 = new vec2();
            edge1 = new vec2();
            edgeTranslation = new vec2();
            // Default gravity points along +y, which is downward on the screen.
            grav_x = 0; grav_y = 1;
        }

        public bool IsMousePressed()
        {
            return lmValid && lmPressed;
        }
        public vec2 GetMousePos()
        {
            return new vec2(mousePos);
        }
        public vec2 GetMouseVel()
        {
            return new vec2(mouseDelta);
        }

        void MakePerp(vec2 a, vec2 b, vec2 into)
        {
            into.x = a.y - b.y;
            into.y = b.x - a.x;
        }
        void MakeInward(vec2 a, vec2 b, vec2 c, vec2 into)
        {
            MakePerp(a, b, edgeTranslation);
            vec2 mean = a.Plus(b);
            into.x = mean.x * 0.5 + c.x;
            into.y = mean.y * 0.5 + c.y;
            if (edgeTranslation.Dot(into.Subtract(a)) < 0)
            {
                into.Negate();
            }
        }
        double grav_x, grav_y;
        double cur_grav_x, cur_grav_y;
        bool gravMono = false;
        /// <summary>
        /// Call once per frame before reading input. Gravity is reported only while key 19 or keys
        /// 91 and 17 together are held; otherwise it is zero.
        /// </summary>
        public void Tick()
        {
            gravMono = CapsLock();
            bool s = IsKeyDown(19) || (IsKeyDown(91) && IsKeyDown(17));
            if (s)
            {
                cur_grav_x = grav_x;
                cur_grav_y = grav_y;
            }
            else
            {
                cur_grav_x = 0;
                cur_grav_y = 0;
            }
            // Nothing below runs without a pressed mouse, so mouseDelta keeps its last value.
            if (!IsMousePressed()) { return; }
            mousePos = GetMousePos();
            if (gravMono)
            {
                if (IsKeyDown(65))
                {
                    grav_x = mousePos.x;
                    grav_y = mousePos.y;
                }
            }
            else
            {
                if (IsKeyDown(88))
                {
                    MakeInward(edge0, mousePos, edge1, edgeTranslation);
                    edge1.x = mousePos.x;
                    edge1.y = mousePos.y;
                }
                if (IsKeyDown(90))
                {

                    MakeInward(mousePos, edge1, edge0, edgeTranslation);
                    edge0.x = mousePos.x;
                    edge0.y = mousePos.y;
                }
            }
            mouseDelta = GetMouseVel();
        }

        void form_MouseDown(object sender, MouseEventArgs e)
        {
            mousePos.x = e.X;
            mousePos.y = e.Y;
            // A new press sets the delta to zero, so a grab starts with zero velocity.
            if (e.Button == MouseButtons.Left)
            {
                lmPressed = true;
                lmValid = true;
                mouseDelta.Set(0, 0);
            }
        }
        void form_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                lmPressed = false;
            }
        }

        public bool[] keytable;
        private void form_KeyDown(object sender, KeyEventArgs e)
        {
            keytable[e.KeyValue] = true;
        }
        private void form_KeyUp(object sender, KeyEventArgs e)
        {
            keytable[e.KeyValue] = false;
        }

        public void GetGrav(out double x, out double y)
        {
            x = cur_grav_x;
            y = cur_grav_y;
        }
        public bool IsKeyDown(int k)
        {
            return keytable[k];
        }
        public bool CapsLock()
        {
            return Control.IsKeyLocked(Keys.CapsLock);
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
    }
}
