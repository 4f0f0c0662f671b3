/*
 * Converts a length from internal feet into a chosen display unit with one fixed factor per unit,
 * e.g. 10 ft → 3048 mm or 3.048 m.
 */
using Autodesk.Revit.DB;

namespace RENSANOR
{
    /// <summary>
    /// 长度单位换算
    /// </summary>
    internal static class Unit
    {
        /// <summary>
        /// 把API内部单位（英尺）的值换算为指定的显示单位
        /// </summary>
        /// <param name="to">显示单位</param>
        /// <param name="dValue">英尺值</param>
        /// <returns></returns>
        public static double CovertFromAPI(DisplayUnitType to, double dValue)
        {
            switch (to)
            {
                case DisplayUnitType.DUT_MILLIMETERS:
                    return dValue * 304.8;
                case DisplayUnitType.DUT_METERS:
                    return dValue * 0.3048;
                case DisplayUnitType.DUT_CENTIMETERS:
                    return dValue * 30.48;
                case DisplayUnitType.DUT_DECIMAL_INCHES:
                    return dValue * 12;
                // A display unit not listed, feet included, returns the value unchanged.
                default:
                    return dValue;
            }
        }
    }
}
