using Autodesk.Revit.DB;

namespace YC.Revit.RevitExtension
{
    /// <summary>
    /// 直线的创建
    /// </summary>
    public static class YCLineEx
    {
        /// <summary>
        /// 由起点、终点创建有界直线（过短时抛出异常）
        /// </summary>
        /// <param name="ptStart">起点</param>
        /// <param name="ptEnd">终点</param>
        /// <returns></returns>
        public static Line YCGetBound(XYZ ptStart, XYZ ptEnd)
        {
            return Line.CreateBound(ptStart, ptEnd);
        }
    }
}
