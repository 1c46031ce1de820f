/*
 * Static test helpers that read live state from the NoteManager, ClipboardController and
 * SHPenController singletons and compare it with expected Test*Detail records or with earlier
 * snapshots. The two public CheckClipboardData overloads fetch the clipboard through
 * GetClipboardData and narrow it to the entry for the detail's page. They then decide pass or fail
 * from whether the object or page is present, with the verdict reversed when checking a cut
 * instead of a copy. The private per-type checkers compare clipboard object data with a
 * TestObjectDetail and share checkObjectRect and checkObjectStrokes. The Compare* methods match
 * before and after snapshots field by field, and WaitProcess lets a test wait for loading to
 * finish before it reads any of this.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Sharp.RenbeTix.ElnoVo;
using System.Windows.Ink;
using System.Windows;
using Sharp.RenbeTix.SHPenData;
using System.Windows.Shapes;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.ElnoVo.Note;
using System.Windows.Media;

namespace ElnoVo.SHPenUtility.Test
{
	public class TestUtility
	{
		/// <summary>
		/// Appended to a note's NoteFolderPath by GetNoteFolderPath, so that method yields the path
		/// of this file inside the folder rather than the folder itself.
		/// </summary>
		protected const string NoteDataName = "note.db";

		#region 取得測試用之靜態資料
		/// <summary>
		/// 取得所指定筆記之筆記資料檔路徑
		/// </summary>
		public static string GetNoteFolderPath(NoteId id)
		{
			// GetNote is called directly on the result with no null check, so the id must belong
			// to a note the manager already holds.
			return System.IO.Path.Combine(NoteManager.GetInstance().GetNote(id).NoteFolderPath, TestUtility.NoteDataName);
		}

		/// <summary>
		/// 等待測試前的讀取資料處理
		/// </summary>
		public static bool WaitProcess()
		{
			// Forwards the manager's own result unchanged, so a test should call this before
			// reading note data that loads in the background.
			return NoteManager.GetInstance().WaitProcess();
		}

		public static void WaitProcessCancel()
		{
			NoteManager.GetInstance().WaitProcessCancel();
		}

		/// <summary>
		/// 傳入PageId回傳PageIndex
		/// </summary>
		public static int GetPageIndex(PageId pageId)
		{
			// A PageId carries its note's id in ParentId; the note is resolved first and then
			// asked for the page and its index.
			return NoteManager.GetInstance().GetNote(pageId.ParentId).GetPage(pageId).GetPageIndex();
		}

		/// <summary>
		/// 取得指定Id的Object IsHighlight
		/// </summary>
		public static bool IsHighlightObject(ObjectId id)
		{
			// Two hops up the id chain: the ObjectId's parent is its page and the page's parent is
			// its note, so both are resolved before asking the page about the object.
			return NoteManager.GetInstance().GetNote(id.ParentId.ParentId).GetPage(id.ParentId).IsHighlight(id);
		}

		/// <summary>
		/// 傳入PageId回傳ObjectId 的Collection
		/// </summary>
		public static Collection<ObjectId> GetAllObjectId(PageId pageId)
		{

			// Ids come back in ascending sort order, so a test can compare them with an expected
			// list position by position.
			return NoteManager.GetInstance().GetNote(pageId.ParentId).GetPage(pageId).GetObjectIds(Sharp.RenbeTix.SHPenData.Types.SortTypes.Ascending);
		}

		public static bool IsPageCanvas(PageId id)
		{
			// The result is simply the page's IsEmpty() value.
			return NoteManager.GetInstance().GetNote(id.ParentId).GetPage(id).IsEmpty();
		}

		/// <summary>
		/// 取得剪貼簿中的資料
		/// </summary>
		public static object GetClipboardData()
		{
			return ClipboardController.GetInstance().GetData();

		}

		/// <summary>
		/// 取得剪貼簿中的Object的類型
		/// </summary>
		public static Sharp.RenbeTix.SHPenData.Types.ClipboardDataTypes GetClipboardDataType()
		{
			return ClipboardController.GetInstance().GetClipboardDataType();
		}
		#endregion
		/// <summary>
		/// 判斷剪貼簿中的資料是否與測試的Detail相同 
		/// copy如果判斷剪貼簿中的動作是copy判斷method
		/// 如果要判斷剪下因為剪下為直接移動至資料庫依然保有舊有的objectId
		/// 剪下判斷拔除objecrid且判斷不到
		/// 所以另作一個method去判斷剪下
		/// </summary>
		public static bool CheckClipboardData(TestObjectDetail detail, bool copy)
		{
			// The result stays false when the clipboard holds neither an object collection nor a
			// page collection.
			bool bResult = false;
			Collection<ObjectValue> objectVls = null;
			object oData = GetClipboardData();
			if (oData is Collection<ObjectValue>)
			{
				objectVls = oData as Collection<ObjectValue>;
			}
			else if (oData is Collection<PageDataObject>)
			{
				Collection<PageDataObject> pageObjVls = oData as Collection<PageDataObject>;
				// Page entries are matched by the raw Value of their PageId against the object's
				// parent, which is its page id.
				if (pageObjVls.Select(x => x.PageId.Value).Contains(detail.ObjectId.ParentId.Value))
				{
					// Single throws if more than one clipboard entry has this page id, so
					// duplicate pages on the clipboard make this check fail with an exception
					// instead of returning.
					objectVls = pageObjVls.Single(x => x.PageId.Value == detail.ObjectId.ParentId.Value).Objects;
				}
				else
				{
					// With the page absent, a copy fails but a cut passes, since a cut is expected
					// to leave no trace of the object on the clipboard.
					if (copy)
					{
						bResult = false;
					}
					else
					{
						bResult = true;
					}
				}
			}

			if (objectVls != null)
			{
				// Presence of the object id gives the verdict; for example, with the id present a
				// copy returns true and a cut returns false, and with the id absent the two are
				// reversed.
				if (objectVls.Select(x => x.ID).Contains(detail.ObjectId))
				{
					if (copy)
					{
						bResult = true;
					}
					else
					{
						bResult = false;
					}
				}
				else
				{
					if (copy)
					{
						bResult = false;
					}
					else
					{
						bResult = true;
					}
				}
			}
			return bResult;
		}

		/// <summary>
		/// 檢查Pen Detail與剪貼簿中的資料是否相符
		/// </summary>
		private static bool CheckClipboardPenData(Sharp.RenbeTix.SHPenData.PenData penData, TestObjectDetail detail)
		{
			// The flag only ever moves from true to false, so every field is checked even after a
			// mismatch, and a null penData or detail gives false.
			bool bResult = true;

			if (null != detail && null != penData)
			{
				// The enum PenType is compared through its integer value, because the detail
				// stores its subtype as the integer AuxType.
				if ((int)penData.PenType != detail.AuxType)
				{
					bResult = false;
				}

				if (!checkObjectStrokes(penData.Strokes, detail))
				{
					bResult = false;
				}

				if (penData.LineColor.Color != detail.LineColor)
				{
					bResult = false;
				}

				if (!checkObjectRect(penData.ObjectRect, detail))
				{
					bResult = false;
				}

				if (penData.Opacity != detail.Opacity)
				{
					bResult = false;
				}

				if (penData.Rotation != detail.Angle)
				{
					bResult = false;
				}

				// The text is compared only when both sides have text; if either is null this
				// field is skipped and cannot fail the check.
				if (penData.Text != null && detail.Text != null)
				{
					if (!penData.Text.Equals(detail.Text))
					{
						bResult = false;
					}
				}

				if (penData.Thickness != detail.LineThickness)
				{
					bResult = false;
				}
			}
			else
			{
				bResult = false;
			}
			return bResult;
		}

		private static bool checkObjectStrokes(StrokeData strokes, TestObjectDetail detail)
		{
			// With a null strokes or detail the method returns true, since the comparison block is
			// skipped and the flag keeps its initial value.
			bool bResult = true;
			if (null != strokes && null != detail)
			{
				// Strokes are paired by position, so the same strokes in a different order fail; a
				// count mismatch fails without comparing any stroke.
				if (strokes.Count() == detail.Strokes.Count())
				{
					for (int i = 0, length = detail.Strokes.Count(); i < length; i++)
					{
						Stroke orig = strokes[i];
						Stroke detl = detail.Strokes[i];

						if (!orig.DrawingAttributes.Equals(detl.DrawingAttributes))
						{
							bResult = false;
						}
						//紀錄之StylusPoint的兩個參數記錄會產生微小誤差
						if (orig.StylusPoints.Count() == detl.StylusPoints.Count())
						{
							for (int j = 0, count = orig.StylusPoints.Count() ; j < count; j++)
							{
								// Points are compared with exact equality, so the small drift
								// noted above in recorded StylusPoint values is enough to fail the
								// check.
								if (!orig.StylusPoints[j].Equals(detl.StylusPoints[j]))
								{
									bResult = false;
								}
							}
						}
						else
						{
							bResult = false;
						}
					}
				}
				else
				{
					bResult = false;
				}

				// Runs even when the counts differ: every stroke must use the detail's LineColor
				// and have both Height and Width equal to LineThickness.
				foreach (Stroke s in strokes)
				{
					if (s.DrawingAttributes.Color != detail.LineColor)
					{
						bResult = false;
					}

					if (s.DrawingAttributes.Height != detail.LineThickness)
					{
						bResult = false;
					}

					if (s.DrawingAttributes.Width != detail.LineThickness)
					{
						bResult = false;
					}
				}
			}
			return bResult;
		}

		private static bool checkObjectRect(Rect rect, TestObjectDetail detail)
		{
			// Rect is a value type, so only detail needs the null check; a null detail fails.
			bool bResult = true;
			if (null != detail)
			{
				if (rect.Left != detail.Left)
				{
					bResult = false;
				}

				if (rect.Top != detail.Top)
				{
					bResult = false;
				}

				// Right and Bottom are derived from position plus size; for example, Rect(10, 20,
				// 30, 40) gives Right 40 and Bottom 60, and each must equal the detail exactly
				// with no tolerance.
				if ((rect.Right ) != detail.Right)
				{
					bResult = false;
				}

				if ((rect.Bottom ) != detail.Bottom)
				{
					bResult = false;
				}
			}
			else
			{
				bResult = false;
			}
			return bResult;
		}

		/// <summary>
		/// 檢查Text Detail與剪貼簿中的資料是否相符
		/// </summary>
		private static bool CheckClipboardTextData(Sharp.RenbeTix.SHPenData.TextData textData, TestObjectDetail detail)
		{
			// Same pattern as the pen check: start true, clear on any mismatch, and fail when
			// either argument is null.
			bool bResult = true;

			if (null != detail && null != textData)
			{
				// The font name is compared only when both sides have one, so a null on either
				// side is not a mismatch.
				if (textData.FontName != null && detail.FontName != null)
				{
					if (!textData.FontName.Equals(detail.FontName))
					{
						bResult = false;
					}
				}

				if (textData.FontSize != detail.FontSize)
				{
					bResult = false;
				}

				if (textData.FontColor.Color != detail.FontColor)
				{
					bResult = false;
				}

				if (textData.Text != null && detail.Text != null)
				{
					if (!textData.Text.Equals(detail.Text))
					{
						bResult = false;
					}
				}

				// The detail stores style flags as integers where 0 means off and any other value
				// means on; for example, FontBold true with TextBold 0 fails, and FontBold false
				// with TextBold 2 also fails.
				if (textData.FontBold && detail.TextBold == 0 ||
						!textData.FontBold && detail.TextBold != 0)
				{
					bResult = false;
				}

				if (textData.FontItalic && detail.TextItalic == 0 ||
						!textData.FontItalic && detail.TextItalic != 0)
				{
					bResult = false;
				}

				if (textData.FontUnderline && detail.TextUnderline == 0 ||
						!textData.FontUnderline && detail.TextUnderline != 0)
				{
					bResult = false;
				}

				if (!checkObjectRect(textData.ObjectRect, detail))
				{
					bResult = false;
				}

				if (textData.Opacity != detail.Opacity)
				{
					bResult = false;
				}

				if (textData.Rotation != detail.Angle)
				{
					bResult = false;
				}
			}
			else
			{
				bResult = false;
			}
			return bResult;
		}

		/// <summary>
		/// 檢查Line Detail與剪貼簿中的資料是否相符
		/// </summary>
		private static bool CheckClipboardLineData(Sharp.RenbeTix.SHPenData.LineData lineData, TestObjectDetail detail)
		{
			// Line objects are checked on colour, both end caps, dash pattern, bounds, opacity,
			// rotation and thickness, with a null argument failing.
			bool bResult = true;

			if (null != detail && null != lineData)
			{
				if (lineData.LineColor.Color != detail.LineColor)
				{
					bResult = false;
				}

				// Start and end caps are compared separately, so caps that are swapped end for end
				// count as a mismatch.
				if (lineData.StyleStart != detail.LineStartCap)
				{
					bResult = false;
				}

				// LineDash holds the same dash list as StyleMiddle; the two are compared element by element.
				if (!(lineData.StyleMiddle ?? new List<double>()).SequenceEqual(detail.LineDash ?? new List<double>()))
				{
					bResult = false;
				}

				if (lineData.StyleEnd != detail.LineEndCap)
				{
					bResult = false;
				}

				if (!checkObjectRect(lineData.ObjectRect, detail))
				{
					bResult = false;
				}

				if (lineData.Opacity != detail.Opacity)
				{
					bResult = false;
				}

				if (lineData.Rotation != detail.Angle)
				{
					bResult = false;
				}

				if (lineData.Thickness != detail.LineThickness)
				{
					bResult = false;
				}
			}
			else
			{
				bResult = false;
			}
			return bResult;
		}

		/// <summary>
		/// 檢查Figure Detail與剪貼簿中的資料是否相符
		/// </summary>
		private static bool CheckClipboardFigureData(Sharp.RenbeTix.SHPenData.FigureData figData, TestObjectDetail detail)
		{
			bool bResult = true;

			if (null != detail && null != figData)
			{
				// As with pens, the figure subtype enum is compared by its integer value against
				// AuxType.
				if ((int)figData.Figuretype != detail.AuxType)
				{
					bResult = false;
				}

				if (figData.LineColor.Color != detail.LineColor)
				{
					bResult = false;
				}

				if (figData.Opacity != detail.Opacity)
				{
					bResult = false;
				}

				// A null dash list on either side is treated as an empty list, so null and empty
				// compare equal.
				if (!(figData.StyleMiddle ?? new List<double>()).SequenceEqual(detail.LineDash ?? new List<double>()))
				{
					bResult = false;
				}

				if (figData.Thickness != detail.LineThickness)
				{
					bResult = false;
				}

				if (figData.FillColor.Color != detail.FillColor)
				{
					bResult = false;
				}

				if (!checkObjectRect(figData.ObjectRect, detail))
				{
					bResult = false;
				}

				if (figData.Rotation != detail.Angle)
				{
					bResult = false;
				}

				// Figures carry strokes too, so they also go through the per-stroke colour and
				// thickness rules in checkObjectStrokes.
				if (!checkObjectStrokes(figData.Strokes, detail))
				{
					bResult = false;
				}
			}
			else
			{
				bResult = false;
			}
			return bResult;
		}

		/// <summary>
		/// 檢查Image Detail與剪貼簿中的資料是否相符
		/// </summary>
		private static bool CheckClipboardImageData(Sharp.RenbeTix.SHPenData.ImageData imageData, TestObjectDetail detail)
		{
			bool bResult = true;
			// Only the presence of both arguments is checked here; no image property is compared.
			if (null == detail || null == imageData)
			{
				bResult = false;
			}
			return bResult;
		}

		/// <summary>
		/// 檢查Group Detail與剪貼簿中的資料是否相符
		/// </summary>
		private static bool CheckClipboardGroupData(Sharp.RenbeTix.SHPenData.GroupData groupData, TestObjectDetail detail)
		{
			bool bResult = true;
			// Only the presence of both arguments is checked here; no property of the group or its
			// members is compared.
			if (null == detail || null == groupData)
			{
				bResult = false;
			}
			return bResult;
		}

		/// <summary>
		/// 判斷剪貼簿中的資料是否與測試的Detail相同 
		/// copy如果判斷剪貼簿中的動作是copy判斷method
		/// 如果要判斷剪下因為剪下為直接移動至資料庫依然保有舊有的pageId
		/// 剪下判斷拔除pageId且判斷不到
		/// 所以另作一個method去判斷剪下
		/// </summary>
		public static bool CheckClipboardData(TestPageDetail detail, bool copy)
		{
			// Stays false unless the clipboard holds a page collection, whatever the value of
			// copy.
			bool bResult = false;
			object oData = GetClipboardData();
			if (oData is Collection<PageDataObject>)
			{
				Collection<PageDataObject> pageObjVls = oData as Collection<PageDataObject>;
				if (pageObjVls.Select(x => x.PageId.Value).Contains(detail.PageId.Value))
				{
					if (copy)
					{
						// Single throws if the clipboard holds the same page id more than once;
						// otherwise the matching entry's PageData is compared with the detail.
						if (ComparePageDataWithPageDetail(pageObjVls.Single(x => x.PageId.Value == detail.PageId.Value).PageData, detail))
						{
							bResult = true;
						}
					}
					else
						bResult = false;
				}
				else
				{
					// The page is absent, so a copy fails and a cut passes.
					if (copy)
					{
						bResult = false;
					}
					else
					{
						bResult = true;
					}
				}
			}

			return bResult;
		}

		/// <summary>
		/// 比較PageData與TestPageDetail是否相同
		/// </summary>
		public static bool ComparePageDataWithPageDetail(PageData data, TestPageDetail detail)
		{
			// Starts true and only turns false, so backgrounds other than White pass once index,
			// size and background type match.
			bool bResult = true;

			if (data.PageIndex == detail.PageIndex &&
					data.PageSize.Width == detail.PageWidth &&
					data.PageSize.Height== detail.PageHeight &&
					data.Background.BackgroundType == detail.BoardType
			)
			{
				switch (data.Background.BackgroundType)
				{
					case Sharp.RenbeTix.SHPenData.Types.BackgroundTypes.White:
						// If the background object is not a BackgroundSettingWhite, the cast gives
						// null, the colour and fit checks are skipped, and the result stays true.
						var bgData = data.Background as BackgroundSettingWhite;
						if (null != bgData)
						{
							if (bgData.GetColor().Color != detail.BackgroundColor)
							{
								bResult = false;
							}

							if (bgData.BgFitType != detail.BackgroundFitType)
							{
								bResult = false;
							}
						}
						break;
					case Sharp.RenbeTix.SHPenData.Types.BackgroundTypes.Transparent:
						break;
					default:
						break;
				}
			}
			else
			{
				bResult = false;
			}
			return bResult;
		}

		/// <summary>
		/// 比較NoteData是否相同
		/// </summary>
		public static bool CompareNoteData(NoteData before, NoteData after)
		{
			// Only index, name, original type and original file name take part; other NoteData
			// members are not compared.
			bool isSame = true;

			if (null == before || null == after)
			{
				return false;
			}

			if (before.NoteIndex != after.NoteIndex)
				isSame = false;

			if (before.NoteName != after.NoteName)
				isSame = false;

			if (before.OriginalType != after.OriginalType)
				isSame = false;

			if (before.OriginalFileName != after.OriginalFileName)
				isSame = false;

			return isSame;
		}

		/// <summary>
		/// 比較PageData是否相同
		/// </summary>
		public static bool ComparePageData(PageData before, PageData after)
		{
			// Starts false, so a match is reported only when a background case sets it; any
			// background type other than White or Transparent always returns false.
			bool isSame = false;

			if (null == before || null == after)
			{
				return false;
			}

			// CreateDate is compared here, so two otherwise identical pages created at different
			// times are not equal.
			if (
					before.PageIndex == after.PageIndex &&
					before.PageSize.Width == after.PageSize.Width &&
					before.PageSize.Height == after.PageSize.Height &&
					before.CreateDate == after.CreateDate &&
					before.Background.BackgroundType == after.Background.BackgroundType
			)
			{
				switch (before.Background.BackgroundType)
				{
					case Sharp.RenbeTix.SHPenData.Types.BackgroundTypes.White:
						// Both backgrounds must be BackgroundSettingWhite before the cast, since
						// otherwise the casts would give null.
						if (
								before.Background is BackgroundSettingWhite && 
								after.Background is BackgroundSettingWhite)
						{
							var tmpBefore = before.Background as BackgroundSettingWhite;
							var tmpAfter = after.Background as BackgroundSettingWhite;
							if (
									tmpBefore.GetColor().Color == tmpAfter.GetColor().Color &&
									tmpBefore.BgFitType == tmpAfter.BgFitType
							)
							{
								isSame = true;
							}
						}
						break;
					case Sharp.RenbeTix.SHPenData.Types.BackgroundTypes.Transparent:
						if (
								before.Background is BackgroundSettingTransparent &&
								after.Background is BackgroundSettingTransparent
						)
							isSame = true;
						break;
					default:
						break;
				}
			}
			return isSame;
		}

		/// <summary>
		/// 比較NoteDetail是否相同
		/// </summary>
		public static bool CompareNoteDetail(TestNoteDetail before, TestNoteDetail after)
		{
			// Every listed field must match at once, including the dates and the Edited and
			// Removed flags, so comparing a note before and after an edit returns false.
			bool isSame = false; 

			if (null == before || null == after)
			{
				return false;
			}

			if ( 
					before.NoteId.Value == after.NoteId.Value &&
					before.NoteName == after.NoteName &&
					before.NoteIndex == after.NoteIndex &&
					before.Version == after.Version &&
					before.Edited == after.Edited &&
					before.Removed == after.Removed &&
					before.OriginalType == after.OriginalType && 
					before.OriginalFileName == after.OriginalFileName &&
					before.CreateDate == after.CreateDate &&
					before.ViewDate == after.ViewDate &&
					before.UpdateDate == after.UpdateDate &&
					before.PageDefaultBgType == after.PageDefaultBgType &&
					before.PageDefaultWidth == after.PageDefaultWidth &&
					before.PageDefaultHeight == after.PageDefaultHeight &&
					before.PageDefaultGridInterval == after.PageDefaultGridInterval &&
					before.PageDefaultGridDash == after.PageDefaultGridDash &&
					before.PageDefaultBgColor == after.PageDefaultBgColor && 
					before.PageDefaultBgFitType == after.PageDefaultBgFitType &&
					before.PageDefaultBgFileName == after.PageDefaultBgFileName 
			)
			{
				isSame = true;
			}
			return isSame;
		}

		/// <summary>
		/// 比較PageDetail是否相同
		/// </summary>
		public static bool ComparePageDetail(TestPageDetail before, TestPageDetail after)
		{
			// Returns true only for White or Transparent boards; any other board type gives false
			// even when index and size match.
			bool isSame = false;

			if (null == before || null == after)
			{
				return false;
			}
			if (
					before.PageIndex == after.PageIndex &&
					before.PageWidth == after.PageWidth &&
					before.PageHeight == after.PageHeight &&
					before.BoardType == after.BoardType
			)
			{
				switch (before.BoardType)
				{
					case Sharp.RenbeTix.SHPenData.Types.BackgroundTypes.White:
						if (
								before.BackgroundColor == after.BackgroundColor &&
								before.BackgroundFitType == after.BackgroundFitType
						)
						{
							isSame = true;
						}
						break;
					case Sharp.RenbeTix.SHPenData.Types.BackgroundTypes.Transparent:
						// A transparent board has no colour or fit settings, so matching the
						// top-level fields is enough.
						isSame = true;
						break;
					default:
						break;
				}

			}

			return isSame;
		}

		/// <summary>
		/// 比较ObjectDetail是否相同
		/// </summary>
		public static bool CompareObjectDetail(TestObjectDetail before, TestObjectDetail after)
		{
			// The ids are compared by their Value, and all the other listed fields must also be
			// equal for a true result.
			bool isSame = false;

			if (null == before || null == after)
			{
				return false;
			}

			if (
					before.PageId.Value == after.PageId.Value &&
					before.ObjectId.Value == after.ObjectId.Value &&
					before.ObjectType == after.ObjectType &&
					before.AuxType == after.AuxType &&
					before.Left == after.Left &&
					before.Top == after.Top &&
					before.Right == after.Right &&
					before.Bottom == after.Bottom &&
					before.ScaleX == after.ScaleX &&
					before.ScaleY == after.ScaleY &&
					before.Angle == after.Angle &&
					before.ReverseH == after.ReverseH &&
					before.ReverseV == after.ReverseV &&
					before.GroupId == after.GroupId &&
					before.GroupOrder == after.GroupOrder &&
					before.CreateDate == after.CreateDate &&
					before.Removed == after.Removed &&
					before.Strokes == after.Strokes &&
					before.FillColor == after.FillColor &&
					before.LineColor == after.LineColor &&
					before.LineThickness == after.LineThickness &&
					before.LineDash == after.LineDash &&
					before.LineStartCap == after.LineStartCap &&
					before.LineEndCap == after.LineEndCap &&
					before.Opacity == after.Opacity &&
					before.FontName == after.FontName &&
					before.FontSize == after.FontSize &&
					before.FontColor == after.FontColor &&
					before.Text == after.Text &&
					before.TextAlign == after.TextAlign &&
					before.TextBold == after.TextBold &&
					before.TextItalic == after.TextItalic &&
					before.TextUnderline == after.TextUnderline &&
					before.Image == after.Image &&
					before.TrimImage == after.TrimImage
			)
			{
				isSame = true;
			}

			return isSame;
		}

		/// <summary>
		/// 取得基本設定資訊 target: data initialization
		/// </summary>
		public static TestBasicInfoData GetTestBasicInfoData()
		{
			// Builds a separate test-side record from the controller's current basic settings so a
			// test can inspect them without holding the controller's BasicInfoData.
			var result = new TestBasicInfoData();
			BasicInfoData data = SHPenController.GetInstance().GetBasicInfoData();

			result.AppDBDirectoryPath = data.AppDBDirectoryPath;
			result.WorkingDirectoryPath = data.WorkingDirectoryPath;
			result.NoteDBDirectoryPath = data.NoteDBDirectoryPath;
			result.UseBackup = data.UseBackup;

			result.MaxPageCount = data.MaxPageCount;
			result.MaxStickyNoteCount = data.MaxStickyNoteCount;
			result.MaxObjectCount = data.MaxObjectCount;
			result.MaxImageObjectCount = data.MaxImageObjectCount;

			result.MaxUndoCount = data.MaxUndoCount;
			result.UndoPenObjectByStroke = data.UndoPenObjectByStroke;

			// The Dispatcher is carried over as well, so the test record refers to the same
			// dispatcher the controller reports.
			result.Dispatcher = data.Dispatcher;
			result.MinObjectSize = data.MinObjectSize;
			result.MinFontSize = data.MinFontSize;
			result.SaveThumbnailSize = data.SaveThumbnailSize;

			return result;
		}
	}
}
