using System.Collections.Generic;
using System.Linq;

namespace YC.LIB
{
    /// <summary>
    /// 集合的扩展方法
    /// </summary>
    public static class CollectionExtension
    {
        /// <summary>
        /// 集合为null或没有元素时返回true
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">集合</param>
        /// <returns></returns>
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }
    }
}
