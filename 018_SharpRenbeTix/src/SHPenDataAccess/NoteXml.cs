/*
 * Maps a note's manifest XML to a NoteDetail plus a list of preview file names, and back again.
 * The member names of Tag and Attr are used as the element and attribute names, so renaming a
 * member changes the file format. Reading uses the GetXml* helpers of XmlAccess with element paths
 * built by TagToString, and the preview Image elements are collected separately. ToXml builds the
 * whole tree in one expression, using XOriginalElement and XPreviewElement for the variable parts.
 * NoteManifest builds an instance from index.xml and saves the ToXml output back to it.
 */
using System;
using System.Xml.Linq;
using System.Drawing;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Globalization;
using Sharp.RenbeTix.SHPenUtility;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.SHPenDataAccess
{
	/// <summary>
	/// IANotePadアプリケーション用の情報ファイルサポートクラス
	/// </summary>
	/// <remarks>
	/// このクラスには現在のアプリケーションに依存したものが含まれているので
	/// 他のアプリケーションでは使用できません。
	/// </remarks>
	internal class NoteXml : XmlAccess
	{
		/// <summary>
		/// Prefixes and extension shared with NoteManifest to form page and bookmark preview file
		/// names.
		/// </summary>
		public const string PreviewPrefix = "PRV_";
		public const string PreviewPrefixBookMark = "BM_";
		public const string PreviewExtention = ".png";
        /// <summary>
        /// Each member name is written as an XML attribute name. Type and Filename appear on more
        /// than one element, so their meaning depends on the element.
        /// </summary>
        public enum Attr
        {
            None,
            /// <summary>スキーマのバージョン</summary>
            Version,
            /// <summary>情報ファイルのid</summary>
            ID,
            /// <summary>情報ファイルの名</summary>
            Contents,
            /// <summary>通常のページの高さ</summary>
            Height,
            /// <summary>通常のページの幅</summary>
            Width,
            /// <summary>通常のページのグリッドの間隔</summary>
            Interval,
            /// <summary>通常のページのグリッドの種類</summary>
            Type,
            /// <summary>通常のページの背景色</summary>
            Color,
            /// <summary>通常のページの背景画像の展開方式</summary>
            Fittype,
            /// <summary>通常のページの背景</summary>
            Filename,
        }
        /// <summary>
        /// Member names are written as element names and also make up the paths passed to the
        /// GetXml* helpers, with Swsx as the root.
        /// </summary>
        public enum Tag
        {
            /// <summary>ノートの情報</summary>
            Swsx,
            /// <summary>メモの情報</summary>
            Note,
            /// <summary>読み込まれたファイルの情報</summary>
            Original,
            /// <summary>情報ファイルの名</summary>
            Name,
            /// <summary>ノートの生成日時</summary>
            Createdate,
            /// <summary>ノートの最終閲覧日時</summary>
            Viewdate,
            /// <summary>ノートの最終更新日時</summary>
            Updatedate,
            /// <summary>ノートのページのプレビュー情報</summary>
            Preview,
            /// <summary>ノートのページのプレビューの情報</summary>
            Image,
            /// <summary>新規ページを作った時の情報</summary>
            Config,
            /// <summary>新規ページを作った時の情報</summary>
            PageDefault,
            /// <summary>通常のページのグリッドの情報</summary>
            Grid,
            /// <summary>通常のページの背景色</summary>
            Background,
            /// <summary>通常のページの背景</summary>
            Template,
        }
		#region プロパティフィールド
        /// <summary>情報ファイル名</summary>
        public NoteDetail Note { get { return note; } }
        /// <summary>情報ファイルのId</summary>
        public string NoteId { get { return note.NoteId; } }
        /// <summary>
        /// Set by either constructor, and NoteId reads through it.
        /// </summary>
        NoteDetail note;
        /// <summary>情報ファイルのプレビューの一覧</summary>
		public Collection<string> PreviewList;
		#endregion

		#region コンストラクタ
		/// <summary>XMLからデータを初期化します。</summary>
		/// <remarks>swsxのxmlデータを使ってデータを初期化します。
		/// targetにはメモが保存されているフォルダが含まれているパスを渡してください。
		/// 複数のファイルが含まれているフォルダには対応していません。</remarks>
		/// <param name="swsxDocument">swsxファイルのXML</param>
		/// <param name="directory">メモが保存されているフォルダ</param>
		/// <see cref="NoteXml"/>
		/// <exception cref="SHPenException.Errors.Parameter">xmlがnull</exception>
		public NoteXml(XDocument swsxDocument, string directory, int noteIndex)
		{
			// The arguments below are positional, so their order must follow the parameters of
			// NoteDetail's constructor. Each value is looked up by a path from the Swsx root.
			if (swsxDocument == null) { throw new SHPenException(SHPenException.Errors.Parameter); }
			
			//xmlへデータの振分
			note = new NoteDetail(
				GetXmlText(
					swsxDocument,
					TagToString(Tag.Swsx, Tag.Note),
					AttrToString(Attr.ID)),
				GetXmlText(
					swsxDocument,
					TagToString(Tag.Swsx, Tag.Note, Tag.Name)),
				noteIndex,
				GetXmlText(swsxDocument, TagToString(Tag.Swsx), AttrToString(Attr.Version)),
				GetXmlFileTypes(
					swsxDocument,
					TagToString(Tag.Swsx, Tag.Original),
					AttrToString(Attr.Type)
                ),
				GetXmlText(
					swsxDocument,
					TagToString(Tag.Swsx, Tag.Original),
					AttrToString(Attr.Filename)),
				0,
				0,
				GetXmlDate(
					swsxDocument,
					TagToString(Tag.Swsx, Tag.Note, Tag.Createdate)),
				GetXmlDate(
					swsxDocument,
					TagToString(Tag.Swsx, Tag.Note , Tag.Viewdate)),
				GetXmlDate(
					swsxDocument,
					TagToString(Tag.Swsx, Tag.Note , Tag.Updatedate)),
				GetXmlBgTypes(
					swsxDocument,
					TagToString(Tag.Swsx, Tag.Config, Tag.PageDefault),
					AttrToString(Attr.Type)
                ),
				GetXmlDouble(
					swsxDocument,
					TagToString(Tag.Swsx, Tag.Config, Tag.PageDefault),
					AttrToString(Attr.Width)),
				GetXmlDouble(
					swsxDocument,
					TagToString(Tag.Swsx, Tag.Config, Tag.PageDefault),
					AttrToString(Attr.Height)),
				GetXmlInt(
					swsxDocument,
					TagToString(Tag.Swsx, Tag.Config, Tag.PageDefault, Tag.Grid),
					AttrToString(Attr.Interval)),
				GetXmlText(
					swsxDocument,
					TagToString(Tag.Swsx, Tag.Config, Tag.PageDefault, Tag.Grid),
					AttrToString(Attr.Type)),
				GetXmlText(
					swsxDocument,
					TagToString(Tag.Swsx, Tag.Config, Tag.PageDefault, Tag.Background),
					AttrToString(Attr.Color)),
				GetXmlFitTypes(
					swsxDocument,
					TagToString(Tag.Swsx, Tag.Config, Tag.PageDefault, Tag.Background, Tag.Template),
					AttrToString(Attr.Fittype)
                ),
				GetXmlText(
					swsxDocument, TagToString(Tag.Swsx, Tag.Config, Tag.PageDefault, Tag.Background, Tag.Template),
					AttrToString(Attr.Filename)
                )
			);

			//プレビューは複数あるので個別に。
			PreviewList = GetXmlPreview(swsxDocument);
		}

		/// <summary>NoteDetailからデータを初期化します。</summary>
		/// <param name="noteDetail">nullでないインスタンスを渡してください。</param>
		/// <param name="preview">nullでないインスタンスを渡してください</param>
		/// <seealso cref="NoteXml"/>
		/// <exception cref="SHPenException.Errors.Parameter">noteがnull</exception>
		public NoteXml(NoteDetail noteDetail, Collection<string> preview)
		{
            // Both arguments must be non-null. The references are stored as given, so later
            // changes to the preview collection show up in ToXml.
            if (noteDetail == null || preview == null)
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
            note = noteDetail;
            PreviewList = preview;
		}

		#endregion
		#region メソッド
		/// <summary>
		/// Turns enum values into their names in the given order to form an element path. (Swsx,
		/// Note, Name) gives {"Swsx", "Note", "Name"}.
		/// </summary>
		private string[] TagToString(params Tag[] tags)
		{
			Collection<string> tmp = new Collection<string>();
			foreach (Tag tag in tags) {
				tmp.Add(tag.ToString());
			}
			return tmp.ToArray();
		}
		private string AttrToString(Attr attr) { return attr.ToString(); }
		/// <summary>
		/// XML上からプレビューを切り離した時に使用する。
		/// </summary>
		/// <param name="document"></param>
		/// <returns></returns>
		private Collection<string> GetXmlPreview(XDocument document)
		{
			Collection<string> result = new Collection<string>();
			// The path Swsx, Note, Preview under which the Image elements are expected.
			string[] xElementPreview = TagToString(Tag.Swsx, Tag.Note , Tag.Preview);
			XContainer prevEl = document;
			XElement element = null;
			//階層深く潜って探す。
			foreach (string tag in xElementPreview)
            {
				element = prevEl.Element(tag);
				// Stops at the first missing element. prevEl then stays at the deepest element
				// found, and Image children are searched there instead of failing.
				if (element == null) { break; }
				prevEl = element;
			}
			XContainer containerElement = prevEl;
			// Each Image child adds its Filename attribute exactly as stored. An Image element
			// without Filename makes .Value throw.
			foreach (XElement preview in containerElement.Elements(Tag.Image.ToString()))
            {
				string imageName = preview.Attribute(Attr.Filename.ToString()).Value;
				result.Add(imageName);
			}

			return result;
		}
		/// <summary>
		/// インスタンスからXMLの作成
		/// </summary>
		/// <returns></returns>
		public XDocument ToXml(string dbName)
		{
			// Declares XML 1.0, UTF-8 and standalone.
			XDeclaration decl = new XDeclaration("1.0", "utf-8", "true");
			// Swsx carries the Version attribute, the Original element, the Note element with its
			// ID, Contents, name, dates and previews, and Config/PageDefault with the size, grid
			// and background settings. Dates are held as tick counts and are written through
			// DateTimeFormat. Dates and page sizes use the invariant culture, so the output does
			// not depend on the machine's locale.
			XDocument xml = new XDocument(decl, new object[1] {
                new XElement(Tag.Swsx.ToString(), new object[4] {
                    new XAttribute(Attr.Version.ToString(), note.Version),
                    XOriginalElement(note.OriginalType, note.OriginalFileName),
                    new XElement(Tag.Note.ToString(), new object[7] {
                        new XAttribute(Attr.ID.ToString(), note.NoteId),
                        new XAttribute(Attr.Contents.ToString(), dbName),
                        new XElement(Tag.Name.ToString(), note.NoteName),
                        new XElement(Tag.Createdate.ToString(), new DateTime(note.CreateDate).ToString(DateTimeFormat, CultureInfo.InvariantCulture)),
                        new XElement(Tag.Viewdate.ToString(), new DateTime(note.ViewDate).ToString(DateTimeFormat, CultureInfo.InvariantCulture)),
                        new XElement(Tag.Updatedate.ToString(), new DateTime(note.UpdateDate).ToString(DateTimeFormat, CultureInfo.InvariantCulture)),
                        new XElement(Tag.Preview.ToString(), XPreviewElement(PreviewList))
                    }),
                    new XElement(Tag.Config.ToString(), new XElement(Tag.PageDefault.ToString(), new object[] {
                        new XAttribute(Attr.Height.ToString(), note.PageDefaultHeight.ToString(CultureInfo.InvariantCulture)),
                        new XAttribute(Attr.Width.ToString(), note.PageDefaultWidth.ToString(CultureInfo.InvariantCulture)),
                        new XAttribute(Attr.Type.ToString(), ((BackgroundTypes)note.PageDefaultBgType).ToString()),
                        new XElement(Tag.Grid.ToString(), new object[] {
                            new XAttribute(Attr.Interval.ToString(), note.PageDefaultGridInterval),
                            new XAttribute(Attr.Type.ToString(), note.PageDefaultGridDash),
                        }),
                        new XElement(Tag.Background.ToString(), new object[] {
                            new XAttribute(Attr.Color.ToString(), note.PageDefaultBgColor),
                            new XElement(Tag.Template.ToString(), new object[] {
                                new XAttribute(Attr.Fittype.ToString(), ((FitTypes)note.PageDefaultBgFitType).ToString()),
                                new XAttribute(Attr.Filename.ToString(), note.PageDefaultBgFileName),
                            })
                        }),
                    })),
                }),
            });
			return xml;
		}
        /// <summary>
        /// Originalのタグのインスタンスを作る
        /// </summary>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <returns></returns>
		private XElement XOriginalElement(int type, string name)
        {
			// The stored int is cast to FileTypes and written as its enum name.
			FileTypes fileType = (FileTypes)type;
			XElement root;
            // Only a PDF original records its file name, and other types write only the Type
            // attribute.
            if (fileType == FileTypes.Pdf)
            {
                root = new XElement(Tag.Original.ToString(), new object[]
                {
                    new XAttribute(Attr.Type.ToString(), fileType.ToString()),
                    new XAttribute(Attr.Filename.ToString(), name)
                });
            }
            else
            {
                root = new XElement(Tag.Original.ToString(), new object[]
                {
                    new XAttribute(Attr.Type.ToString(), fileType.ToString())
                });
            }
			return root;
		}
        /// <summary>
        /// Previewタグのインスタンスを作る
        /// </summary>
        /// <param name="previewList"></param>
        /// <returns></returns>
		private XElement[] XPreviewElement(Collection<string> previewList)
		{
			// Builds one Image element per list entry, passing each entry to
			// ImageUtility.GetFileName with PreviewPrefix and PreviewExtention to form the
			// Filename attribute.
			List<XElement> result = new List<XElement>();
			foreach (string preview in previewList) {
				string previewName = ImageUtility.GetFileName(PreviewPrefix, preview, PreviewExtention);
				result.Add(new XElement(Tag.Image.ToString(), new XAttribute(Attr.Filename.ToString(), previewName)));
			}
			// An empty list gives an empty array, so the Preview element is written with no
			// children.
			return result.ToArray();
		}
		#endregion
	}
}
