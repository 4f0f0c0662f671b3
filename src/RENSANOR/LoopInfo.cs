/*
 * Holds a curve loop and, when it has exactly four curves, derives min and max XY corners from
 * their start points, with Z forced to 0.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using YCRGeometry;

namespace RENSANOR
{
    class LoopInfo
    {
        private double m_dEps = 0.0001;
        public List<Curve> Curves { get; } = new List<Curve>() ;
        public XYZ RectMin { get; private set; } = new XYZ() ;
        public XYZ RectMax { get; private set; } = new XYZ();
        public LoopInfo(List<Curve> lstCurves , double dEps = 0.0001)
        {
            m_dEps = dEps;
            Curves = lstCurves;
            GetRect();
        }
        private void GetRect()
        {
            // With any other count, RectMin and RectMax keep their origin defaults.
            if (Curves.Count != 4)
                return;

            RectMin = new XYZ(double.MaxValue, double.MaxValue, 0);
            RectMax = new XYZ(double.MinValue, double.MinValue, 0);

            for(int i=0;i<4;i++)
            {
                XYZ tempPt = Curves[i].GetEndPoint(0);
                // A start point replaces RectMin only if neither X nor Y exceeds the current one
                // beyond m_dEps; the first always passes against MaxValue, so an axis-aligned
                // rectangle keeps its lower-left corner.
                if (Geometry.Lessthan_Or_Equal(tempPt.X, RectMin.X, m_dEps) && Geometry.Lessthan_Or_Equal(tempPt.Y, RectMin.Y, m_dEps))
                {
                    RectMin = new XYZ(tempPt.X, tempPt.Y, 0);
                }
                if (Geometry.Greaterthan_Or_Equal(tempPt.X, RectMax.X, m_dEps) && Geometry.Greaterthan_Or_Equal(tempPt.Y, RectMax.Y, m_dEps))
                {
                    RectMax = new XYZ(tempPt.X, tempPt.Y, 0);
                }
            }
        }
    }
}
