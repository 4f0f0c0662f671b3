/*
 * Filters a list of named items against a keyword, matching either the whole name or part of it,
 * optionally after RemoveSpace is applied to both sides. The constructor keeps the caller's list
 * itself, so later changes to that list show in later searches. Search keeps the stored order and
 * stops once the maximum count is reached.
 */
using System.Collections.Generic;

namespace YCCodeBase.StringUtility.FuzzySearchSuite
{
    /// <summary>
    /// 按名称搜索项
    /// </summary>
    public class FuzzySearchManger
    {
        /// <summary>
        /// 被搜索的项
        /// </summary>
        private List<ISearchItem> m_lstItem;

        /// <summary>
        /// 是否整体匹配：true名称等于关键词，false名称包含关键词
        /// </summary>
        private bool m_bMatchWhole;

        /// <summary>
        /// 是否忽略空白：比较前去掉名称和关键词中的空白
        /// </summary>
        private bool m_bIgnoreSpace;

        /// <summary>
        /// 最多返回的项数
        /// </summary>
        private int m_nMaxCount;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="lstItem">被搜索的项</param>
        /// <param name="bMatchWhole">是否整体匹配</param>
        /// <param name="bIgnoreSpace">是否忽略空白</param>
        /// <param name="nMaxCount">最多返回的项数</param>
        public FuzzySearchManger(List<ISearchItem> lstItem, bool bMatchWhole, bool bIgnoreSpace, int nMaxCount)
        {
            // The list reference is stored as is, with no copy made.
            m_lstItem = lstItem;
            m_bMatchWhole = bMatchWhole;
            m_bIgnoreSpace = bIgnoreSpace;
            m_nMaxCount = nMaxCount;
        }

        /// <summary>
        /// 搜索名称与关键词匹配的项，按原顺序，最多m_nMaxCount个
        /// </summary>
        /// <param name="strKeyWord">关键词</param>
        /// <returns>匹配的项（新的集合）</returns>
        public List<ISearchItem> Search(string strKeyWord)
        {
            List<ISearchItem> lstRes = new List<ISearchItem>();
            // The keyword is normalized once, before the loop.
            string strKey = m_bIgnoreSpace ? strKeyWord.RemoveSpace() : strKeyWord;
            foreach (ISearchItem item in m_lstItem)
            {
                // The count is checked before each item, so a maximum of 0 or less returns an
                // empty list.
                if (lstRes.Count >= m_nMaxCount)
                {
                    break;
                }
                string strName = m_bIgnoreSpace ? item.ItemName.RemoveSpace() : item.ItemName;
                // Both tests are ordinal and case-sensitive, and in contains mode an empty keyword
                // matches every name.
                bool bMatch = m_bMatchWhole ? strName == strKey : strName.Contains(strKey);
                if (bMatch)
                {
                    lstRes.Add(item);
                }
            }
            return lstRes;
        }
    }
}
