namespace YCCodeBase.Math
{
    /// <summary>
    /// 数值计算
    /// </summary>
    public static class MathUtility
    {
        /// <summary>
        /// 两数之差不超过容差时视为相等
        /// </summary>
        /// <param name="dA">数a</param>
        /// <param name="dB">数b</param>
        /// <param name="dTolerance">容差</param>
        /// <returns></returns>
        public static bool IsEqual(double dA, double dB, double dTolerance)
        {
            return System.Math.Abs(dA - dB) <= dTolerance;
        }

        /// <summary>
        /// 是否为奇数
        /// </summary>
        /// <param name="nSource">整数</param>
        /// <returns></returns>
        public static bool IsOdd(int nSource)
        {
            return nSource % 2 != 0;
        }
    }
}
