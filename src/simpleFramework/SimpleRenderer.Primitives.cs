/*
 * Draws 2D debug primitives onto a Graphics target with System.Drawing, using one shared pen and
 * brush as the current style. Clear must be called with a Graphics before any Draw or Fill method,
 * because every one of them draws on the stored target. SetStyle replaces the pen and brush for
 * all later calls and also sets several colour and width fields kept elsewhere in the class.
 * Coordinates arrive as doubles and are narrowed to float before they reach GDI+.
 */
using System;

using System.Drawing;
using System.Drawing.Drawing2D;


namespace TestApp.simpleFramework
{
    public partial class SimpleRenderer
    {
        /// <summary>
        /// Drawing target stored by Clear; it is not assigned until Clear runs.
        /// </summary>
        Graphics gbuffer;

        Pen lineStyle;
        Brush fillStyle;



        public SimpleRenderer()
        {
            // The pen must exist before SetStyle runs, because SetStyle disposes the current pen
            // without a null check.
            lineStyle = new Pen(Color.Black, 1);

            // The view of the pixel-free members: world origin at pixel (400, 300), 10 pixels per unit.
            SetStyle(1, 0, 0, 0, 1);
            // Runs after SetStyle, so col2 already holds the opaque black that SetStyle just set.
            brush = new SolidBrush(col2);
            SetView(0, 0, 10, 0, 400, 300);
        }



        /// <summary>
        /// Builds a new pen and brush in colour (r,g,b) with alpha normalized_a in 0..1, disposing
        /// the old ones first. Example: normalized_a 0.3 gives 76.5, which is truncated to alpha
        /// 76. An alpha outside 0..255 makes Color.FromArgb throw.
        /// </summary>
        public void SetStyle(double wid, int r, int g, int b, double normalized_a)
        {
            int a = (int)(normalized_a * 255);
            Color c = Color.FromArgb(a, r, g, b);
            lineStyle.Dispose();
            if (fillStyle != null) { fillStyle.Dispose(); }
            lineStyle = new Pen(c, (float)wid);
            fillStyle = new SolidBrush(c);
            // col1 is opaque white, col2 the opaque colour, col1a fully transparent white and
            // col2a the colour with its alpha; thicc keeps the width.
            col1 = Color.FromArgb(255, 255, 255);
            col2 = Color.FromArgb(r, g, b);
            col1a = Color.FromArgb(0, 255, 255, 255);
            col2a = c;
            thicc = (float)wid;
        }


        /// <summary>
        /// Only stores g as the target for later calls; nothing is painted here.
        /// </summary>
        public void Clear(Graphics g) { gbuffer = g; lastUsedGraph = g; }


        /// <summary>
        /// Draws two strokes of length r from (x,y): one at angle rot and one turned a quarter turn
        /// from it. Example: rot 0 and r 5 give lines to (x+5,y) and (x,y+5).
        /// </summary>
        public void DrawFrame(double in_x, double in_y, double rot, double r)
        {
            float x = (float)in_x;
            float y = (float)in_y;

            float L1x = (float)(r * Math.Cos(rot));
            float L1y = (float)(r * Math.Sin(rot));
            gbuffer.DrawLine(lineStyle, x, y, x + L1x, y + L1y);

            gbuffer.DrawLine(lineStyle, x, y, x - L1y, y + L1x);
        }

        public void DrawPlus(double in_x, double in_y, double in_r)
        {
            float x = (float)in_x;
            float y = (float)in_y;
            float r = (float)in_r;
            gbuffer.DrawLine(lineStyle, x - r, y, x + r, y);
            gbuffer.DrawLine(lineStyle, x, y - r, x, y + r);

        }


        public void DrawCross(double in_x, double in_y, double in_r)
        {
            float x = (float)in_x;
            float y = (float)in_y;
            float r = (float)in_r;
            gbuffer.DrawLine(lineStyle, x - r, y - r, x + r, y + r);
            gbuffer.DrawLine(lineStyle, x + r, y - r, x - r, y + r);

        }


        /// <summary>
        /// Draws the shaft, then one head stroke at the tip. t is the unit vector from the tip back
        /// to the tail, and the stroke ends at tip + r*(tx+ty, ty-tx). Example: (0,0) to (10,0)
        /// with r 2 gives t=(-1,0), so the stroke runs from (10,0) to (8,2).
        /// </summary>
        public void DrawArrow(double in_x0, double in_y0, double in_x1, double in_y1, double r)
        {
            DrawLine(in_x0, in_y0, in_x1, in_y1);

            double tx = in_x0 - in_x1;
            double ty = in_y0 - in_y1;
            double tlen = Math.Sqrt(tx * tx + ty * ty);

            // Skips the head for a zero-length arrow, where normalizing would divide by zero.
            if (tlen != 0)
            {
                tx /= tlen;
                ty /= tlen;
                DrawLine(in_x1, in_y1, in_x1 + r * tx + r * ty, in_y1 + r * ty - r * tx);
            }
        }


        public void DrawLine(double in_x0, double in_y0, double in_x1, double in_y1)
        {
            float x0 = (float)in_x0;
            float y0 = (float)in_y0;
            float x1 = (float)in_x1;
            float y1 = (float)in_y1;

            gbuffer.DrawLine(lineStyle, x0, y0, x1, y1);
        }


