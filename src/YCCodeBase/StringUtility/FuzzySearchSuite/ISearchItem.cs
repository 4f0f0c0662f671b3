namespace YCCodeBase.StringUtility.FuzzySearchSuite
{
    /// <summary>
    /// 可被搜索的项
    /// </summary>
    public interface ISearchItem
    {
        /// <summary>
        /// 搜索时比较的名称
        /// </summary>
        string ItemName { get; }
    }
}
