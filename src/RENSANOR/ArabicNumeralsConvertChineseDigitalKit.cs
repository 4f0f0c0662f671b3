/*
 * Converts whole numbers between Arabic digits and Chinese numeral text using fixed digit and unit
 * tables, with no other state. NumToChn splits the value into four-digit sections from low to
 * high, writes each section through SectionToChn with its group unit, and inserts a single 零 where
 * zeros fall between written digits. ChnToNum reads the text left to right, keeping a pending
 * digit, a section total and a grand total that 十百千, 万 and 亿 fold together.
 */
using System;

namespace RENSANOR
{
    /// <summary>
    /// 阿拉伯数字与中文数字互转
    /// </summary>
    public static class ArabicNumeralsConvertChineseDigitalKit
    {
        /// <summary>
        /// 中文数字：零到九
        /// </summary>
        private const string m_strDigit = "零一二三四五六七八九";

        /// <summary>
        /// 四位一节内的单位：个、十、百、千
        /// </summary>
        private static readonly string[] m_arSectionUnit = { "", "十", "百", "千" };

        /// <summary>
        /// 节的单位：个、万、亿、万亿
        /// </summary>
        private static readonly string[] m_arGroupUnit = { "", "万", "亿", "万亿" };

        /// <summary>
        /// 阿拉伯数字转中文数字，如"12"→"十二"，"-2"→"负二"，"0"→"零"；不是整数时抛出异常
        /// </summary>
        /// <param name="strArabic">阿拉伯数字</param>
        /// <returns>中文数字</returns>
        public static string NumToChn(string strArabic)
        {
            // Convert.ToInt64 throws on text that is not an integer or is outside the long range;
            // a null string converts to 0 and so yields "零".
            long lNum = Convert.ToInt64(strArabic);
            if (lNum < 0)
            {
                return "负" + NumToChn((-lNum).ToString());
            }
            if (lNum == 0)
            {
                return "零";
            }

            // 从低到高每四位一节
            int[] arSection = new int[m_arGroupUnit.Length];
            // The section array has four slots, so values of up to 16 digits fit; e.g. 100000
            // gives sections [0, 10] and a count of 2.
            int nGroupCount = 0;
            while (lNum > 0)
            {
                arSection[nGroupCount] = (int)(lNum % 10000);
                lNum /= 10000;
                nGroupCount++;
            }

            string strRes = "";
            bool bNeedZero = false;
            for (int i = nGroupCount - 1; i >= 0; i--)
            {
                int nSection = arSection[i];
                if (nSection == 0)
                {
                    // A zero section only calls for a 零 when higher digits are already written; a
                    // zero lowest section sets the flag, but the loop ends, so no trailing 零
                    // appears, e.g. 100000 → "十万".
                    bNeedZero = strRes.Length > 0;
                    continue;
                }
                // 高位已有数字且本节不足千或中间有空节时补"零"
                if (strRes.Length > 0 && (bNeedZero || nSection < 1000))
                {
                    strRes += "零";
                }
                // Example 10005: sections [5, 1] give "一万", then 5 < 1000 adds "零", which gives
                // "一万零五".
                strRes += SectionToChn(nSection) + m_arGroupUnit[i];
                bNeedZero = false;
            }

            // "一十"开头读作"十"
            if (strRes.StartsWith("一十"))
            {
                // Only a leading "一十" is shortened, so 12 → "十二", while 110 stays "一百一十".
                strRes = strRes.Substring(1);
            }
            return strRes;
        }

        /// <summary>
        /// 中文数字转阿拉伯数字，如"十二"→12，"二十一"→21，"负二"→-2
        /// </summary>
        /// <param name="strChinese">中文数字（零一二三四五六七八九十百千万亿）</param>
        /// <returns>数值</returns>
        public static long ChnToNum(string strChinese)
        {
            // A leading 负 negates the value of the rest, e.g. "负二" → -2.
            if (strChinese.StartsWith("负"))
            {
                return -ChnToNum(strChinese.Substring(1));
            }
            long lTotal = 0;
            long lSection = 0;
            long lNumber = 0;
            foreach (char ch in strChinese)
            {
                // A character that is neither in the digit table nor a known unit is skipped.
                int nDigit = m_strDigit.IndexOf(ch);
                if (nDigit >= 0)
                {
                    // A digit replaces the pending value, so a 零 just clears it before the next
                    // digit.
                    lNumber = nDigit;
                }
                else if (ch == '十' || ch == '百' || ch == '千')
                {
                    long lUnit = ch == '十' ? 10 : (ch == '百' ? 100 : 1000);
                    // "十二"的"十"前面省略了"一"
                    lSection += (lNumber == 0 ? 1 : lNumber) * lUnit;
                    lNumber = 0;
                }
                else if (ch == '万')
                {
                    // 万 scales everything gathered since the last 亿, e.g. "十二万": 十 gives 10, 二 is
                    // pending 2, then (10+2)×10000 = 120000.
                    lSection = (lSection + lNumber) * 10000;
                    lNumber = 0;
                }
                else if (ch == '亿')
                {
                    // 亿 scales the running total as well, then starts a fresh section.
                    lTotal = (lTotal + lSection + lNumber) * 100000000;
                    lSection = 0;
                    lNumber = 0;
                }
            }
            return lTotal + lSection + lNumber;
        }

        /// <summary>
        /// 一节（1到9999）转中文数字，中间的零读一个"零"
        /// </summary>
        /// <param name="nSection">一节的数值</param>
        /// <returns>中文数字</returns>
        private static string SectionToChn(int nSection)
        {
            string strRes = "";
            bool bZero = false;
            for (int nPos = 3; nPos >= 0; nPos--)
            {
                // Picks out the digit at the thousands, hundreds, tens or ones place in turn, e.g.
                // 1005 yields 1, 0, 0, 5.
                int nDigit = nSection / (int)Math.Pow(10, nPos) % 10;
                if (nDigit == 0)
                {
                    // Zeros before the first written digit are dropped, and any run of zeros after
                    // it sets one pending 零, so 1005 → "一千零五".
                    bZero = strRes.Length > 0;
                    continue;
                }
                if (bZero)
                {
                    strRes += "零";
                    bZero = false;
                }
                strRes += m_strDigit[nDigit] + m_arSectionUnit[nPos];
            }
            return strRes;
        }
    }
}
