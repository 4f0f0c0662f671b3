/*
 * Removes coincident Revit points from a list in place, keeping the first point of each match and
 * the original order, and returns how many remain.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace YCRevitCode.XYZUtility
{
    /// <summary>
    /// 点集的通用方法
    /// </summary>
    public static class XYZUtilityMethod
    {
        /// <summary>
        /// 判断两点重合的容差（英尺）
        /// </summary>
        private const double m_dTolerance = 1.0e-6;

        /// <summary>
        /// 去掉重合的点，保持原有顺序，返回去重后的个数
        /// </summary>
        /// <param name="lstPoint">点集</param>
        /// <returns></returns>
        public static int CompressArray(List<XYZ> lstPoint)
        {
            List<XYZ> lstResult = new List<XYZ>();
            foreach (XYZ pt in lstPoint)
            {
                // Each point is compared with every point kept so far, so (0,0,0),
                // (0,0,0.0000001), (2,0,0) keeps two points.
                if (!lstResult.Exists(ptKept => ptKept.IsAlmostEqualTo(pt, m_dTolerance)))
                {
                    lstResult.Add(pt);
                }
            }
            lstPoint.Clear();
            lstPoint.AddRange(lstResult);
            return lstPoint.Count;
        }
    }
}
