/*
 * Reads an object-insertion XML file with forward-only XmlReader passes. ParseType looks in the
 * first Objects element for an Object whose type attribute names a ParseTypes member. Parse
 * collects a bounding rectangle for each Object, shifted by the Offset read before it. When given
 * a stroke list and a target element, Parse also turns each Object's pen data into ink strokes in
 * that element's coordinates through CreatePenStrokes. Errors go to SHPenException.Get, and both
 * methods return whatever they gathered before the error.
 */
using System;
using System.Linq;
using System.Xml;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sharp.RenbeTix.SHPenControl.BelderaWorkspace.DrawItem;
using System.Globalization;

namespace Sharp.RenbeTix.ElnoVo {
	/// <summary>
	/// InsertObjectXML.xmlファイルの解析を行なう
	/// </summary>
	public class InsertObjectXML {
		/// <summary>
		/// InsertObjectXMLの解析種別定義
		/// </summary>
		internal enum ParseTypes {
			/// <summary>
			/// 無効
			/// </summary>
			Unknown,

			/// <summary>
			/// ペン描画データ
			/// </summary>
			Pen,

			/// <summary>
			/// 消しゴムデータ
			/// </summary>
			Eraser,
		}

		/// <summary>
		/// xmlファイルの解析を行なう
		/// </summary>
		/// <param name="xmlPath">XMLファイルパス</param>
		/// <returns>解析結果の種別</returns>
		internal static ParseTypes ParseType(string xmlPath) {
			ParseTypes result = ParseTypes.Unknown;
			try {
				using (XmlReader xReader = XmlReader.Create(xmlPath)) {
					while (xReader.Read()) {
						if (xReader.LocalName.Equals("Objects")) {
							using (XmlReader innerxmlReader = xReader.ReadSubtree()) {
								while (innerxmlReader.Read()) {
									if (innerxmlReader.LocalName.Equals("Object") && innerxmlReader.HasAttributes) {
										// On failure, or when the attribute is missing, TryParse
										// resets result to Unknown, so only the first Object with
										// a parseable type ends the search.
										if (Enum.TryParse<ParseTypes>(innerxmlReader.GetAttribute("type"), out result)) {
											break;
										}
									}
								}
								// Only the first Objects element is examined; the outer loop stops
								// after it even if no type matched.
								break;
							}
						}
					}
				}
			} catch (Exception e) {
				// On a read error, the value found so far is returned, which is Unknown unless a
				// type had already matched.
				SHPenException.Get(e);
			}

			return result;
		}

		/// <summary>
		/// xmlファイルの解析を行なう
		/// </summary>
		/// <param name="xmlPath">XMLファイルパス</param>
		/// <returns>解析結果。オブジェクトの表示領域</returns>
		public static Collection<Rect> Parse(string xmlPath) {
			Collection<StrokeCollection> strokes = null;
			// Passing null strokes and no target skips stroke creation, so only rectangles are
			// produced.
			return InsertObjectXML.Parse(xmlPath, ref strokes, null);
		}

