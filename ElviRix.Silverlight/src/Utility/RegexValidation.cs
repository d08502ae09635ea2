/*
 * Static helpers that run a regex pattern against a string, always ignoring case. One tests for a
 * match anywhere in the input; the other collects every matched substring in order.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ElviRix.Silverlight.Utility
{
    public class RegexValidation
    {
        /// <summary>
        /// 是否符合规则
        /// </summary>
        /// <param name="str_input"></param>
        /// <param name="pattern"></param>
        /// <returns></returns>
        public static bool IsPatternedString(string str_input, string pattern)
        {
            // IsMatch succeeds if the pattern matches any part of the input; the pattern needs ^
            // and $ anchors to test the whole string.
            return Regex.IsMatch(str_input, pattern, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// 从源字符串中获取匹配的字符串们
        /// </summary>
        /// <param name="str_input"></param>
        /// <param name="pattern"></param>
        /// <returns></returns>
        public static List<string> GetMatchedStrings(string str_input, string pattern)
        {
            List<string> _result = new List<string>();
            // Matches never overlap, and a pattern that can match empty text adds empty strings to
            // the result.
            MatchCollection _mc = Regex.Matches(str_input, pattern, RegexOptions.IgnoreCase);
            foreach (Match mch in _mc)
            {
                _result.Add(mch.Value);
            }
            return _result;
        }
    }
}
