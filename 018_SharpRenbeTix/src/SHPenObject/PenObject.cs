/*
 * Wraps a pen stroke drawing object on a page, stored through the shared BaseObject fields, and
 * keeps a search entry for the handwriting. Non-marker pens register their strokes with
 * InsertSearch when created from PenData and call UpdateSearch whenever Text is assigned.
 * Handwriting recognition runs in SetRecognition, which both RealyzeText and GetSearchText use.
 * GetData gathers the current property values into a new PenData.
 */
using System;
using System.Linq;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;
using Sharp.RenbeTix.SHPenDataAccess.Types;
using System.Windows.Ink;

namespace Sharp.RenbeTix.SHPenObject
{
	/// <summary>
	/// Marker pens are never added to search, neither at creation nor when Text changes.
	/// </summary>
	class PenObject : BaseObject, ISearchControl
	{
		#region constructor

		public PenObject(DataConnection connection, ObjectId id, ObjectDetail item) : base(connection, id, item)
		{
		}

		/// <summary>
		/// オブジェクトを初期化し、指定されているデータベースの接続とデータをアタッチします。
		/// </summary>
		/// <param name="connection">データベースへのコネクションの設定データ</param>
		/// <param name="parent">このオブジェクトのページのIDを指定します</param>
		/// <param name="data">使用するデータを指定します</param>
		/// <param name="id">オブジェクトのIDを指定します。指定がない場合には自動的に個別識別IDが生成されます</param>
		public PenObject(DataConnection connection, PageId parent, PenData data, ObjectId id = null) : base(connection, parent, data, ObjectTypes.Pen, id)
		{
			if (data.PenType != PenTypes.Marker) {
				// The note ID passed here is the grandparent of the object ID, two ParentId steps
				// up.
				InsertSearch(this, Strokes, ID.ParentId.ParentId.Value.ToString(), pageId, ID.Value.ToString());
			}
		}
		#endregion

		#region property

		public PenTypes PenType {
			// The pen kind is kept in the base class's integer AuxType field, so it round-trips by
			// casting.
			get { return (PenTypes)AuxType; }
			set { AuxType = (int)value; }
		}
		/// <summary>
		/// 線の太さを指定、取得します
		/// </summary>
		public new double Thickness {
			get { return base.Thickness; }
			set { base.Thickness = value; }
		}
		/// <summary>
		/// 認識結果テキストを指定、取得します
		/// </summary>
		public new string Text {
			get { return base.Text; }
			set {
				base.Text = value;
				if (PenType != PenTypes.Marker) {
					// Reads Text back after the base assignment, so search receives the stored
					// value.
					UpdateSearch(this, Text, noteId, pageId, ID.Value.ToString());
				}
			}
		}
		public new bool FitToCurve {
			get { return base.FitToCurve; }
			set { base.FitToCurve = value; }
		}
		#endregion

		#region public method

		/// <summary>
		/// 線の色を取得します
		/// </summary>
		public ColorData GetLineColor()
		{
			return LineColor;
		}

		/// <summary>
		/// 線の色を指定します
		/// </summary>
		public void SetLineColor(ColorData color)
		{
			LineColor = color;
		}

		public StrokeData GetStrokes()
		{
			return Strokes;
		}
		public void SetStrokes(StrokeData strokes)
		{
			Strokes = strokes;
		}
		public bool GetFitToCurve()
		{
			return FitToCurve;
		}
		public void SetFitToCurve(bool fitToCurve)
		{
			FitToCurve = fitToCurve;
		}

		/// <summary>
		/// データに必要な形への変換を行います
		/// </summary>
		public override BaseData GetData(bool isReference = true)
		{
			PenData data = new PenData(ObjectRect, Magnification, Rotation,
									   Opacity, Order, CreateDate, PenType, GetLineColor(), Thickness, Text, GetStrokes(), GetFitToCurve());
			return data;
		}

		public string RealyzeText()
		{
			StrokeCollection strokeCollection = GetStrokes();
			// Recognition gets a clone of the strokes, so the object's own strokes are not the
			// ones handed to the analyzer.
			return SetRecognition(strokeCollection.Clone());
		}

		string SetRecognition(StrokeCollection data)
		{
			// With no analyzer available, recognition yields null and nothing is analyzed.
			if (CharacterRecognition.Analyzer == null)
				return null;

			String resultString = null;
			String[] analysisResult = null;
			try {
				if (data != null) {
					//ストロークを解析対象に追加する
					CharacterRecognition.AddAnalyzeTarget(data);
					//解析した結果を配列で受け取る
					analysisResult = CharacterRecognition.Analyze();
					// Only the first result is used. A null or empty first entry leaves the result
					// null, and an empty array throws inside First, which the catch turns into a
					// null result.
					if (analysisResult != null && !analysisResult.First().Equals(""))
						//認識した文字列を取り出す
						resultString = analysisResult[0];

				}

			} catch (Exception e) {
				// Any failure is passed to SHPenException.Get and is not rethrown, so callers just
				// see null.
				SHPenException.Get(e);
			}

			return resultString;
		}
		#endregion

		#region ISearchControl Members

		public SearchTypes SearchType { get { return SearchTypes.InkAnalysis; } }

		public string GetSearchText(object sentence)
		{
			string str = Text;
			// Recognized or supplied text is cached through base.Text, which skips this class's
			// Text setter and so triggers no UpdateSearch. Other input types store whatever Text
			// already held.
			if (string.IsNullOrEmpty(str)) {
				if (sentence is StrokeCollection)
					str = SetRecognition(sentence as StrokeCollection);
				else if (sentence is string)
					str = sentence as string;
				base.Text = str;
			}

			return str;
		}

		#endregion
	}
}
