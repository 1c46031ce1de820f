/*
 * Reads and writes a sheet's Background element as one of three kinds (image, solid color or
 * transparent), chosen by its type value. Create picks the matching subclass, gives it the parent
 * and the find/load callbacks, and passes the reader to loadXml. parseStartElement checks the
 * element, lets the subclass read its attributes and fires the find callback. The load callback
 * fires at once for a self-closing element, or otherwise at the end tag. Writing goes through
 * WriteElements, which emits the type attribute and then any attributes the subclass adds.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenControl.BelderaWorkspace
{
    /// <summary>
    /// シートの背景（Background 要素）。type 属性が BackGroundType の名前で、画像・色・透明のいずれか。
    /// </summary>
    [DataContract(Namespace = "")]
    [KnownType(typeof(BackGroundImage))]
    [KnownType(typeof(BackGroundColor))]
    [KnownType(typeof(BackGroundTransparent))]
    internal abstract class BackGroundSetting : WorkspaceElement
    {
        /// <summary>
        /// Member names are turned into XML attribute names with ToString, so renaming a member
        /// changes the attribute that is both read and written.
        /// </summary>
        protected enum BackgroundAttributes { type, file, fit, color }

        public abstract BackGroundType Type { get; }

        /// <summary>
        /// Background 要素のサブツリーから背景を作る。
        /// </summary>
        public static BackGroundSetting Create(BackGroundType type, XmlReader reader, IWorkspaceElements parent, FindWorkSpaceElement onFind = null, LoadWorkSpaceElement onLoad = null)
        {
            BackGroundSetting setting;
            // Any BackGroundType value outside the three cases is rejected as an XML error before
            // anything is read from the reader.
            switch (type)
            {
                case BackGroundType.Image: setting = new BackGroundImage(); break;
                case BackGroundType.Color: setting = new BackGroundColor(); break;
                case BackGroundType.Transparent: setting = new BackGroundTransparent(); break;
                default: throw new SHPenException(SHPenException.Errors.Xml);
            }
            // Parent and callbacks must be set before loadXml, because the parse handlers call
            // onFindItem and onLoadItem while reading.
            setting.Parent = parent;
            setting.OnFindItem = onFind;
            setting.OnLoadItem = onLoad;
            setting.loadXml(reader);
            return setting;
        }

        protected override bool parseStartElement(XmlReader reader)
        {
            // The Background element has to sit at depth 0 of the reader it is given, with exactly
            // that local name.
            if (reader.Depth != 0 || reader.LocalName != "Background")
                throw new SHPenException(SHPenException.Errors.Xml);
            parseAttributes(reader);
            onFindItem(this);
            // A self-closing Background has no end tag, so it is completed here and the method
            // returns false; a non-empty element returns true and waits for parseEndElement.
            if (reader.IsEmptyElement)
            {
                Loaded = true;
                onLoadItem(this);
            }
            return !Loaded;
        }

        protected override bool parseEndElement(XmlReader reader)
        {
            if (reader.Depth != 0 || reader.LocalName != "Background")
                throw new SHPenException(SHPenException.Errors.Xml);
            // Completes a Background that has content; the load callback always fires after the
            // find callback from the start tag.
            Loaded = true;
            onLoadItem(this);
            return false;
        }

        /// <summary>
        /// The base reads no attributes, so Color and Transparent backgrounds keep nothing but
        /// their type.
        /// </summary>
        protected virtual void parseAttributes(XmlReader reader) { }

        protected static void WriteStart(XmlWriter writer, BackGroundSetting setting)
        {
            writer.WriteStartElement("Background");
            // The type attribute is the enum name, for example "Image", which is the same text a
            // reader maps back to BackGroundType.
            writer.WriteAttributeString(BackgroundAttributes.type.ToString(), setting.Type.ToString());
        }

        /// <summary>背景要素を書く（種類ごとの属性を含む）。</summary>
        public static void WriteElements(XmlWriter writer, BackGroundSetting setting)
        {
            WriteStart(writer, setting);
            // Subclass attributes go after type and before the end tag, because attributes cannot
            // follow content.
            setting.writeAttributes(writer);
            writer.WriteEndElement();
        }

        protected virtual void writeAttributes(XmlWriter writer) { }
    }

    /// <summary>
    /// シートの背景画像（Background type="Image"）
    /// </summary>
    [DataContract(Namespace = "")]
    internal class BackGroundImage : BackGroundSetting
    {
        /// <summary>
        /// 背景画像の配置方法。EnumTypes.ConvertFitType が FitTypes に変換する。
        /// </summary>
        public enum FitType
        {
            Arrange,
            Center,
            FitSheet
        }

        public override BackGroundType Type { get { return BackGroundType.Image; } }

        /// <summary>配置方法</summary>
        [DataMember]
        public FitType Fit { get; set; }

        /// <summary>画像ファイルのパス（読込時は作業フォルダからの絶対パス）</summary>
        [DataMember]
        public string FileName { get; set; }

        protected override void parseAttributes(XmlReader reader)
        {
            // A relative file name is joined to BaseDirectory, so "bg.png" with base "C:\work"
            // becomes "C:\work\bg.png"; rooted paths, empty names or an empty base are left as
            // they are.
            string file = reader.GetAttribute(BackgroundAttributes.file.ToString());
            if (string.IsNullOrEmpty(file) == false && string.IsNullOrEmpty(BaseDirectory) == false && System.IO.Path.IsPathRooted(file) == false)
                file = System.IO.Path.Combine(BaseDirectory, file);
            FileName = file;
            string fit = reader.GetAttribute(BackgroundAttributes.fit.ToString());
            FitType parsed;
            // Enum.TryParse is case-sensitive here, so a missing fit attribute, or a value such as
            // "fitsheet", falls back to Center.
            Fit = Enum.TryParse(fit, out parsed) ? parsed : FitType.Center;
        }

        protected override void writeAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString(BackgroundAttributes.fit.ToString(), Fit.ToString());
            // Only the file name is written, so a loaded "C:\work\bg.png" is saved as "bg.png" and
            // resolved against the base directory again on the next load; fit is always written.
            if (string.IsNullOrEmpty(FileName) == false)
                writer.WriteAttributeString(BackgroundAttributes.file.ToString(), System.IO.Path.GetFileName(FileName));
        }

        /// <summary>画像背景の要素を書く。</summary>
        public static void WriteElements(XmlWriter writer, BackGroundImage image)
        {
            BackGroundSetting.WriteElements(writer, image);
        }
    }

    /// <summary>単色の背景（Background type="Color"）。読込側は色を使わず白い背景として扱う。</summary>
    [DataContract(Namespace = "")]
    internal class BackGroundColor : BackGroundSetting
    {
        /// <summary>
        /// Color adds no attributes, so it is written as just &lt;Background type="Color"/&gt;.
        /// </summary>
        public override BackGroundType Type { get { return BackGroundType.Color; } }
    }

    /// <summary>透明な背景（Background type="Transparent"）</summary>
    [DataContract(Namespace = "")]
    internal class BackGroundTransparent : BackGroundSetting
    {
        public override BackGroundType Type { get { return BackGroundType.Transparent; } }
    }
}
