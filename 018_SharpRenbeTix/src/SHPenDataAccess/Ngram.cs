/*
 * Prepares text for full-text indexing and search. Sentence normalizes input by narrowing
 * full-width letters and digits, lowercasing, replacing reserved ASCII symbols with full-width
 * ones and removing spaces. conv then splits a string into space-separated overlapping 2-character
 * grams, and ConvForSearch appends a wildcard when the result is shorter than one gram.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    class Ngram
    {
        public const int N = 2;

        /// <summary>
        /// For "abcd" the loop runs i = 0..2 and yields "ab bc cd"; input shorter than N is
        /// returned as is, so "a" stays "a" and "" stays "". The trims drop the space appended
        /// after the last gram. input must not be null, since Length is read directly.
        /// </summary>
        public static string conv(string input)
        {
            string retStr = "";
            if (input.Length < N)
            {
                retStr = input;
            }
            else
            {
                for (int i = 0; i < input.Length - (N - 1); i++)
                {
                    retStr += input.Substring(i, N) + " ";
                }
            }

            retStr = retStr.TrimStart();
            retStr = retStr.TrimEnd();
            return retStr;
        }

        /// <summary>
        /// A result shorter than N gets "*" appended, so "a" becomes "a*" and "" becomes "*".
        /// </summary>
        public static string ConvForSearch(string input)
        {
            string retStr = conv(input);
            if (retStr.Length < N)
            {
                retStr += "*";
            }
            return retStr;
        }

        /// <summary>
        /// 全角→半角、小文字化
        /// </summary>
        public static string Sentence(string sentence)
        {
            try
            {
                Regex regex = new Regex("[０-９Ａ-Ｚａ-ｚ]");
                sentence = regex.Replace(sentence, new MatchEvaluator(strConv)).ToLower();
            }
            catch { }
            // If the regex step throws, the exception is swallowed and the reserved-symbol
            // replacement still runs on the unchanged text.
            return _fts.Aggregate(sentence, (current, reserved) => current.Replace(reserved[0], reserved[1]));
        }

        private static string strConv(System.Text.RegularExpressions.Match m)
        {
            return Microsoft.VisualBasic.Strings.StrConv(m.Value, Microsoft.VisualBasic.VbStrConv.Narrow, 0);
        }

        /// <summary>
        /// 全文検索用予約文字列
        /// </summary>
        static readonly string[][] _fts = new[]
            {
                new[] {"%", "％"},
                new[] {"$", "＄"},
                new[] {"!", "！"},
                new[] {"+", "＋"},
                new[] {"-", "－"},
                new[] {"=", "＝"},
                new[] {"\\", "￥"},
                new[] {".", "．"},
                new[] {",", "，"},
                new[] {"*", "＊"},
                new[] {"'", "’"},
                new[] {"\"", "”"},
                new[] {"@", "＠"},
                new[] {"#", "＃"},
                new[] {"&", "＆"},
                new[] {"(", "（"},
                new[] {")", "）"},
                new[] {"<", "＜"},
                new[] {">", "＞"},
                new[] {"{", "｛"},
                new[] {"}", "｝"},
                new[] {"~", "～"},
                new[] {"/", "／"},
                new[] {":", "："},
                new[] {";", "；"},
                new[] {"?", "？"},
                new[] {"|", "｜"},
                new[] {"_", "＿"},
                new[] {" ", ""}
            };
    }
}
