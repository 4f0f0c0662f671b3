using System.Collections.Generic;
using System.Linq;

namespace YCCodeBase.StringUtility
{
    /// <summary>
    /// 字符串工具方法
    /// </summary>
    public static class StringUtilityMethod
    {
        /// <summary>
        /// 依次连接字符串集合
        /// </summary>
        /// <param name="lstStr">字符串集合</param>
        /// <returns>连接后的字符串</returns>
        public static string MergeListString(List<string> lstStr)
        {
            return string.Concat(lstStr);
        }

        /// <summary>
        /// 去掉字符串中的全部空白字符
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns>去掉空白后的字符串</returns>
        public static string RemoveSpace(this string str)
        {
            return new string(str.Where(ch => !char.IsWhiteSpace(ch)).ToArray());
        }
    }
}
