namespace YCCodeBase.Math
{
    /// <summary>
    /// 单位换算（Revit内部长度单位为英尺）
    /// </summary>
    public static class UnitUtility
    {
        /// <summary>
        /// 毫米 -> 英尺
        /// </summary>
        /// <param name="dValue">毫米值</param>
        /// <returns></returns>
        public static double MMToFeet(double dValue)
        {
            return dValue / 304.8;
        }

        /// <summary>
        /// 英尺 -> 毫米
        /// </summary>
        /// <param name="dValue">英尺值</param>
        /// <returns></returns>
        public static double FeetToMM(double dValue)
        {
            return dValue * 304.8;
        }

        /// <summary>
        /// 平方英尺 -> 平方米
        /// </summary>
        /// <param name="dValue">平方英尺值</param>
        /// <returns></returns>
        public static double SquareFeetToSquareMeter(double dValue)
        {
            return dValue * 0.09290304;
        }

        /// <summary>
        /// 平方米 -> 平方英尺
        /// </summary>
        /// <param name="dValue">平方米值</param>
        /// <returns></returns>
        public static double SquareMeterToSquareFeet(double dValue)
        {
            return dValue / 0.09290304;
        }

        /// <summary>
        /// 角度 -> 弧度
        /// </summary>
        /// <param name="dValue">角度值</param>
        /// <returns></returns>
        public static double AngleToRadian(double dValue)
        {
            return dValue * System.Math.PI / 180.0;
        }

        /// <summary>
        /// 弧度 -> 角度
        /// </summary>
        /// <param name="dValue">弧度值</param>
        /// <returns></returns>
        public static double RadianToAngle(double dValue)
        {
            return dValue * 180.0 / System.Math.PI;
        }
    }
}
