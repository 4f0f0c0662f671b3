/*
 * Removes duplicates from a list in place, keeping each item's first occurrence and the original
 * order; equality comes from List.Contains, which uses the type's Equals, so the cost is
 * quadratic.
 */
using System.Collections.Generic;

namespace YCCodeBase.CommonUtility
{
    /// <summary>
    /// 泛型集合的通用方法
    /// </summary>
    public static class GenericUtilityMethod
    {
        /// <summary>
        /// 去掉列表中重复的项（按Contains判断），保持原有顺序，返回去重后的个数
        /// </summary>
        /// <typeparam name="T">项的类型</typeparam>
        /// <param name="lstSource">列表</param>
        /// <returns></returns>
        public static int CompressArrayByContains<T>(List<T> lstSource)
        {
            List<T> lstResult = new List<T>();
            foreach (T item in lstSource)
            {
                if (!lstResult.Contains(item))
                {
                    lstResult.Add(item);
                }
            }
            // The list is cleared and refilled rather than replaced, so the caller's reference
            // sees the result.
            lstSource.Clear();
            lstSource.AddRange(lstResult);
            return lstSource.Count;
        }
    }
}