		/// <summary>
		/// xmlファイルの解析を行なう
		/// </summary>
		/// <param name="xmlPath">XMLファイルパス</param>
		/// <param name="strokes">objectsにペン描画データが存在した場合にここに追加</param>
		/// <param name="relativeTo">objectsにペン描画データが存在した場合にCanvas座標系に変換するためのCanvas</param>
		/// <returns>解析結果。オブジェクトの表示領域</returns>
		internal static Collection<Rect> Parse(string xmlPath, ref Collection<StrokeCollection> strokes, UIElement relativeTo) {
			Collection<Rect> result = new Collection<Rect>();
			try {
				using (XmlReader xReader = XmlReader.Create(xmlPath)) {
					double offsetX = 0.0;
					double offsetY = 0.0;
					while (xReader.Read()) {
						if (xReader.NodeType == XmlNodeType.Element) {
							if (xReader.LocalName.Equals("Offset")) {
								if (xReader.HasAttributes) {
									// The invariant culture makes "1,234.5" parse as 1234.5 under
									// any UI locale; a missing or bad value leaves that axis at 0.
									if (!Double.TryParse(xReader.GetAttribute("x"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out offsetX)) {
										offsetX = 0.0;
									}
									if (!Double.TryParse(xReader.GetAttribute("y"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out offsetY)) {
										offsetY = 0.0;
									}
								}
							} else if (xReader.LocalName.Equals("Objects")) {
								using (XmlReader innerxmlReader = xReader.ReadSubtree()) {
									while (innerxmlReader.Read()) {
										if (innerxmlReader.NodeType == XmlNodeType.Element && innerxmlReader.LocalName.Equals("Object")) {
											if (innerxmlReader.HasAttributes) {
												double tmpX = 0.0;
												double tmpY = 0.0;
												double tmpWidth = 0.0;
												double tmpHeight = 0.0;
												if (Double.TryParse(innerxmlReader.GetAttribute("x"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmpX) &&
														Double.TryParse(innerxmlReader.GetAttribute("y"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmpY) &&
														Double.TryParse(innerxmlReader.GetAttribute("width"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmpWidth) &&
														Double.TryParse(innerxmlReader.GetAttribute("height"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmpHeight)) {
													// x and y are the object's centre, so offset 10, x
													// 100 and width 40 give left 10 + 100 - 20 = 90.
													double left = offsetX + tmpX - (tmpWidth / 2.0);
													double top = offsetY + tmpY - (tmpHeight / 2.0);
													result.Add(new Rect(left, top, tmpWidth, tmpHeight));
												} else {
													// If any of the four attributes is missing or bad,
													// the Object gets neither a rectangle nor strokes.
													// An Object with no attributes at all still reaches
													// stroke creation.
													continue;
												}
											}
											if (strokes != null && relativeTo != null) {
												// The subtree keeps PenItem.Create inside this
												// Object, and disposing it moves the inner reader to
												// the Object's end tag.
												using (XmlReader big = innerxmlReader.ReadSubtree()) {
													strokes.Add(CreatePenStrokes(big, offsetX, offsetY, relativeTo));
												}
											}

										}
									}
								}
							}
						}
					}
				}
			} catch (Exception e) {
				SHPenException.Get(e);
			}

			return result;
		}

		/// <summary>
		/// xmlのペン描画データ部からStrokeCollectionを生成する
		/// </summary>
		/// <param name="innerXmlReader">ペン描画部XMLのXmlReader</param>
		/// <param name="displayLeft">表示オフセットX</param>
		/// <param name="displayTop">オフセットY</param>
		/// <param name="relativeTo">Canvas</param>
		/// <returns>作成したStroke</returns>
		private static StrokeCollection CreatePenStrokes(XmlReader innerXmlReader, double displayLeft, double displayTop, UIElement relativeTo) {
			// The cast throws if the created item is not a PenItem, and Parse's catch then ends
			// the whole parse.
			PenItem penItem = (PenItem)PenItem.Create(innerXmlReader, null, false, null, null, null);
			StrokeCollection strokeCollection = new StrokeCollection();
			foreach (VectorsElement vElement in penItem.Vectors) {
				StylusPointCollection spc = vElement.StrokeElement;
				StylusPointCollection outputSpc = new StylusPointCollection();
				for (int cnt = 0; cnt < spc.Count; cnt++) {
					// StylusPoint is a struct, so the changes below touch a copy and leave spc
					// unchanged.
					StylusPoint sp = spc.ElementAtOrDefault(cnt);
					// Points are made relative to the item's left edge, which is its centre minus
					// half its width, plus the display offset: PosX 50, width 20, offset 10 turn x
					// 3 into 3 + 50 - 10 + 10 = 53.
					sp.X += penItem.PosX - (penItem.ActualWidth / 2.0) + displayLeft;
					sp.Y += penItem.PosY - (penItem.ActualHeight / 2.0) + displayTop;

					// The summed point is treated as a screen position and mapped into relativeTo,
					// which must be shown in a window or WPF throws.
					Point tmpSp = relativeTo.PointFromScreen(new Point(sp.X, sp.Y));
					sp.X = tmpSp.X;
					sp.Y = tmpSp.Y;
					outputSpc.Add(sp);
				}
				Stroke stroke = new Stroke(outputSpc);
				// Transparency becomes the alpha byte; for example, 0.5 gives 127 because the cast
				// truncates 127.5.
				byte transparency = (byte)(penItem.Transparency * 255.0);
				Color penColor = penItem.LineColor.Value;
				stroke.DrawingAttributes.Color = Color.FromArgb(transparency, penColor.R, penColor.G, penColor.B);
				stroke.DrawingAttributes.Width = penItem.Thickness;
				stroke.DrawingAttributes.Height = penItem.Thickness;
				stroke.DrawingAttributes.FitToCurve = true;
				strokeCollection.Add(stroke);
			}
			return strokeCollection;
		}
	}
}
