/*
 * Reduces a contour to two integers for export: its reference edge's serial ID and a type flag (0
 * regular, 1 filled, -1 border). Any other contour type leaves the flag at 0.
 */
namespace TestApp.editor.DCEL
{
    //used for exporting to bundle file, cant use regions
    public class DCEL_ContourRecord
    {
        public int refedgeID;
        public int typeflag;

        public DCEL_ContourRecord(DCEL_Contour contour)
        {
            refedgeID = contour.referenceEdge.serialID;
            if (contour.contourType == ContourType.regular)
            {
                typeflag = 0;
            }
            else if (contour.contourType == ContourType.filled)
            {
                typeflag = 1;
            }
            else if (contour.contourType == ContourType.border)
            {
                typeflag = -1;
            }
        }
    }
}
