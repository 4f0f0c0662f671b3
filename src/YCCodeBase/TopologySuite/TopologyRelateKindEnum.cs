namespace YCCodeBase.TopologySuite
{
    /// <summary>
    /// 两个多边形（第一个相对第二个）的拓扑关系
    /// </summary>
    public enum TopologyRelateKindEnum
    {
        /// <summary>
        /// 相离
        /// </summary>
        DISJOINT,

        /// <summary>
        /// 仅边界接触
        /// </summary>
        TOUCH,

        /// <summary>
        /// 内部部分重叠
        /// </summary>
        OVERLAP,

        /// <summary>
        /// 第一个包含第二个
        /// </summary>
        CONTAIN,

        /// <summary>
        /// 第一个在第二个之内
        /// </summary>
        WITHIN,

        /// <summary>
        /// 两者相同
        /// </summary>
        EQUAL
    }
}
