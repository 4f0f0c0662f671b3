using Autodesk.Revit.DB;

namespace TopologySearch
{
    /// <summary>
    /// 平面上的构件杆件，即一条线段
    /// </summary>
    public class Pole2D
    {
        /// <summary>
        /// 起点
        /// </summary>
        internal XYZ StartPoint { get; }

        /// <summary>
        /// 终点
        /// </summary>
        internal XYZ EndPoint { get; }

        private Pole2D(XYZ ptStart, XYZ ptEnd)
        {
            StartPoint = ptStart;
            EndPoint = ptEnd;
        }

        /// <summary>
        /// 新建杆件
        /// </summary>
        /// <param name="componentId">所属构件，搜索轮廓时不用</param>
        /// <param name="ptStart">起点</param>
        /// <param name="ptEnd">终点</param>
        /// <param name="dPositiveHalfWidth">正向半宽，轮廓线宽度为 0，搜索时不用</param>
        /// <param name="dNegativeHalfWidth">负向半宽，轮廓线宽度为 0，搜索时不用</param>
        public static Pole2D NewStructure2DPole(ElementId componentId, XYZ ptStart, XYZ ptEnd, double dPositiveHalfWidth, double dNegativeHalfWidth)
        {
            return new Pole2D(ptStart, ptEnd);
        }
    }
}