        public void DrawCircle(double in_x, double in_y, double in_r)
        {
            float x = (float)in_x;
            float y = (float)in_y;
            float r = (float)in_r;

            gbuffer.DrawEllipse(lineStyle, x - r, y - r, r * 2, r * 2);
        }




        /// <summary>
        /// (x,y) is the centre and u, v are half-extent vectors. The strokes join the corners
        /// c+u+v, c+u-v, c-u-v and c-u+v in order, so u and v need not be axis-aligned.
        /// </summary>
        public void DrawBox(double in_x, double in_y, double in_ux, double in_uy, double in_vx, double in_vy)
        {
            float x  = (float)in_x;
            float y  = (float)in_y;
            float ux = (float)in_ux;
            float uy = (float)in_uy;
            float vx = (float)in_vx;
            float vy = (float)in_vy;


            gbuffer.DrawLine(lineStyle, x + ux + vx, y + uy + vy, x + ux - vx, y + uy - vy);
            gbuffer.DrawLine(lineStyle, x + ux - vx, y + uy - vy, x - ux - vx, y - uy - vy);
            gbuffer.DrawLine(lineStyle, x - ux - vx, y - uy - vy, x - ux + vx, y - uy + vy);
            gbuffer.DrawLine(lineStyle, x - ux + vx, y - uy + vy, x + ux + vx, y + uy + vy);
        }



        public void DrawAABB(double in_xmin, double in_xmax, double in_ymin, double in_ymax)
        {
            float xmin = (float)in_xmin;
            float xmax = (float)in_xmax;
            float ymin = (float)in_ymin;
            float ymax = (float)in_ymax;

            gbuffer.DrawRectangle(lineStyle, xmin, ymin, xmax - xmin, ymax - ymin);
        }


        public void DrawRectangle(double in_x, double in_y, double in_width, double in_height)
        {
            float x = (float)in_x;
            float y = (float)in_y;
            float width = (float)in_width;
            float height = (float)in_height;

            gbuffer.DrawRectangle(lineStyle, x, y, width, height);
        }


        public void DrawString(double x, double y, string str)
        {
            // Creates an 8-point monospace font and a brush in the pen's current colour, alpha
            // included, and disposes both on every call.
            using (Font drawFont = new Font(FontFamily.GenericMonospace, 8))
            using (SolidBrush drawBrush = new SolidBrush(lineStyle.Color))
            {
                gbuffer.DrawString(str, drawFont, drawBrush, (float)x, (float)y);
            }
        }




        /// <summary>
        /// Draws an arc around centre (x,y) from the direction of (x0,y0) to the direction of
        /// (x1,y1). The two points fix only the angles; the radius is |in_r|, and a negative in_r
        /// swaps start and end.
        /// </summary>
        public void DrawCircularArc(double x, double y, double x0, double y0, double x1, double y1, double in_r)
        {
            double r = in_r;
            if (in_r < 0)
            {
                r = -in_r;
            }

            float cx = (float)(x - r);
            float cxw = (float)(x + r);
            float cy = (float)(y - r);
            float cyh = (float)(y + r);

            float start = (float)Math.Atan2(y0 - y, x0 - x);
            float end = (float)Math.Atan2(y1 - y, x1 - x);

            if (in_r < 0)
            {
                float temp = end;
                end = start;
                start = temp;
            }

            // Forces the sweep to zero or below, so the arc always runs toward decreasing angle.
            // Example: start 0 and end PI/2 give a sweep of PI/2, which becomes -3PI/2, or -270
            // degrees.
            float sweep = end - start;
            if (sweep > 0)
            {
                sweep -= (float)(2 * Math.PI);
            }

            float degStart = (start / (2 * (float)Math.PI) * 360);
            float degArc = (sweep) / (2 * (float)Math.PI) * 360;
            gbuffer.DrawArc(lineStyle, cx, cy, cxw - cx, cyh - cy, degStart, degArc);
        }

        //convex with respect to x, y
        public void DrawCircularArc_Convex(double x, double y, double x0, double y0, double x1, double y1, double r)
        {
            // c0 is the negated z-component of (p0-c) x (p1-c), and it picks the sign of r.
            // Example: p0-c=(1,0) and p1-c=(0,1) give c0=-1, so start and end swap and the sweep
            // is -90 degrees. With the points exchanged, c0=1 and the sweep is again -90 degrees.
            double c0 = (y0 - y) * (x1 - x) - (x0 - x) * (y1 - y);//cross

            if (c0 <= 0)
            {
                DrawCircularArc(x, y, x0, y0, x1, y1, -r);
            }
            else
            {
                DrawCircularArc(x, y, x0, y0, x1, y1, r);
            }
        }


        /// <summary>
        /// Fills with the brush from the last SetStyle, so that call's alpha applies.
        /// </summary>
        public void FillTriangle(double x0, double y0, double x1, double y1, double x2, double y2)
        {
            PointF[] triangle = new PointF[3];
            triangle[0].X = (float)x0;
            triangle[0].Y = (float)y0;
            triangle[1].X = (float)x1;
            triangle[1].Y = (float)y1;
            triangle[2].X = (float)x2;
            triangle[2].Y = (float)y2;

            gbuffer.FillPolygon(fillStyle, triangle, FillMode.Winding);
        }
    }
}
