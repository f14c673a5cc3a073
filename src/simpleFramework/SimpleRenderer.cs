using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TestApp.simpleFramework
{
    public class SimpleRenderer
    {
        double viewScale;
        double worldCenterX, worldCenterY;
        int pixCenterX, pixCenterY;
        double viewAngle;
        double cosA, sinA;

        Color col1;
        Color col2;
        Color col1a;
        Color col2a;
        float thicc;

        Graphics lastUsedGraph;
        SolidBrush brush;

        /// <summary>
        /// The default view has world origin at pixel (400, 300), 10 pixels per unit, and no
        /// rotation.
        /// </summary>
        public SimpleRenderer()
        {
            viewScale = 10;
            worldCenterX = 0;
            worldCenterY = 0;
            pixCenterX = 400;
            pixCenterY = 300;
            viewAngle = 0;

            // SetStyle must run before the brush is created because it sets col2.
            SetStyle(1, 0, 0, 0, 1);
            brush = new SolidBrush(col2);

            this.SetView(0, 0, 10, 0, 400, 300);
        }

        public void Clear(Graphics g)
        {
            // Keeps the Graphics for this paint. Every draw call fails until Clear has been called
            // at least once.
            lastUsedGraph = g;
            Color col = Color.FromArgb(51, 51, 51);
            g.Clear(col);
        }

        public void SetView(double wCenterX, double wCenterY, double newScale, double newAngle, int pCenterX, int pCenterY)
        {
            worldCenterX = wCenterX;
            worldCenterY = wCenterY;
            viewScale = newScale;
            viewAngle = newAngle;
            pixCenterX = pCenterX;
            pixCenterY = pCenterY;

            cosA = Math.Cos(viewAngle);
            sinA = Math.Sin(viewAngle);
        }

        public void SetStyle(double w, int r, int g, int b, double a)
        {
            // Alpha goes from 0..1 to a byte by scaling with 255, so 0.2 gives 51. Values outside
            // 0..1 wrap when cast instead of clamping.
            byte aByte = (byte)(a * 255);
            col1 = Color.FromArgb(255, 255, 255);
            col2 = Color.FromArgb(r, g, b);
            col1a = Color.FromArgb(0, 255, 255, 255);
            col2a = Color.FromArgb(aByte, r, g, b);
            thicc = (float)w;
        }

        public void SetOnlyLineWidth(float w)
        {
            thicc = w;
        }

        //Drawing Functions

        public void DrawLine(double x0, double y0, double x1, double y1)
        {
            //color stuff
            Color lineCol;
            Color col1Used;
            // A zero-length line gets the fully transparent colour, so it draws nothing visible.
            if (x0 == x1 && y0 == y1)
            {
                lineCol = col1a;
                col1Used = col1a;
            }
            else
            {
                lineCol = col2a;
                col1Used = col1;
            }

            //point stuff
            GetPointUsingView(x0, y0, out x0, out y0);
            GetPointUsingView(x1, y1, out x1, out y1);

            //draw
            using (Pen p = new Pen(lineCol))
            {
                p.Width = thicc;
                lastUsedGraph.DrawLine(p, (float)(x0), (float)(y0), (float)(x1), (float)(y1));
            }
        }
        public void DrawPlus(double x, double y, double r)
        {
            GetPointUsingView(x, y, out x, out y);
            // The plus spans 1.5 times the radius on screen. Example: r = 2 at scale 10 gives a 30
            // pixel arm-to-arm length.
            double lenOfSide = Math.Abs(viewScale * r) * 2 * .75;
            using (Pen p = new Pen(col2))
            {
                // A zero radius switches to the white colour.
                if (r == 0)
                {
                    p.Color = col1;
                }
                lenOfSide = Math.Abs(viewScale * r) * 2 * .75;
                p.Width = thicc;
                p.StartCap = LineCap.Round;
                p.EndCap = LineCap.Round;

                //vertical line
                lastUsedGraph.DrawLine(p,
                    (float)(x),
                    (float)(y - (lenOfSide / 2)),
                    (float)(x),
                    (float)(y + (lenOfSide / 2))
                );
                //horitonzal line
                lastUsedGraph.DrawLine(p,
                    (float)(x - (lenOfSide / 2)),
                    (float)(y),
                    (float)(x + (lenOfSide / 2)),
                    (float)(y)
                );
            }
        }
        public void DrawCross(double x, double y, double r)
        {
            GetPointUsingView(x, y, out x, out y);
            double lenOfSide = Math.Abs(viewScale * r) * 2 * .75;
            using (Pen p = new Pen(col2))
            {
                if (r == 0)
                {
                    p.Color = col1;
                }
                lenOfSide = Math.Abs(viewScale * r) * 2 * .75;
                p.Width = thicc;
                p.StartCap = LineCap.Round;
                p.EndCap = LineCap.Round;

                double lo2 = lenOfSide / 2;
                lastUsedGraph.DrawLine(p, (float)(x - lo2), (float)(y - lo2), (float)(x + lo2), (float)(y + lo2));
                lastUsedGraph.DrawLine(p, (float)(x - lo2), (float)(y + lo2), (float)(x + lo2), (float)(y - lo2));
            }
        }
        public void DrawCircle(double x, double y, double r)
        {
            GetPointUsingView(x, y, out x, out y);
            double lenOfSide = Math.Abs(viewScale * r * 2);
            using (Pen p = new Pen(col2))
            {
                if (r == 0)
                {
                    p.Color = col1;
                }
                lenOfSide = Math.Abs(viewScale * r * 2);
                p.Width = thicc;

                lastUsedGraph.DrawEllipse(p,
                    (float)(x - lenOfSide / 2),
                    (float)(y - lenOfSide / 2),
                    (float)(lenOfSide),
                    (float)(lenOfSide)
                );
            }
        }
        /// <summary>
        /// The square rotates with the view angle added to its own angle. Its centre is pushed by
        /// half the pen width.
        /// </summary>
        public void DrawSquare(double x, double y, double l, double ang)
        {
            //these arent meant to be thicc modifiers, they are just places for intermediate results
            GetPointUsingView(x, y, out x, out y);
            double lenOfSide = Math.Abs(viewScale * l);
            using (Pen p = new Pen(col2))
            {
                if (l == 0)
                {
                    p.Color = col1;
                }
                ang = ang + viewAngle;
                double cosA = Math.Cos(ang);
                double sinA = Math.Sin(ang);
                lenOfSide = Math.Abs(viewScale * l);
                p.Width = thicc;

                double x0 = x + thicc / 2;
                double y0 = y + thicc / 2;
                double xh1 = (lenOfSide / 2) * sinA;
                double yh1 = (lenOfSide / 2) * cosA;
                double xh2 = (lenOfSide / 2) * cosA;
                double yh2 = -(lenOfSide / 2) * sinA;

                lastUsedGraph.DrawLine(p, (float)(x0 + xh1 + xh2), (float)(y0 + yh1 + yh2), (float)(x0 - xh1 + xh2), (float)(y0 - yh1 + yh2));
                lastUsedGraph.DrawLine(p, (float)(x0 - xh1 + xh2), (float)(y0 - yh1 + yh2), (float)(x0 - xh1 - xh2), (float)(y0 - yh1 - yh2));
                lastUsedGraph.DrawLine(p, (float)(x0 - xh1 - xh2), (float)(y0 - yh1 - yh2), (float)(x0 + xh1 - xh2), (float)(y0 + yh1 - yh2));
                lastUsedGraph.DrawLine(p, (float)(x0 + xh1 - xh2), (float)(y0 + yh1 - yh2), (float)(x0 + xh1 + xh2), (float)(y0 + yh1 + yh2));
            }
        }

        /// <summary>
        /// Rotates the corners around the world origin, then goes through DrawLine, which applies
        /// the view again. With a non-zero view angle the box is therefore rotated twice.
        /// </summary>
        public void DrawAABB(double x0, double x1, double y0, double y1)
        {
            double tx0 = x0;
            double ty0 = y0;
            double tx1 = x1;
            double ty1 = y1;
            double lox0 = tx0 * cosA - ty0 * sinA;
            double loy0 = tx0 * sinA + ty0 * cosA;
            double hix0 = tx1 * cosA - ty0 * sinA;
            double hiy0 = tx1 * sinA + ty0 * cosA;
            double lox1 = tx0 * cosA - ty1 * sinA;
            double loy1 = tx0 * sinA + ty1 * cosA;
            double hix1 = tx1 * cosA - ty1 * sinA;
            double hiy1 = tx1 * sinA + ty1 * cosA;

            DrawLine(lox0, loy0, hix0, hiy0);
            DrawLine(hix0, hiy0, hix1, hiy1);
            DrawLine(lox1, loy1, hix1, hiy1);
            DrawLine(lox0, loy0, lox1, loy1);
        }
        public void DrawFrame(double x, double y, double a, double r)
        {
            // The axis length is the world length 2r scaled to pixels. The y terms are subtracted
            // because screen y points down.
            float lenOfSide = (float)(2 * Math.Abs(viewScale * r));
            double cosA = Math.Cos(a);
            double sinA = Math.Sin(a);
            GetPointUsingView(x, y, out x, out y);

            using (Pen p = new Pen(col2))
            {
                p.Width = thicc;

                lastUsedGraph.DrawLine(p, (float)(x), (float)(y), (float)(x + lenOfSide * cosA), (float)(y - lenOfSide * sinA));
                lastUsedGraph.DrawLine(p, (float)(x), (float)(y), (float)(x - lenOfSide * sinA), (float)(y - lenOfSide * cosA));
            }
        }
        public void DrawString(double x, double y, string s)
        {
            using (Font ff = new Font("helvetica", 9))
            {
                GetPointUsingView(x, y, out x, out y);
                brush.Color = Color.Black;

                lastUsedGraph.DrawString(s, ff, brush, new PointF((float)(x), (float)(y)));
            }
        }

        /// <summary>
        /// Always draws the same 90-degree arc starting at 90 degrees inside the padded bounding
        /// box of the three points. It ignores their angles.
        /// </summary>
        public void DrawCircularArc(double x0, double y0, double x1, double y1, double x2, double y2, double r)
        {
            if (r == 0)
            {
                return;
            }

            using (Pen p = new Pen(col2))
            {
                double minX = Math.Min(x0, Math.Min(x1, x2)) - r;
                double minY = Math.Min(y0, Math.Min(y1, y2)) - r;
                double maxX = Math.Max(x0, Math.Max(x1, x2)) + r;
                double maxY = Math.Max(y0, Math.Max(y1, y2)) + r;

                GetPointUsingView(minX, minY, out minX, out minY);
                GetPointUsingView(maxX, maxY, out maxX, out maxY);

                p.Width = thicc;

                lastUsedGraph.DrawArc(p, (float)minX, (float)minY, (float)(maxX - minX), (float)(maxY - minY), 90, 90);
            }
        }

        public void FillDoubleTriangle(double x0, double y0, double x1, double y1, double x2, double y2,
            double x0a, double y0a, double x1a, double y1a, double x2a, double y2a)
        {
            PointF[] points = new PointF[6];
            double temp;
            GetPointUsingView(x0, y0, out temp, out y0); points[0].X = (float)temp; points[0].Y = (float)y0;
            GetPointUsingView(x1, y1, out temp, out y1); points[1].X = (float)temp; points[1].Y = (float)y1;
            GetPointUsingView(x2, y2, out temp, out y2); points[2].X = (float)temp; points[2].Y = (float)y2;
            GetPointUsingView(x0a, y0a, out temp, out y0a); points[3].X = (float)temp; points[3].Y = (float)y0a;
            GetPointUsingView(x1a, y1a, out temp, out y1a); points[4].X = (float)temp; points[4].Y = (float)y1a;
            GetPointUsingView(x2a, y2a, out temp, out y2a); points[5].X = (float)temp; points[5].Y = (float)y2a;

            // Each face blends from transparent at its first point to the style colour at its
            // second.
            using (LinearGradientBrush lb = new LinearGradientBrush(points[0], points[3], col1a, col2a))
            {
                lastUsedGraph.FillPolygon(lb, new PointF[] { points[0], points[1], points[2] });
            }
            using (LinearGradientBrush lb = new LinearGradientBrush(points[1], points[4], col1a, col2a))
            {
                lastUsedGraph.FillPolygon(lb, new PointF[] { points[1], points[4], points[3] });
            }
            using (LinearGradientBrush lb = new LinearGradientBrush(points[1], points[4], col1a, col2a))
            {
                lastUsedGraph.FillPolygon(lb, new PointF[] { points[1], points[4], points[5] });
            }
            using (LinearGradientBrush lb = new LinearGradientBrush(points[1], points[5], col1a, col2a))
            {
                lastUsedGraph.FillPolygon(lb, new PointF[] { points[1], points[5], points[2] });
            }
            using (LinearGradientBrush lb = new LinearGradientBrush(points[2], points[5], col1a, col2a))
            {
                lastUsedGraph.FillPolygon(lb, new PointF[] { points[2], points[5], points[3] });
            }
            using (LinearGradientBrush lb = new LinearGradientBrush(points[2], points[3], col1a, col2a))
            {
                lastUsedGraph.FillPolygon(lb, new PointF[] { points[2], points[3], points[0] });
            }
        }

        public void FillDoubleSquare(double x0, double y0, double x1, double y1,
            double x0a, double y0a, double x1a, double y1a)
        {
            PointF[] points = new PointF[8];
            double temp;
            GetPointUsingView(x0, y0, out temp, out y0); points[0].X = (float)temp; points[0].Y = (float)y0;
            // The y0 value is already converted on the line above, so this call converts it a
            // second time.
            GetPointUsingView(x1, y0, out temp, out y0); points[1].X = (float)temp; points[1].Y = (float)y0;
            GetPointUsingView(x1, y1, out temp, out y1); points[2].X = (float)temp; points[2].Y = (float)y1;
            GetPointUsingView(x0, y1, out temp, out y1); points[3].X = (float)temp; points[3].Y = (float)y1;
            GetPointUsingView(x0a, y0a, out temp, out y0a); points[4].X = (float)temp; points[4].Y = (float)y0a;
            GetPointUsingView(x1a, y0a, out temp, out y0a); points[5].X = (float)temp; points[5].Y = (float)y0a;
            GetPointUsingView(x1a, y1a, out temp, out y1a); points[6].X = (float)temp; points[6].Y = (float)y1a;
            GetPointUsingView(x0a, y1a, out temp, out y1a); points[7].X = (float)temp; points[7].Y = (float)y1a;

            using (LinearGradientBrush lb = new LinearGradientBrush(points[0], points[4], col1a, col2a))
            {
                lastUsedGraph.FillPolygon(lb, new PointF[] { points[0], points[1], points[5], points[4] });
            }
            using (LinearGradientBrush lb = new LinearGradientBrush(points[1], points[5], col1a, col2a))
            {
                lastUsedGraph.FillPolygon(lb, new PointF[] { points[1], points[2], points[6], points[5] });
            }
            using (LinearGradientBrush lb = new LinearGradientBrush(points[2], points[6], col1a, col2a))
            {
                lastUsedGraph.FillPolygon(lb, new PointF[] { points[2], points[3], points[7], points[6] });
            }
            using (LinearGradientBrush lb = new LinearGradientBrush(points[3], points[7], col1a, col2a))
            {
                lastUsedGraph.FillPolygon(lb, new PointF[] { points[3], points[0], points[4], points[7] });
            }
        }

        public void FillTriangle(double x0, double y0, double x1, double y1, double x2, double y2)
        {
            PointF[] points = new PointF[3];
            double temp;
            GetPointUsingView(x0, y0, out temp, out y0); points[0].X = (float)temp; points[0].Y = (float)y0;
            GetPointUsingView(x1, y1, out temp, out y1); points[1].X = (float)temp; points[1].Y = (float)y1;
            GetPointUsingView(x2, y2, out temp, out y2); points[2].X = (float)temp; points[2].Y = (float)y2;

            // Triangles use the shared brush with the style's alpha colour.
            brush.Color = col2a;
            lastUsedGraph.FillPolygon(brush, points);
        }

        //helper stuff
        void GetPointUsingView(double x, double y, out double tx, out double ty)
        {
            tx = x - worldCenterX;
            ty = y - worldCenterY;

            double x2 = tx * cosA - ty * sinA;
            double y2 = tx * sinA + ty * cosA;

            x2 = pixCenterX + viewScale * (x2);
            y2 = pixCenterY - viewScale * (y2);

            tx = x2;
            ty = y2;
        }
    }
}
