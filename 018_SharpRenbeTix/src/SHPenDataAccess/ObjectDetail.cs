/*
 * ObjectDetail turns one drawing object on a page into one row of object_table and back again. One
 * constructor copies the fields out of pen data (pen, figure, line, text or image), and another
 * reads them from an IDataRecord. ToDb turns the properties into a column-keyed dictionary and
 * passes it through PickDb. The Selector enum names are the column names for reading, writing and
 * the Colums schema. Strokes move between the in-memory StrokeData and the stored Vectors form
 * through ConvertStrokeData and ConvertVectors, and CloneWithoutStroke copies every column except
 * strokes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Input;
using System.Windows.Ink;
using Sharp.RenbeTix.SHPenData;
using System.Windows;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenDataAccess
{
	/// <summary>
	/// Row model for object_table: each property matches one Selector column, and most columns are
	/// filled or left at their defaults depending on the kind of object.
	/// </summary>
	[Serializable]
	class ObjectDetail : BaseEntity
	{
		/// <summary>
		/// The table whose schema Colums gives; its rows point at page_table through the foreign
		/// key in Colums.
		/// </summary>
		public const string TableName = "object_table";

		public string ObjectId { get; set; }
		public string PageId { get; set; }
		/// <summary>
		/// Holds the int value of the id's ObjectType; GetObjectType casts it back to the enum.
		/// </summary>
		public int ObjectType { get; set; }
		/// <summary>
		/// The subtype depends on the kind of object: pen type, figure type or image type, -1 for
		/// an image object without image data, and 0 for line and text objects.
		/// </summary>
		public int AuxType { get; set; }
		public double Left { get; set; }
		public double Top { get; set; }
		public double Right { get; set; }
		public double Bottom { get; set; }
		public double ScaleX { get; set; }
		public double ScaleY { get; set; }
		public double Angle { get; set; }
		public int ReverseH { get; set; }
		public int ReverseV { get; set; }
		public string GroupId { get; set; }
		public int GroupOrder { get; set; }
		public long CreateDate { get; set; }
		/// <summary>
		/// The data constructor always writes 0 here; rows read from the database keep their stored
		/// value.
		/// </summary>
		public int Removed { get; set; }
		public StrokeData Strokes { get; set; }

		public string FillColor { get; set; }
		public string LineColor { get; set; }
		public double LineThickness { get; set; }
		/// <summary>
		/// Stored in a text column, converted both ways by GetLineStyle.
		/// </summary>
		public List<double> LineDash { get; set; }
		public int LineStartCap { get; set; }
		public int LineEndCap { get; set; }
		public double Opacity { get; set; }

		public string FontName { get; set; }
		public double FontSize { get; set; }
		public string FontColor { get; set; }
		public string Text { get; set; }
		public int TextAlign { get; set; }
		/// <summary>
		/// TextBold, TextItalic and TextUnderline hold 1 or 0 from the font flags, not bools.
		/// </summary>
		public int TextBold { get; set; }
		public int TextItalic { get; set; }
		public int TextUnderline { get; set; }

		/// <summary>
		/// Holds a file name built from ObjectId, not image bytes; it is empty when the image
		/// object has no image.
		/// </summary>
		public string Image { get; set; }
		public string TrimImage { get; set; }

		public string BackgroundColor { get; set; }
		/// <summary>
		/// Stored in an integer column and read back with GetBool.
		/// </summary>
		public bool StorokeFitToCurve { get; set; }

		/// <summary>
		/// Trim rectangle columns are filled only for image objects; other objects keep 0.0, which
		/// satisfies the not-null constraint in Colums.
		/// </summary>
		public double TrimLeft { get; set; }
		public double TrimTop { get; set; }
		public double TrimRight { get; set; }
		public double TrimBottom { get; set; }

		/// <summary>
		/// Each entry is a Selector name (enum ToString gives, for example, "object_id") plus its
		/// SQL type and constraint, listed in Selector order. The last entry is a table-level
		/// foreign key to page_table.
		/// </summary>
		public static readonly string[] Colums = new String[]{
			Selector.object_id + " text primary key"
			, Selector.page_id + " text not null"
			, Selector.object_type + " integer not null"
			, Selector.aux_type + " integer not null"
			, Selector.left + " real not null"
			, Selector.top + " real not null"
			, Selector.right + " real not null"
			, Selector.bottom + " real not null"
			, Selector.scale_x + " real not null"
			, Selector.scale_y + " real not null"
			, Selector.angle + " real not null"
			, Selector.reverse_h + " integer not null"
			, Selector.reverse_v + " integer not null"
			, Selector.group_id + " text not null"
			, Selector.group_order + " integer not null"
			, Selector.create_date + " integer not null"
			, Selector.removed + " integer not null"
			, Selector.strokes + " blob"
			, Selector.fill_color + " text"
			, Selector.line_color + " text"
			, Selector.line_thickness + " real"
			, Selector.line_dash + " text"
			, Selector.line_startcap + " integer"
			, Selector.line_endcap + " integer"
			, Selector.opacity + " real"
			, Selector.font_name + " text"
			, Selector.font_size + " real"
			, Selector.font_color + " text"
			, Selector.text + " text"
			, Selector.text_align + " integer"
			, Selector.text_bold + " integer"
			, Selector.text_italic + " integer"
			, Selector.text_underline + " integer"
			, Selector.image_filename + " text"
			, Selector.trim_filename + " text"
			, Selector.background_color + " text"
			, Selector.stroke_fittocurve + " integer"
			, Selector.trim_left + " real not null"
			, Selector.trim_top + " real not null"
			, Selector.trim_right + " real not null"
			, Selector.trim_bottom + " real not null"

			, "foreign key (" + Selector.page_id + ") references page_table (" + PageDetail.Selector.page_id + ")"
		};

		/// <summary>
		/// The member names double as column names through ToString, so renaming a member renames
		/// the column and stops rows written under the old name from being read.
		/// </summary>
		public enum Selector
		{
			object_id
			, page_id
			, object_type
			, aux_type
			, left
			, top
			, right
			, bottom
			, scale_x
			, scale_y
			, angle
			, reverse_h
			, reverse_v
			, group_id
			, group_order
			, create_date
			, removed
			, strokes
			, fill_color
			, line_color
			, line_thickness
			, line_dash
			, line_startcap
			, line_endcap
			, opacity
			, font_name
			, font_size
			, font_color
			, text
			, text_align
			, text_bold
			, text_italic
			, text_underline
			, image_filename
			, trim_filename
			, background_color
			, stroke_fittocurve
			, trim_left
			, trim_top
			, trim_right
			, trim_bottom
		}

		/// <summary>
		/// Checks the data, copies the geometry every object shares, and then fills the columns of
		/// the matching data kind. The kind checks are separate ifs rather than else-ifs, so if a
		/// type matched several of them, later blocks would overwrite AuxType, LineColor and
		/// Opacity.
		/// </summary>
		public ObjectDetail(ObjectId id, SHPenData.BaseData data, string groupId = "")
		{
			// 空チェック
			if (IsErrorParam(data))
			{
				// IsErrorParam reports an error only when Magnification is null.
				throw new Sharp.RenbeTix.ElnoVo.SHPenException(SHPenException.Errors.Parameter);
			}

			// --- ObjectDetailはSHPenDataから情報をコピーしているだけ

			this.ObjectId = id.Value.ToString();
			// The page id comes from the object id's parent, which ties the row to page_table
			// through the foreign key.
			this.PageId = id.ParentId.Value.ToString();
			this.ObjectType = (int)id.ObjectType;
			this.AuxType = 0;
			this.Left = data.ObjectRect.Left;
			this.Top = data.ObjectRect.Top;
			this.Right = data.ObjectRect.Right;
			this.Bottom = data.ObjectRect.Bottom;
			this.ScaleX = data.Magnification.X;
			this.ScaleY = data.Magnification.Y;
			this.Angle = data.Rotation;
			this.ReverseH = 0;
			this.ReverseV = 0;
			// String.Copy throws on null, so callers that pass a group id must not pass null; the
			// default of "" covers callers that omit it.
			this.GroupId = String.Copy(groupId);
			this.GroupOrder = data.Order;
			this.CreateDate = data.CreateDate;
			this.Removed = 0;

			if (data is SHPenData.PenData)
			{
				// --- ペンは全てこの条件に入る
				var pen = (data as SHPenData.PenData).Clone() as PenData;
				this.AuxType = (int)pen.PenType;
				this.Strokes = pen.Strokes;
				this.StorokeFitToCurve = pen.FitToCurve;
				// Colors are stored as the brush Color's string form, #AARRGGBB, for example
				// "#FF000000" for opaque black.
				this.LineColor = pen.LineColor.Color.ToString();
				this.LineThickness = pen.Thickness;
				this.Opacity = pen.Opacity;
				// Null text is stored as an empty string, so the text column of a pen row never
				// holds null.
				this.Text = pen.Text ?? String.Empty;
			}

			if (data is SHPenData.FigureData)
			{
				var figure = (data as SHPenData.FigureData).Clone() as FigureData;
				this.AuxType = (int)figure.Figuretype;
				this.Strokes = figure.Strokes;
				this.FillColor = figure.FillColor.Color.ToString();
				this.LineColor = figure.LineColor.Color.ToString();
				this.LineThickness = figure.Thickness;
				// The figure's middle style list becomes the dash pattern, which ToDb later writes
				// as text through GetLineStyle.
				this.LineDash = figure.StyleMiddle;
				this.Opacity = figure.Opacity;
			}

			if (data is SHPenData.LineData)
			{
				var line = (data as SHPenData.LineData).Clone() as LineData;
				this.LineColor = line.LineColor.Color.ToString();
				this.LineThickness = line.Thickness;
				this.LineDash = line.StyleMiddle;
				// Start and end caps are stored as the int values of the line's style enums.
				this.LineStartCap = (int)line.StyleStart;
				this.LineEndCap = (int)line.StyleEnd;
				this.Opacity = line.Opacity;
			}

			if (data is SHPenData.TextData)
			{
				var text = (data as SHPenData.TextData).Clone() as TextData;
				this.Opacity = text.Opacity;
				this.FontName = text.FontName;
				this.FontSize = text.FontSize;
				this.FontColor = text.FontColor.Color.ToString();
				this.Text = text.Text ?? String.Empty;
				this.TextAlign = (int)text.AlignType;
				// Each bool becomes 1 or 0; for example, FontBold true stores 1.
				this.TextBold = text.FontBold ? 1 : 0;
				this.TextItalic = text.FontItalic ? 1 : 0;
				this.TextUnderline = text.FontUnderline ? 1 : 0;
				this.BackgroundColor = text.BackgroundColor.Color.ToString();
			}

			if (data is SHPenData.ImageData)
			{
				// ここでやっているのはファイルの復元だけなので、Strokesなどのプロパティはここでは扱わいない
				var image = data as SHPenData.ImageData;
				// With no image data, the row keeps an empty file name and AuxType -1, so readers
				// can tell it apart from a real image type.
				if (image.Image == null)
				{
					// 画像データのエラー(type = 0 or image = null)
					this.Image = String.Empty;

					// ※(2013/05/02)一旦システムエラー対応する
					this.AuxType = -1;
				}
				else
				{
					// The file name is derived from this row's ObjectId, so ObjectId must be set
					// before this line.
					this.Image = image.GetImageFileName(this.ObjectId, false);
					this.AuxType = (int)image.Image.ImageType;
				}

				if (image.TrimedImage == null)
				{
					// 画像データのエラー(image_trimed = null)
					this.TrimImage = String.Empty;
				}
				else
				{
					this.TrimImage = image.GetTrimedFileName(this.ObjectId, false);
				}
				// The trim rectangle is copied even when there is no trimmed image.
				this.TrimLeft = image.TrimedRect.Left;
				this.TrimTop = image.TrimedRect.Top;
				this.TrimRight = image.TrimedRect.Right;
				this.TrimBottom = image.TrimedRect.Bottom;
			}
		}

		/// <summary>
		/// Fills each property by reading the column whose name is its Selector member, using the
		/// typed getters of the base class.
		/// </summary>
		public ObjectDetail(IDataRecord item, string directory)
		{
			this.ObjectId = GetText(item, Selector.object_id.ToString());
			this.PageId = GetText(item, Selector.page_id.ToString());
			this.ObjectType = GetInt(item, Selector.object_type.ToString());
			this.AuxType = GetInt(item, Selector.aux_type.ToString());
			this.Left = GetDouble(item, Selector.left.ToString());
			this.Top = GetDouble(item, Selector.top.ToString());
			this.Right = GetDouble(item, Selector.right.ToString());
			this.Bottom = GetDouble(item, Selector.bottom.ToString());
			this.ScaleX = GetDouble(item, Selector.scale_x.ToString());
			this.ScaleY = GetDouble(item, Selector.scale_y.ToString());
			this.Angle = GetDouble(item, Selector.angle.ToString());
			this.ReverseH = GetInt(item, Selector.reverse_h.ToString());
			this.ReverseV = GetInt(item, Selector.reverse_v.ToString());
			this.GroupId = GetText(item, Selector.group_id.ToString());
			this.GroupOrder = GetInt(item, Selector.group_order.ToString());
			this.CreateDate = GetLong(item, Selector.create_date.ToString());
			this.Removed = GetInt(item, Selector.removed.ToString());

			// Strokes take a two-step path: the blob becomes Vectors, then StrokeData. A missing
			// value that yields null Vectors leaves Strokes null.
			this.Strokes = ConvertStrokeData(GetVectors(item, Selector.strokes.ToString()));

			this.FillColor = GetText(item, Selector.fill_color.ToString());
			this.LineColor = GetText(item, Selector.line_color.ToString());
			this.LineThickness = GetDouble(item, Selector.line_thickness.ToString());
			this.Opacity = GetDouble(item, Selector.opacity.ToString());
			this.LineDash = GetLineStyle(item, Selector.line_dash.ToString());
			this.LineStartCap = GetInt(item, Selector.line_startcap.ToString());
			this.LineEndCap = GetInt(item, Selector.line_endcap.ToString());

			this.FontName = GetText(item, Selector.font_name.ToString());
			this.FontSize = GetDouble(item, Selector.font_size.ToString());
			this.FontColor = GetText(item, Selector.font_color.ToString());
			this.TextAlign = GetInt(item, Selector.text_align.ToString());
			this.TextBold = GetInt(item, Selector.text_bold.ToString());
			this.TextItalic = GetInt(item, Selector.text_italic.ToString());
			this.TextUnderline = GetInt(item, Selector.text_underline.ToString());
			this.Text = GetText(item, Selector.text.ToString());

			this.Image = GetText(item, Selector.image_filename.ToString());
			this.TrimImage = GetText(item, Selector.trim_filename.ToString());

			this.BackgroundColor = GetText(item, Selector.background_color.ToString());
			this.StorokeFitToCurve = GetBool(item, Selector.stroke_fittocurve.ToString());
			this.TrimLeft = GetDouble(item, Selector.trim_left.ToString());
			this.TrimTop = GetDouble(item, Selector.trim_top.ToString());
			this.TrimRight = GetDouble(item, Selector.trim_right.ToString());
			this.TrimBottom = GetDouble(item, Selector.trim_bottom.ToString());
		}

		/// <summary>
		/// Used only by CloneWithoutStroke, so that its object initializer can fill a blank
		/// instance without running either constructor.
		/// </summary>
		private ObjectDetail()
		{
		}

		/// <summary>
		/// Builds the full column map and hands it to PickDb together with keys, which names the
		/// columns the caller asks for.
		/// </summary>
		public Dictionary<string, object> ToDb(Selector[] keys = null)
		{
			// Strokes are written as StrokeData to Vectors to blob form, the reverse of the
			// reading constructor, and LineDash goes through GetLineStyle, so a row written here
			// reads back through the same converters.
			var d = new Dictionary<Selector, object>(){
				{ Selector.object_id, ObjectId }
				, { Selector.page_id, PageId }
				, { Selector.object_type, ObjectType }
				, { Selector.aux_type, AuxType }
				, { Selector.left, Left }
				, { Selector.top, Top }
				, { Selector.right, Right }
				, { Selector.bottom, Bottom }
				, { Selector.scale_x, ScaleX }
				, { Selector.scale_y, ScaleY }
				, { Selector.angle, Angle }
				, { Selector.reverse_h, ReverseH }
				, { Selector.reverse_v, ReverseV }
				, { Selector.group_id, GroupId }
				, { Selector.group_order, GroupOrder }
				, { Selector.create_date, CreateDate }
				, { Selector.removed, Removed }

				, { Selector.strokes, GetVectors(ConvertVectors(Strokes)) }

				, { Selector.fill_color, FillColor }
				, { Selector.line_color, LineColor }
				, { Selector.line_thickness, LineThickness }
				, { Selector.line_dash, GetLineStyle(LineDash) }
				, { Selector.line_startcap, LineStartCap }
				, { Selector.line_endcap, LineEndCap }
				, { Selector.opacity, Opacity }

				, { Selector.font_name, FontName }
				, { Selector.font_size, FontSize }
				, { Selector.font_color, FontColor }
				, { Selector.text_align, TextAlign }
				, { Selector.text_bold, TextBold }
				, { Selector.text_italic, TextItalic }
				, { Selector.text_underline, TextUnderline }
				, { Selector.text, Text }

				, { Selector.image_filename, Image }

				, { Selector.trim_filename, TrimImage }
				, { Selector.background_color, BackgroundColor }
				, { Selector.stroke_fittocurve, StorokeFitToCurve }
				, { Selector.trim_left, TrimLeft }
				, { Selector.trim_top, TrimTop }
				, { Selector.trim_right, TrimRight }
				, { Selector.trim_bottom, TrimBottom }
			};

			return this.PickDb<Selector>(d, keys);
		}

		#region プライベートクラスメソッド

		// 作成された引数が正しいかを調べます
		private bool IsErrorParam(BaseData data)
		{
			var rect = data.ObjectRect;

			// Only a missing Magnification counts as bad input, since the constructor reads its X
			// and Y right away.
			if (data.Magnification == null) { return true; }

			return false;
		}

		/// <summary>
		/// Turns each Points list into one Stroke, mapping each point's x, y and pressure to a
		/// StylusPoint. Pressure becomes the PressureFactor, which StylusPoint accepts only between
		/// 0 and 1. Null input gives null, and an empty Vectors gives an empty StrokeData.
		/// </summary>
		protected StrokeData ConvertStrokeData(Vectors vectors)
		{
			StrokeData data = null;

			if (vectors != null)
			{
				data = new StrokeData();

				foreach (var pc in vectors.values)
				{
					StylusPointCollection points = new StylusPointCollection(

						pc.values.Select(point => new StylusPoint(point.x, point.y, point.pressure))
					);
					data.Add(new Stroke(points));
				}
			}

			return data;
		}

		/// <summary>
		/// The inverse of ConvertStrokeData: each Stroke becomes one Points list. For example, two
		/// strokes of 3 and 5 points give a Vectors with two lists holding 3 and 5 Point entries,
		/// and stroke order and point order are kept.
		/// </summary>
		protected Vectors ConvertVectors(StrokeData data)
		{
			Vectors vectors = null;

			if (data != null)
			{
				vectors = new Vectors();

				foreach (var s in data)
				{
					Points points = new Points();

					foreach (var point in s.StylusPoints)
					{
						// This Point is the stored vector point, with lowercase x, y and pressure
						// fields, not the WPF point type.
						Point p = new Point();
						p.x = point.X;
						p.y = point.Y;
						// PressureFactor is written back as pressure, so the round trip with
						// ConvertStrokeData keeps each point's pressure.
						p.pressure = point.PressureFactor;

						points.values.Add(p);
					}
					vectors.values.Add(points);
				}
			}

			return vectors;
		}

		/// <summary>
		/// Casts the stored integer back to the enum; a value from a row is not checked against the
		/// defined members.
		/// </summary>
		public SHPenData.Types.ObjectTypes GetObjectType()
		{
			return (SHPenData.Types.ObjectTypes)this.ObjectType;
		}

		/// <summary>
		/// Returns a copy whose Strokes stays null and whose other columns match this instance.
		/// LineDash gets a new list, so changing the copy's dash list leaves the original alone.
		/// </summary>
		public ObjectDetail CloneWithoutStroke()
		{
			var detail = new ObjectDetail
			{
				ObjectId = this.ObjectId == null ? null : this.ObjectId.Clone() as string,
				PageId = this.PageId == null ? null : this.PageId.Clone() as string,
				ObjectType = this.ObjectType,
				AuxType = this.AuxType,
				Left = this.Left,
				Top = this.Top,
				Right = this.Right,
				Bottom = this.Bottom,
				ScaleX = this.ScaleX,
				ScaleY = this.ScaleY,
				Angle = this.Angle,
				ReverseH = this.ReverseH,
				ReverseV = this.ReverseV,
				GroupId = this.GroupId == null ? null : this.GroupId.Clone() as string,
				GroupOrder = this.GroupOrder,
				CreateDate = this.CreateDate,
				Removed = this.Removed,

				FillColor = this.FillColor == null ? null : this.FillColor.Clone() as string,
				LineColor = this.LineColor == null ? null : this.LineColor.Clone() as string,
				LineThickness = this.LineThickness,
				Opacity = this.Opacity,
				LineDash = this.LineDash == null ? null : new List<double>(this.LineDash),
				LineStartCap = this.LineStartCap,
				LineEndCap = this.LineEndCap,

				FontName = this.FontName == null ? null : this.FontName.Clone() as string,
				FontSize = this.FontSize,
				FontColor = this.FontColor == null ? null : this.FontColor.Clone() as string,
				TextAlign = this.TextAlign,
				TextBold = this.TextBold,
				TextItalic = this.TextItalic,
				TextUnderline = this.TextUnderline,
				Text = this.Text == null ? null : this.Text.Clone() as string,

				Image = this.Image == null ? null : this.Image.Clone() as string,
				TrimImage = this.TrimImage,
				BackgroundColor = this.BackgroundColor == null ? null : this.BackgroundColor.Clone() as string,
				StorokeFitToCurve = this.StorokeFitToCurve,
				TrimLeft = this.TrimLeft,
				TrimTop = this.TrimTop,
				TrimRight = this.TrimRight,
				TrimBottom = this.TrimBottom
			};

			return detail;
		}

		#endregion
	}
}
