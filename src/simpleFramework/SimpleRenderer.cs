/*
 * Draws onto lastUsedGraph through a view transform held in fields. SetView stores the world
 * centre, scale, angle and pixel centre, and caches cos and sin of the angle. GetPointUsingView
 * uses them to map each world point to pixels, with y flipped so larger world y moves up the
 * screen. Every drawing method maps its points first and then uses the current colours and line
 * width: col1 and col2 for pen strokes, col1a and col2a as gradient ends for the double fills.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TestApp.simpleFramework
{
    public partial class SimpleRenderer
    {
        double viewScale;
        double worldCenterX, worldCenterY;
        int pixCenterX, pixCenterY;
        double viewAngle;
        /// <summary>
        /// Cached from viewAngle (radians) by SetView, so GetPointUsingView does no trigonometry
        /// per point.
        /// </summary>
        double cosA, sinA;

        Color col1;
        Color col2;
        Color col1a;
        Color col2a;
        /// <summary>
        /// Pen width used by DrawSquare; SetOnlyLineWidth changes it without touching colours.
        /// </summary>
        float thicc;

        Graphics lastUsedGraph;
        SolidBrush brush;

        /// <summary>
        /// Must run whenever the angle changes, because cosA and sinA are refreshed only here.
        /// </summary>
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

        public void SetOnlyLineWidth(float w)
        {
            thicc = w;
        }

        //Drawing Functions

        /// <summary>
        /// The square rotates with the view angle added to its own angle.
        /// </summary>
        public void DrawSquare(double x, double y, double l, double ang)
        {
            //these arent meant to be thicc modifiers, they are just places for intermediate results
            GetPointUsingView(x, y, out x, out y);
            double lenOfSide = Math.Abs(viewScale * l);
            using (Pen p = new Pen(col2))
            {
                // A zero side length collapses the square to a point and switches the pen to col1.
                if (l == 0)
                {
                    p.Color = col1;
                }
                ang = ang + viewAngle;
                // These locals hide the view's cosA and sinA for the rest of the block, so the
                // corners use the square's combined angle.
                double cosA = Math.Cos(ang);
                double sinA = Math.Sin(ang);
                lenOfSide = Math.Abs(viewScale * l);
                p.Width = thicc;

                // x and y now hold pixel coordinates, and the half-side offsets are applied in
                // pixels. At combined angle 0, l=10 and scale 1, xh1=0, yh1=5, xh2=5 and yh2=0,
                // giving corners at the centre plus or minus 5 in each axis.
                double x0 = x;
                double y0 = y;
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
        /// Fills a filled triangle and a surrounding shape between two triangles. Points 0 to 2 are
        /// the first triangle and 3 to 5 the second, all mapped to pixels. It fills the first
        /// triangle and five triangles that join its corners to the second's. Each polygon gets its
        /// own brush, blending col1a to col2a along a line from one of the first triangle's points
        /// to one of the second's, and is disposed by its using block.
        /// </summary>
        public void FillDoubleTriangle(double x0, double y0, double x1, double y1, double x2, double y2,
            double x0a, double y0a, double x1a, double y1a, double x2a, double y2a)
        {
            PointF[] points = new PointF[6];
            double temp;
            // x goes through temp while each y parameter is overwritten with its pixel y. The
            // input y is passed by value before the out write, so the mapping still reads the
            // original.
            GetPointUsingView(x0, y0, out temp, out y0); points[0].X = (float)temp; points[0].Y = (float)y0;
            GetPointUsingView(x1, y1, out temp, out y1); points[1].X = (float)temp; points[1].Y = (float)y1;
            GetPointUsingView(x2, y2, out temp, out y2); points[2].X = (float)temp; points[2].Y = (float)y2;
            GetPointUsingView(x0a, y0a, out temp, out y0a); points[3].X = (float)temp; points[3].Y = (float)y0a;
            GetPointUsingView(x1a, y1a, out temp, out y1a); points[4].X = (float)temp; points[4].Y = (float)y1a;
            GetPointUsingView(x2a, y2a, out temp, out y2a); points[5].X = (float)temp; points[5].Y = (float)y2a;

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

        /// <summary>
        /// Treats (x0,y0)-(x1,y1) and (x0a,y0a)-(x1a,y1a) as two axis-aligned world rectangles.
        /// Points 0 to 3 and 4 to 7 are their corners in the same order, mapped to pixels. Four
        /// quads, one per side, join each inner edge to the matching outer edge, so the inner
        /// rectangle's area itself is not filled.
        /// </summary>
        public void FillDoubleSquare(double x0, double y0, double x1, double y1,
            double x0a, double y0a, double x1a, double y1a)
        {
            PointF[] points = new PointF[8];
            double temp, tempY;
            GetPointUsingView(x0, y0, out temp, out tempY); points[0].X = (float)temp; points[0].Y = (float)tempY;
            GetPointUsingView(x1, y0, out temp, out tempY); points[1].X = (float)temp; points[1].Y = (float)tempY;
            GetPointUsingView(x1, y1, out temp, out tempY); points[2].X = (float)temp; points[2].Y = (float)tempY;
            GetPointUsingView(x0, y1, out temp, out tempY); points[3].X = (float)temp; points[3].Y = (float)tempY;
            GetPointUsingView(x0a, y0a, out temp, out tempY); points[4].X = (float)temp; points[4].Y = (float)tempY;
            GetPointUsingView(x1a, y0a, out temp, out tempY); points[5].X = (float)temp; points[5].Y = (float)tempY;
            GetPointUsingView(x1a, y1a, out temp, out tempY); points[6].X = (float)temp; points[6].Y = (float)tempY;
            GetPointUsingView(x0a, y1a, out temp, out tempY); points[7].X = (float)temp; points[7].Y = (float)tempY;

            // Each side's gradient runs from an inner corner to its matching outer corner, so the
            // blend goes across the band.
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

        //helper stuff
        void GetPointUsingView(double x, double y, out double tx, out double ty)
        {
            // Example: world centre (100,50), scale 2, angle 0 and pixel centre (400,300). The
            // world point (110,60) becomes (10,10), then 400+20=420 and 300-20=280.
            tx = x - worldCenterX;
            ty = y - worldCenterY;

            // Rotates the offset from the world centre by the view angle before scaling.
            double x2 = tx * cosA - ty * sinA;
            double y2 = tx * sinA + ty * cosA;

            x2 = pixCenterX + viewScale * (x2);
            // Subtracting here is what flips y between world and screen.
            y2 = pixCenterY - viewScale * (y2);

            tx = x2;
            ty = y2;
        }
    }
}
