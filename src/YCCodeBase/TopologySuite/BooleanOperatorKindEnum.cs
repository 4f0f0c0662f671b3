namespace YCCodeBase.TopologySuite
{
    /// <summary>
    /// 多边形布尔运算的种类
    /// </summary>
    public enum BooleanOperatorKindEnum
    {
        /// <summary>
        /// 求交
        /// </summary>
        INTERSECTION
    }
}
