namespace Transfer.Utils
{
    /// <summary>
    /// 通用换算
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// 毫米换算为英尺
        /// </summary>
        /// <param name="dMM">毫米值</param>
        /// <returns></returns>
        public static double MMToFeet(double dMM)
        {
            return dMM / 304.8;
        }
    }
}
