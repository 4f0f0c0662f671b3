using System.Text.RegularExpressions;

namespace Assist
{
    /// <summary>
    /// 输入字符串的数字校验
    /// </summary>
    public static class StringUtil
    {
        /// <summary>
        /// 是否为正整数
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public static bool IsPositiveInteger(string str)
        {
            int n;
            // The pattern rules out signs, spaces and decimals, TryParse rejects anything above
            // int.MaxValue, and n > 0 rejects "0" and "000".
            return Regex.IsMatch(str, "^[0-9]+$") && int.TryParse(str, out n) && n > 0;
        }

        /// <summary>
        /// 是否为正实数
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public static bool IsPositiveReal(string str)
        {
            double d;
            // Accepts "5", "5." and ".5" but no sign or exponent; d > 0 rejects "0" and "0.0".
            return Regex.IsMatch(str, @"^([0-9]+\.?[0-9]*|\.[0-9]+)$") && double.TryParse(str, out d) && d > 0;
        }
    }
}
