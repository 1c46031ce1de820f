/*
 * Wraps a text box object on a page and keeps its text in search. The constructor copies the text
 * from TextData before calling InsertSearch, and every later Text assignment calls UpdateSearch.
 * The font and colour properties simply pass through to BaseObject. GetData builds a new TextData
 * from the current values. GetSearchText echoes a string argument and ignores the stored text.
 */
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;
using Sharp.RenbeTix.SHPenDataAccess.Types;

namespace Sharp.RenbeTix.SHPenObject
{
	class TextObject : BaseObject, ISearchControl
	{
		#region constructor

		public TextObject(DataConnection connection, ObjectId id, ObjectDetail item) : base(connection, id, item)
		{
		}

		/// <summary>
		/// オブジェクトを初期化し、指定されているデータベースの接続とデータをアタッチします。
		/// </summary>
		/// <param name="connection">データベースへのコネクションの設定データ</param>
		/// <param name="parent">このオブジェクトのページのIDを指定します</param>
		/// <param name="data">使用するデータを指定します</param>
		/// <param name="id">オブジェクトのIDを指定します。指定がない場合には自動的に個別識別IDが生成されます</param>
		public TextObject(DataConnection connection, PageId parent, TextData data, ObjectId id = null)
			: base(connection, parent, data, ObjectTypes.Text, id)
		{
			// コンストラクタで設定しておく項目
			base.Text = data.Text;
			// InsertSearch reads Text, so base.Text must be set above first. Setting base.Text
			// instead of the Text property keeps UpdateSearch from running before this insert.
			InsertSearch(this, Text, ID.ParentId.ParentId.Value.ToString(), pageId, ID.Value.ToString());
		}
		#endregion

		#region property

		/// <summary>
		/// フォント名を指定、取得します
		/// </summary>
		public new string FontName {
			get { return base.FontName; }
			set { base.FontName = value; }
		}
		/// <summary>
		/// フォントサイズを指定、取得します
		/// </summary>
		public new double FontSize {
			get { return base.FontSize; }
			set { base.FontSize = value; }
		}
		/// <summary>
		/// フォントの太字指定/取得します
		/// </summary>
		public new bool FontBold {
			get { return base.FontBold; }
			set { base.FontBold = value; }
		}
		/// <summary>
		/// フォントの斜体指定/取得します
		/// </summary>
		public new bool FontItalic {
			get { return base.FontItalic; }
			set { base.FontItalic = value; }
		}
		/// <summary>
		/// フォントの下線指定/取得します
		/// </summary>
		public new bool FontUnderline {
			get { return base.FontUnderline; }
			set { base.FontUnderline = value; }
		}
		/// <summary>
		/// 背景色を指定、取得します
		/// </summary>
		public new ColorData BackgroundColor {
			get { return base.BackgroundColor; }
			set { base.BackgroundColor = value; }
		}
		/// <summary>
		/// 行内での横方向の位置を指定、取得します
		/// </summary>
		public new AlignTypes AlignType {
			get { return base.AlignType; }
			set { base.AlignType = value; }
		}
		/// <summary>
		/// テキストを指定、取得します
		/// </summary>
		public new string Text {
			get { return base.Text; }
			set {
				base.Text = value;
				// Unlike pen objects, every text object updates search, with no type check.
				UpdateSearch(this, Text, noteId, pageId, ID.Value.ToString());
			}
		}
		#endregion

		#region public method

		/// <summary>
		/// 文字色を取得します
		/// </summary>
		public ColorData GetFontColor()
		{
			return FontColor;
		}

		/// <summary>
		/// 文字色を指定します
		/// </summary>
		public void SetFontColor(ColorData color)
		{
			FontColor = color;
		}

		/// <summary>
		/// データに必要な形への変換を行います
		/// </summary>
		public override BaseData GetData(bool isReference = true)
		{
			// Each call builds a fresh TextData from the live property values. Font colour comes
			// through GetFontColor.
			TextData data = new TextData(ObjectRect, Magnification, Rotation,
										 Opacity, Order, CreateDate,
										 FontName, FontSize, GetFontColor(),
										 FontBold, FontItalic, FontUnderline,
										 BackgroundColor, AlignType, Text);
			return data;
		}

		#endregion

		#region ISearchControl Members

		public SearchTypes SearchType { get { return SearchTypes.TextInput; } }

		public string GetSearchText(object sentence)
		{
			// Any non-string argument, including null, gives an empty string rather than the
			// object's Text.
			string txt = string.Empty;
			if (sentence is string)
				txt = sentence as string;

			return txt;
		}

		#endregion
	}
}
