using Autodesk.Revit.DB;

namespace YC.Revit
{
    /// <summary>
    /// 曲线的扩展方法
    /// </summary>
    public static class CurveExtension
    {
        /// <summary>
        /// 取曲线的端点：0为起点，1为终点
        /// </summary>
        /// <param name="curve">曲线</param>
        /// <param name="nIndex">端点序号</param>
        /// <returns></returns>
        public static XYZ GetYCEndPoint(this Curve curve, int nIndex)
        {
            return curve.GetEndPoint(nIndex);
        }
    }
}
