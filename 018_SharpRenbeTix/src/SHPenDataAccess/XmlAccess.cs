/*
 * Base for readers that pull values out of an XDocument along a path of child element names,
 * optionally reading an attribute of the last element. GetXmlText does the walk and returns an
 * empty string when any step is missing. The typed getters parse that text and fall back to a
 * default instead of failing, except GetXmlDate, which tries three exact formats and throws when
 * none fits.
 */
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    /// <summary>
    /// XDocumentの値を取り出す処理
    /// </summary>
    internal abstract class XmlAccess
    {
        /// <summary>
        /// Two accepted timestamp layouts that differ only in the time separator, colons in the
        /// first and dots in the second.
        /// </summary>
        protected const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        protected const string DateTimeFormat2 = "yyyy-MM-dd HH.mm.ss";

        /// <summary>
        /// Win32 call returning the user's default locale id, used for the second date-parsing
        /// attempt.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int GetUserDefaultLCID();

        /// <summary>
        /// タグで指定した要素の値を取得する
        /// </summary>
        /// <param name="document">更新対象のドキュメント</param>
        /// <param name="tags">タグ要素</param>
        /// <returns>Out 検索結果</returns>
        protected string GetXmlText(XDocument document, string[] tags, string attr = null)
        {
            string result;
            var elem = default(XContainer);
            var child = default(XElement);

            // タグをたどって目的の要素を取得する
            elem = document;
            // Descends one child level per tag, taking the first matching element each time; the
            // first tag is matched against the root element. For example, {"note", "title"} on
            // <note><title>Hi</title></note> gives "Hi". A missing level, or an empty tags array,
            // leaves child null.
            foreach (var tag in tags)
            {
                child = elem.Element(tag);
                // 子要素が取得できないとき、処理を終了する
                if (child == null)
                {
                    break;
                }
                // 次につなげるため自身を設定する
                elem = child;
            }

            // 見つからない
            if (child == null)
            {
                // 空文字（Null禁止のためDatabaseアクセス可能にする）
                result = string.Empty;
            }
            // 値を指定しない場合は、Value全体を返す
            else if (attr == null)
            {
                // Value joins all descendant text, so an element with child elements returns their
                // text run together.
                result = child.Value;
            }
            // 値をStringで返す
            else
            {
                var x = child.Attribute(attr);

                // 属性がない
                if (x == null)
                {
                    result = string.Empty;
                }
                else
                {
                    result = x.Value;
                }
            }
            return result;
        }

        /// <summary>
        /// タグで指定した要素の値を数値型で取得する
        /// </summary>
        /// <param name="document">更新対象のドキュメント</param>
        /// <param name="tags">タグ要素</param>
        /// <returns>Out 検索結果 検索できなかったら0</returns>
        protected int GetXmlInt(XDocument document, string[] tags, string attr = null)
        {
            int buffer;
            // The TryParse result is ignored and it leaves 0 on failure, so missing, empty or
            // non-numeric text all read as 0. The overload used parses with the current culture.
            int.TryParse(this.GetXmlText(document, tags, attr), out buffer);
            return buffer;
        }

        /// <summary>
        /// タグで指定した要素の値を数値型で取得する
        /// </summary>
        /// <param name="document">更新対象のドキュメント</param>
        /// <param name="tags">タグ要素</param>
        /// <returns>Out 検索結果 検索できなかったら0</returns>
        protected double GetXmlDouble(XDocument document, string[] tags, string attr = null)
        {
            // 小数点を丸めすぎてしまうため、浮動小数点数の書式および、UNIXの書式に合わせる必要がある
            double buffer;
            // Invariant culture with sign, exponent and thousands allowed, so "1.5e3" reads 1500
            // on any locale; text that won't parse gives 0.
            double.TryParse(this.GetXmlText(document, tags, attr), NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out buffer);
            return buffer;
        }

        private static CultureInfo CurrentCultureInRegionalSettings()
        {
            // Uses the Windows user locale rather than the thread's CurrentCulture, which can be
            // set differently.
            return new CultureInfo(GetUserDefaultLCID());
        }

        /// <summary>
        /// タグで指定した要素の値を日時で取得する
        /// </summary>
        /// <param name="document">更新対象のドキュメント</param>
        /// <param name="tags">タグ要素</param>
        /// <returns>Out 検索成功 : 検索結果のTicks、値なし : 0</returns>
        protected long GetXmlDate(XDocument document, string[] tags, string attr = null)
        {
            var buffer = DateTime.MinValue;
            var time = this.GetXmlText(document, tags, attr);
            // A missing or empty value gives 0 ticks instead of a date.
            if (string.IsNullOrEmpty(time))
            {
                return 0L;
            }

            // DateTime.ParseExact()は指定通りに厳密に解釈するため、
            //　文字列で状態が一定じゃない場合にはTryParseExact()を使って解釈するようにした
            // データが保存されているフォルダにオリジナルの時間がありない場合はここでParseExatcでパースする
            try
            {
                // Spaces, newlines and tabs are trimmed before each attempt. The order is the
                // colon format under the invariant culture, then the same format under the
                // regional culture, then the dot format. A FormatException from the last attempt
                // reaches the caller.
                buffer = DateTime.ParseExact(time.Trim(' ', '\n', '\t'), DateTimeFormat, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                // ParseExatcでパースできなかった場合はローカルで再びParseExatcでパース実施
                try
                {
                    buffer = DateTime.ParseExact(time.Trim(' ', '\n', '\t'), DateTimeFormat, CurrentCultureInRegionalSettings());
                }
                catch (FormatException)
                {
                    buffer = DateTime.ParseExact(time.Trim(' ', '\n', '\t'), DateTimeFormat2, CultureInfo.InvariantCulture);
                }
            }

            // ParseExact without styles gives an unspecified-kind DateTime, so the ticks carry no
            // time-zone conversion.
            return buffer.Ticks;
        }

        /// <summary>
        /// タグで指定した要素の値をFitTypes値で取得する
        /// </summary>
        /// <param name="document">更新対象のドキュメント</param>
        /// <param name="tags">タグ要素</param>
        /// <returns>Out 検索結果 検索できなかったら0</returns>
        protected int GetXmlFitTypes(XDocument document, string[] tags, string attr = null)
        {
            var result = default(FitTypes);
            // An unknown or empty name leaves the enum default, whose number is returned.
            // Enum.TryParse also accepts numeric text, so "2" gives 2 even if no member has that
            // value.
            Enum.TryParse<FitTypes>(this.GetXmlText(document, tags, attr), out result);
            return (int)result;
        }

        /// <summary>
        /// ■GetXmlFileTypes : ファイル形式の取り出し
        /// </summary>
        protected int GetXmlFileTypes(XDocument document, string[] tags, string attr = null)
        {
            var result = default(FileTypes);
            // Same parsing as GetXmlFitTypes, against FileTypes.
            Enum.TryParse<FileTypes>(this.GetXmlText(document, tags, attr), out result);
            return (int)result;
        }

        /// <summary>
        /// タグで指定した要素の値を文字列先頭の英字に合わせてLineStyle値の設定をして取得する
        /// </summary>
        /// <param name="document">更新対象のドキュメント</param>
        /// <param name="tags">タグ要素</param>
        /// <returns>Out 検索結果 None"0"・Solid"0,0,…,0"・Dot"3,3,…,3"・Dash"8,8,…,8"・Custom‟X,X,…,X"</returns>
        public List<double> GetXmlLineStyle(XDocument document, string[] tags, string attr = null)
        {
            // Comma-separated numbers up to the first invalid entry; a missing element or
            // attribute gives an empty list.
            return DataUtility.TextToListStyle(this.GetXmlText(document, tags, attr));
        }

        protected int GetXmlBgTypes(XDocument document, string[] tags, string attr = null)
        {
            var result = default(BackgroundTypes);
            // Same parsing as GetXmlFitTypes, against BackgroundTypes.
            Enum.TryParse<BackgroundTypes>(GetXmlText(document, tags, attr), out result);
            return (int)result;
        }
    }
}
