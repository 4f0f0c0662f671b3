using Autodesk.Revit.DB;

namespace RENSANOR
{
    /// <summary>
    /// 预览中要画的一条线：线、颜色、线宽
    /// </summary>
    public class CurveInfo
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="curve">线</param>
        /// <param name="color">颜色</param>
        /// <param name="fLineWidth">线宽</param>
        public CurveInfo(Curve curve, PenColor color, float fLineWidth)
        {
            CurveObj = curve;
            Color = color;
            LineWidth = fLineWidth;
        }

        /// <summary>
        /// 线
        /// </summary>
        public Curve CurveObj { get; }

        /// <summary>
        /// 颜色
        /// </summary>
        public PenColor Color { get; }

        /// <summary>
        /// 线宽
        /// </summary>
        public float LineWidth { get; }
    }
}
