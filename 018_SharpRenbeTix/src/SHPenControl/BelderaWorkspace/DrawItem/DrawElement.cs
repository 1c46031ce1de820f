/*
 * Base for drawn objects stored as Object elements, with helpers its subclasses share: converting
 * colors to and from six-digit strings, parsing numbers, enums and the transparency flag with
 * fallbacks, and writing the Object start tag and placement attributes. Load<T> is the common part
 * of the subclasses' Create methods: it sets parent and callbacks, then reads from the given
 * reader. On reading, the start tag sets the id before the base attributes and fires the find
 * callback; a self-closing Object completes there, and any other Object completes at its end tag.
 * VectorsElement and Vectors hold pen strokes as point lists for data-contract serialization.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenControl.BelderaWorkspace.DrawItem
{
    /// <summary>
    /// 描画オブジェクト（Object 要素）の基底。id とグループ ID を持ち、子要素のない Object 要素の
    /// 読込を受け持つ（子要素を持つ PenItem は読込を上書きする）。
    /// </summary>
    [DataContract(Namespace = "")]
    [KnownType(typeof(DrawElement))]
    abstract class DrawElement : SheetElement
    {
        /// <summary>
        /// Required in the data contract, so serialized data without an Id is refused when it is
        /// read back.
        /// </summary>
        [DataMember(IsRequired = true)]
        public override int Id { get; set; }

        [DataMember(IsRequired = false)]
        public override int GroupId { get; set; }

        /// <summary>
        /// Nesting flag passed to checkInState for the Object start and end tags.
        /// </summary>
        bool inObject;

        /// <summary>
        /// 色を SWS の 6 桁の文字列にする（ParseColor の逆）。null は "NONE"。
        /// </summary>
        public static string GetColorString(Color? color)
        {
            // Red (R=255, G=0, B=0) comes out as "0000FF"; alpha is not written, so ParseColor's
            // 128 or 255 is not kept on a round trip.
            if (color.HasValue == false)
                return "NONE";
            // ParseColor reads the pairs as B, G, R.
            return string.Format(CultureInfo.InvariantCulture, "{0:X2}{1:X2}{2:X2}", color.Value.B, color.Value.G, color.Value.R);
        }

        /// <summary>
        /// SWS の 6 桁の色文字列を読む。"NONE" と空は null。
        /// </summary>
        public static new Color? ParseColor(string color, bool alpha)
        {
            // "NONE" is matched without regard to case, so "none" also yields null.
            if (string.IsNullOrEmpty(color) || color.Equals("NONE", StringComparison.CurrentCultureIgnoreCase))
                return null;
            // Any length other than six is an XML error; non-hex characters instead make
            // byte.Parse throw a FormatException.
            if (color.Length != 6)
                throw new SHPenException(SHPenException.Errors.Xml);
            byte a = (byte)(alpha ? 128 : 255);
            // For "0000FF" the pairs give b=0, g=0 and r=255, so red; the alpha is 128 when alpha
            // is true and 255 otherwise.
            byte b = byte.Parse(color.Substring(0, 2), NumberStyles.HexNumber);
            byte g = byte.Parse(color.Substring(2, 2), NumberStyles.HexNumber);
            byte r = byte.Parse(color.Substring(4, 2), NumberStyles.HexNumber);
            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>読み込む要素に親とイベントを渡し、reader の位置の要素を読む（各 Create の共通部分）。</summary>
        internal static T Load<T>(T element, XmlReader reader, IWorkspaceElements parent, FindWorkSpaceElement onFind, LoadWorkSpaceElement onLoad, LoadXmlComplete onComplete) where T : WorkspaceElement
        {
            // Parent and callbacks are set before loadXml, because the parse handlers call them
            // while reading.
            element.Parent = parent;
            element.OnFindItem = onFind;
            element.OnLoadItem = onLoad;
            element.OnLoadComplete = onComplete;
            element.loadXml(reader);
            return element;
        }

        /// <summary>Object 要素の開始と共通属性（id, type, 位置, 大きさ, 倍率, 回転）を書く。</summary>
        protected static void WriteStart(XmlWriter writer, DrawElement element, string type)
        {
            // The subclass supplies the type text; id and placement are written straight after it,
            // before any subclass attributes.
            writer.WriteStartElement("Object");
            writer.WriteAttributeString("id", element.Id.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("type", type);
            WritePlacement(writer, element);
        }

        /// <summary>位置・大きさ・倍率・回転・反転の属性（Object と Group で共通）を書く。</summary>
        internal static void WritePlacement(XmlWriter writer, SheetElement element)
        {
            // Invariant culture keeps '.' as the decimal separator whatever the machine's locale.
            writer.WriteAttributeString("x", element.PosX.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("y", element.PosY.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("rotation", element.Rotation.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("width", element.Width.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("height", element.Height.ToString(CultureInfo.InvariantCulture));
            // Magnification carries a trailing percent sign, so a stretch of 150 is written as
            // "150%".
            writer.WriteAttributeString("magnification_x", element.StretchX.ToString(CultureInfo.InvariantCulture) + "%");
            writer.WriteAttributeString("magnification_y", element.StretchY.ToString(CultureInfo.InvariantCulture) + "%");
            writer.WriteAttributeString("reverse", element.Reverse.ToString());
        }

        /// <summary>SWS の透過チェック（"0" = 不透明、正の値 = 半透明）を読む。</summary>
        protected static bool ParseTransparency(string value)
        {
            int flag;
            // Only a positive integer counts as semi-transparent: "1" gives true, while "0", "-1",
            // empty, null or "abc" give false.
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out flag) && flag > 0;
        }

        protected static double ParseDouble(string value, double fallback = 0)
        {
            double result;
            // "1.5" gives 1.5; "1,5", empty or null give the fallback, which is 0 unless one is
            // passed.
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : fallback;
        }

        protected static T ParseEnum<T>(string value, T fallback) where T : struct
        {
            T result;
            // A missing or unrecognized name gives the fallback instead of throwing.
            return Enum.TryParse(value, out result) ? result : fallback;
        }

        protected override void parseStartElementInner(XmlReader reader)
        {
            // The id attribute must be present and an integer, because int.Parse throws otherwise;
            // it is set before the base reads the shared attributes.
            Id = int.Parse(reader.GetAttribute("id"), CultureInfo.InvariantCulture);
            base.parseStartElementInner(reader);
        }

        protected override bool parseStartElement(XmlReader reader)
        {
            if (reader.Depth != 0 || reader.LocalName != "Object")
                throw new SHPenException(SHPenException.Errors.Xml);
            // Loaded takes checkInState's result; when it is true, the load callback fires right
            // after the find callback and false is returned.
            Loaded = checkInState(reader.NodeType, AcceptEmpty.Allow, reader, ref inObject);
            parseStartElementInner(reader);
            onFindItem(this);
            if (Loaded)
                onLoadItem(this);
            return !Loaded;
        }

        protected override bool parseEndElement(XmlReader reader)
        {
            if (reader.Depth != 0 || reader.LocalName != "Object")
                throw new SHPenException(SHPenException.Errors.Xml);
            // Ends a non-empty Object; the load callback fires once per element, either here or in
            // parseStartElement.
            checkInState(reader.NodeType, AcceptEmpty.Allow, reader, ref inObject);
            Loaded = true;
            onLoadItem(this);
            return false;
        }
    }

    /// <summary>ペンの 1 本の線（点列）</summary>
    [DataContract(Namespace = "")]
    class VectorsElement
    {
        [DataMember]
        public StrokeElement StrokeElement { get; private set; }

        public VectorsElement(StylusPointCollection points)
        {
            // Each line wraps its stylus points in a single StrokeElement.
            StrokeElement = new StrokeElement(points);
        }
    }

    /// <summary>ペンの線の集まり</summary>
    [CollectionDataContract(Namespace = "", ItemName = "Vector")]
    class Vectors : List<VectorsElement>
    {
    }
}
