/*
 * Prints note pages through one shared instance, either by rasterising each page for a
 * System.Drawing PrintDocument (StartPrint) or by laying the page objects onto WPF fixed pages and
 * writing them to an XPS print queue (StartPrintXps). In the PrintDocument path, StartPrint keeps
 * only the pages worth printing, configures the printer and calls Print. Each PrintPage event then
 * splits the sheet into one, two or four cells and calls drawImage per cell. drawImage asks
 * createPrintImage for the bitmap at pageIds[printCounter], scales it to fit, draws it and
 * advances printCounter. The fields pageIds, printCounter, nUp, printerData and backgroundCapture
 * therefore carry state from StartPrint into every PrintPage callback.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Xps;

using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenUtility;
using ElnoVo.SHPenExternal.Print;

using Page = Sharp.RenbeTix.SHPenControl.Page;
using BitmapData = Sharp.RenbeTix.SHPenData.BitmapData;
using Size = System.Windows.Size;
using Point = System.Drawing.Point;
using Image = System.Drawing.Image;
using Brushes = System.Windows.Media.Brushes;

namespace Sharp.RenbeTix.SHPenExternal.Print {
	/// <summary>	プリンタ管理クラス	</summary>
	public class SHPrinterManager : IDisposable {
		/// <summary> シングルトン	</summary>
		private static SHPrinterManager self = null;
		/// <summary>	PrintDocument型フィールド	</summary>
		private PrintDocument pd;
		/// <summary>	印刷pageId集合	</summary>
		private Collection<PageId> pageIds;
		/// <summary>	印刷枚数カウンタ	</summary>
		private Int32 printCounter;
		/// <summary>	印刷ページ構成	</summary>
		private NUpTypes nUp;
		/// <summary>	dispasedフィールド	</summary>
		private Boolean dispased = false;
		/// <summary>	背景キャプチャ	</summary>
		private BitmapData backgroundCapture;
		/// <summary>	PrinterData型フィールド	</summary>
		private PrinterData printerData;

		/// <summary>	コンストラクタ	</summary>
		private SHPrinterManager() {
			// The handler is attached once here, so every later Print call on this document routes
			// each sheet through pd_PrintPage.
			pd = new PrintDocument();
			pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);
			pageIds = new Collection<PageId>();
		}

		/// <summary>	デストラクタ	</summary>
		~SHPrinterManager() {
			// Shares the Dispose path; the dispased flag turns any second call into a no-op.
			Dispose(true);
		}

		///<inheritdoc />
		public void Dispose() {
			Dispose(true);
		}
		/// <summary>	破棄メソッド	</summary>
		/// <param name="flag">	破棄フラグ	</param>
		protected virtual void Dispose(Boolean flag) {
			if (dispased == false) {
				if (flag) {
					if (pd != null) {
						pd.Dispose();
						pd = null;
					}
				}
				dispased = true;
			}
		}

		/// <summary>	インスタンス取得メソッド	</summary>
		public static SHPrinterManager GetInstance() {
			// シングルトンパターンのため、インスタンスが作られていなければインスタンスを生成する
			if (self == null) {
				// Created on first call and reused afterwards, so the pageIds, counter and
				// settings fields are shared by every caller.
				self = new SHPrinterManager();
			}
			return self;
		}

		/// <summary>	インストールされているプリンタを取得するメソッド	</summary>
		public Collection<String> GetInstalledPrinters() {
			Collection<String> names = new Collection<String>();
			foreach (String printerName in PrinterSettings.InstalledPrinters) {
				names.Add(printerName);
			}
			return names;
		}

		/// <summary>	デフォルトプリンタを取得するメソッド	</summary>
		public String GetDefaultPrinter() {
			// Reads the name from pd's current settings, so after a StartPrint that ran
			// setPrinterData it reports the printer last printed to.
			return pd.PrinterSettings.PrinterName;
		}

		/// <summary>	PDF印刷メソッド	</summary>
		/// <param name="data">	プリンタの設定情報を含むデータ	</param>
		/// <param name="ids">	ページID集合	</param>
		/// <param name="bgCapture">	背景キャプチャ	</param>
		/// <param name="settings">PrinterSettings定義情報。指定がない場合はPrinterData定義情報から設定を生成する</param>
		public void StartPrint(PrinterData data, Collection<PageId> ids, BitmapImage bgCapture = null, PrinterSettings settings = null) {
			this.printerData = data;
			// Stored as a field because createPrintImage, called later from the PrintPage event,
			// passes it into each page's print image.
			this.backgroundCapture = bgCapture == null ? null : new BitmapEntity(bgCapture);
			// Cleared before validation so ids left from an earlier job never leak into this one,
			// even when the arguments are rejected.
			pageIds.Clear();
			if (data == null || ids == null) {
				throw new SHPenException(SHPenException.Errors.Parameter);
			}
			// ノート管理
			NoteManager nm = NoteManager.GetInstance();
			Note note = null;
			// Only the first id's parent note is opened, and every id is looked up in that note.
			if (ids.Count > 0) {
				note = nm.GetNote(ids[0].ParentId);
				note.OpenNote();
			}

			// ページ情報
			foreach (PageId id in ids) {
				Page page = null;
				try {
					if (note != null) {
						page = note.GetPage(id);
					}
				} catch {
					// A page whose lookup throws is skipped, not treated as fatal.
					continue;
				}
				if (page != null) {
					// A page is printed when it has content or at least one sticky note page;
					// blank pages without sticky notes are dropped.
					if (!page.IsEmpty() || 0 < note.GetStickyNotePages(id).Count) {
						pageIds.Add(id);
					}
				}
			}
			if (note != null) {
				note.CloseNote(false);
			}

			// Reset so the first PrintPage callback renders pageIds[0].
			printCounter = 0;
			if (settings != null) {
				//ユーザ指定がある場合は、その設定を利用して印刷処理を行う
				pd.PrinterSettings = settings;
				// Caller-supplied settings always print one page per sheet, whatever data.NUp
				// holds.
				this.nUp = NUpTypes.Normal;
			}
			else {
				setPrinterData(data);
			}
			// Left and right margins come from HardMarginX and top and bottom from HardMarginY, so
			// content starts at the printable edge.
			Int32 marginY = (Int32)pd.DefaultPageSettings.HardMarginX;
			Int32 marginX = (Int32)pd.DefaultPageSettings.HardMarginY;
			Margins margins = new Margins(marginY, marginY, marginX, marginX);
			pd.DefaultPageSettings.Margins = margins;
			if (pageIds.Count == 0) {
				// When no page survived the filter, no print job is sent at all.
				return;
			}
			// Print raises PrintPage repeatedly until a handler sets HasMorePages to false, so the
			// whole job completes before the ids are cleared.
			pd.Print();
			pageIds.Clear();
		}

		/// <summary>
		/// XPS印刷メソッド
		/// </summary>
		/// <param name="data">	プリンタの設定情報を含むデータ	</param>
		/// <param name="ids">	ページ情報集合	</param>
		/// <param name="bgCapture">	背景キャプチャ	</param>
		public void StartPrintXps(PrinterData data, Collection<PageId> ids, BitmapImage bgCapture = null, PrintTicket specificationTicket = null) {
			// Unlike StartPrint, no filtering happens: every id is printed, empty pages included,
			// and each page's note is fetched by its own ParentId.
			if (data == null || ids == null) {
				throw new SHPenException(SHPenException.Errors.Parameter);
			}
			PageCanvas canvas;
			// ノート管理
			NoteManager nm = NoteManager.GetInstance();

			FixedDocument fixedDocument = new FixedDocument();

			// XPSDocument作成
			PrintQueue targetQueue = new PrintQueue(new LocalPrintServer(), data.PrinterName);
			XpsDocumentWriter xpsDocumentWriter = PrintQueue.CreateXpsDocumentWriter(targetQueue);
			// The queue's default ticket is used unless the caller passes one; CreatePrintTicket
			// then overwrites copies, duplex, colour, N-up and orientation on whichever ticket was
			// chosen.
			PrintTicket printTicket = targetQueue.DefaultPrintTicket;
			if (specificationTicket != null) {
				printTicket = specificationTicket;
			}

			printTicket = CreatePrintTicket(data, printTicket);
			foreach (PageId id in ids) {
				Page page = nm.GetNote(id.ParentId).GetPage(id);
				PageDataObject pdo = page.Copy(false);
				Size size = pdo.PageData.PageSize;
				// Set for each page, so the paginator ends up with the size of the last page.
				fixedDocument.DocumentPaginator.PageSize = size;

				canvas = new PageCanvas(size, pdo.PageData.Background, 0);
				canvas.UpdateLayout();

				FixedPage.SetLeft(canvas, 0);
				FixedPage.SetTop(canvas, 0);

				PageContent pageContent;
				FixedPage fixedPage;

				foreach (ObjectValue o in pdo.Objects) {
					UIElement u = UIElementCreater.Create(o);
					// Objects for which no element can be created are left out of the page.
					if (u != null) {
						canvas.EditLayer.Children.Add(u);
					}

				}

				// ページコンテンツ、ページを作成
				pageContent = new PageContent();
				fixedPage = new FixedPage();
				fixedPage.Width = size.Width;
				fixedPage.Height = size.Height;
				fixedPage.Children.Add(canvas);
				// The page is not in a window, so Measure and Arrange are what give the canvas a
				// layout before the writer serialises it.
				fixedPage.Measure(size);
				fixedPage.Arrange(new Rect(new System.Windows.Point(), size));
				fixedPage.UpdateLayout();
				((IAddChild)pageContent).AddChild(fixedPage);
				fixedDocument.Pages.Add(pageContent);
			}

			// All pages go to the queue as a single document with one ticket.
			xpsDocumentWriter.Write(fixedDocument, printTicket);
		}

		/// <summary>	印刷データを設定するメソッド	</summary>
		private void setPrinterData(PrinterData data) {
			// Also stores nUp, which decides how many pages pd_PrintPage puts on each sheet.
			pd.PrinterSettings.PrinterName = data.PrinterName;
			pd.PrinterSettings.Copies = (Int16)data.Copies;
			// A value outside the listed cases leaves the existing duplex setting unchanged; the
			// colour switch below behaves the same way.
			switch (data.Duplex) {
				case DuplexTypes.Simplex:
					pd.PrinterSettings.Duplex = Duplex.Simplex;
					break;
				case DuplexTypes.Horizontal:
					pd.PrinterSettings.Duplex = Duplex.Horizontal;
					break;
				case DuplexTypes.Vertical:
					pd.PrinterSettings.Duplex = Duplex.Vertical;
					break;
			}
			switch (data.Color) {
				case ColorTypes.Color:
					pd.DefaultPageSettings.Color = true;
					break;
				case ColorTypes.Monochrome:
					pd.DefaultPageSettings.Color = false;
					break;
			}
			nUp = data.NUp;
			pd.DefaultPageSettings.Landscape = data.Landscape;
		}

		/// <summary>
		/// 印刷チケットを設定する。
		/// </summary>
		private PrintTicket CreatePrintTicket(PrinterData data, PrintTicket ticket) {
			// The passed ticket is changed in place and the same object is returned.
			ticket.CopyCount = data.Copies;
			switch (data.Duplex) {
				case DuplexTypes.Simplex:
					ticket.Duplexing = Duplexing.OneSided;
					break;
				case DuplexTypes.Horizontal:
					// Horizontal maps to long-edge and Vertical to short-edge two-sided printing,
					// matching the Duplex values used in setPrinterData.
					ticket.Duplexing = Duplexing.TwoSidedLongEdge;
					break;
				case DuplexTypes.Vertical:
					ticket.Duplexing = Duplexing.TwoSidedShortEdge;
					break;
			}
			switch (data.Color) {
				case ColorTypes.Color:
					ticket.OutputColor = OutputColor.Color;
					break;
				case ColorTypes.Monochrome:
					ticket.OutputColor = OutputColor.Monochrome;
					break;
			}
			ticket.PagesPerSheetDirection = PagesPerSheetDirection.BottomRight;
			switch (data.NUp) {
				case NUpTypes.Normal:
					ticket.PagesPerSheet = 1;
					break;
				case NUpTypes.TwoUp:
					ticket.PagesPerSheet = 2;
					break;
				case NUpTypes.FourUp:
					ticket.PagesPerSheet = 4;
					break;
			}
			ticket.PageOrientation = data.Landscape ? PageOrientation.Landscape : PageOrientation.Portrait;
			return ticket;
		}


		/// <summary>	画像を描画するメソッド	</summary>
		/// <param name="rect">			矩形		</param>
		private void drawImage(PrintPageEventArgs e, Rectangle rect) {
			// The source image is drawn in tiles of up to 1000 by 1000 source pixels, each scaled
			// into a cell of scaleSplit device units.
			const int SPLIT = 1000;
			Rectangle src, dest;
			src = new Rectangle();
			dest = new Rectangle();

			try {
				using (Image pic = createPrintImage()) {
					// Fit-inside scaling; with rect 800x1000 and a 2000x2000 image, scale =
					// min(0.4, 0.5) = 0.4, giving an 800x800 image moved down (1000 - 800) / 2 =
					// 100 to centre it.
					double scale = Math.Min((double)rect.Width / (double)pic.Width, (double)rect.Height / (double)pic.Height);
					int destWidth = rect.Width;
					int destHeight = rect.Height;
					rect.Width = (int)Math.Ceiling(pic.Width * scale);
					rect.Height = (int)Math.Ceiling(pic.Height * scale);
					rect.X = rect.X + (destWidth - rect.Width) / 2;
					rect.Y = rect.Y + (destHeight - rect.Height) / 2;

					// Truncated to whole units; in the example above each tile is 1000 * 0.4 = 400
					// units.
					Int32 scaleSplit = (Int32)(SPLIT * scale);

					// Runs Height / SPLIT + 1 times; for a height of 2500 the parts are 0, 1 and
					// 2, and the last one copies only the remaining 500 rows.
					for (int pHeightPart = 0; pHeightPart <= pic.Height / SPLIT; ++pHeightPart) {
						src.Y = pHeightPart * SPLIT;
						dest.Y = rect.Y + pHeightPart * scaleSplit;
						if (src.Y + SPLIT > pic.Height) {
							src.Height = pic.Height - src.Y;
						}
						else {
							src.Height = SPLIT;
						}
						// Clamps the final row of tiles to the bottom of the fitted rectangle so
						// rounding in scaleSplit cannot overrun it; the column check below does
						// the same on the right.
						if (dest.Y + scaleSplit > rect.Height + rect.Y) {
							dest.Height = rect.Height - (dest.Y - rect.Y);
						}
						else {
							dest.Height = scaleSplit;
						}
						for (int pWidthPart = 0; pWidthPart <= pic.Width / SPLIT; ++pWidthPart) {
							src.X = pWidthPart * SPLIT;
							dest.X = rect.X + pWidthPart * scaleSplit;
							if (src.X + SPLIT > pic.Width) {
								src.Width = pic.Width - src.X;
							}
							else {
								src.Width = SPLIT;
							}
							if (dest.X + scaleSplit > rect.Width + rect.X) {
								dest.Width = rect.Width - (dest.X - rect.X);
							}
							else {
								dest.Width = scaleSplit;
							}
							e.Graphics.DrawImage(pic, dest, src, GraphicsUnit.Pixel);
						}
					}
				}
			}
			catch (Exception ex) {
				// Emptying pageIds makes every later printCounter < pageIds.Count check false
				// before the error is rethrown.
				pageIds.Clear();
				throw SHPenException.Get(ex);
			}
			// Advanced only after a successful draw; pd_PrintPage relies on it to know how many
			// pages remain.
			++printCounter;
		}

		/// <summary>	印刷イメージを作成するメソッド	</summary>
		private System.Drawing.Image createPrintImage() {
			System.Drawing.Image pic = null;
			// printCounter must be below pageIds.Count here; pd_PrintPage checks this before every
			// call after the first on a sheet.
			PageId id = pageIds[printCounter];
			PrinterData data = printerData;
			BitmapData bitCapture = this.backgroundCapture;

			// ページ情報
			Note note = null;

			NoteManager nm = NoteManager.GetInstance();
			note = nm.GetNote(id.ParentId);
			note.OpenNote();
			try {
				Page page = note.GetPage(id);
				BitmapSource bs = page.GetPrintImage(data.BackgroundColor, bitCapture);
				if (bs != null) {
					// Text overlay is only composed when a date or a page number is requested.
					if (data.Date != PositionTypes.None || data.PageNumber != PositionTypes.None) {
						Grid grid = new Grid();
						grid.Width = bs.Width;
						grid.Height = bs.Height;

						System.Windows.Controls.Image image = new System.Windows.Controls.Image();
						image.Source = bs;

						grid.Children.Add(image);
						// Inside this branch at least one position is set, so equal positions mean
						// the two texts would overlap; they are moved to top right and bottom
						// centre.
						if (data.Date == data.PageNumber) {
							data.Date = PositionTypes.RightTop;
							data.PageNumber = PositionTypes.CenterBottom;
						}
						if (data.Date != PositionTypes.None) {
							// The time is taken again for each page, so pages in one job can show
							// different times.
							grid.Children.Add(CreateInsertText(DateTime.Now.ToString(), data.Date));
						}
						if (data.PageNumber != PositionTypes.None) {
							grid.Children.Add(CreateInsertText(page.GetPageIndex().ToString(), data.PageNumber));
						}

						grid.Arrange(new Rect(0, 0, grid.Width, grid.Height));
						grid.UpdateLayout();
						// Rendered at the fixed 96 dpi from DotsPerInch, so the grid's width and
						// height map directly to pixels.
						var rtb = new RenderTargetBitmap((int)grid.Width, (int)grid.Height, DotsPerInch.X, DotsPerInch.Y, PixelFormats.Pbgra32);
						rtb.Render(grid);
						rtb.Freeze();
						bs = rtb;
						grid.Children.Clear();
						grid = null;
					}

					// Converts the WPF bitmap to a System.Drawing bitmap by encoding it as BMP
					// into memory and decoding it again.
					using (MemoryStream ms = new MemoryStream()) {
						BmpBitmapEncoder e = new BmpBitmapEncoder {
							Frames = { BitmapFrame.Create(bs) }
						};
						e.Save(ms);
						pic = new System.Drawing.Bitmap(ms);
					}
				}
			}
			catch (Exception ex) {
				// A partly built bitmap is released before the wrapped error is rethrown.
				if (pic != null) {
					pic.Dispose();
					pic = null;
				}
				throw SHPenException.Get(ex);
			}
			note.CloseNote(false);
			ThreadUtility.FlushWindowsRendering(DispatcherPriority.Loaded);
			return pic;
		}

		/// <summary>
		/// Builds a transparent, borderless text box with 20-point text, placed in a grid corner or
		/// edge by its alignment and kept 10 units from the border.
		/// </summary>
		private TextBox CreateInsertText(String str, PositionTypes types) {
			TextBox ret = new TextBox();
			ret.Background = Brushes.Transparent;
			ret.BorderBrush = Brushes.Transparent;
			ret.Text = str;
			ret.FontSize = 20.0;
			switch (types) {
				case PositionTypes.CenterTop:
					ret.VerticalAlignment = VerticalAlignment.Top;
					ret.HorizontalAlignment = HorizontalAlignment.Center;
					break;
				case PositionTypes.CenterBottom:
					ret.VerticalAlignment = VerticalAlignment.Bottom;
					ret.HorizontalAlignment = HorizontalAlignment.Center;
					break;
				case PositionTypes.LeftTop:
					ret.VerticalAlignment = VerticalAlignment.Top;
					ret.HorizontalAlignment = HorizontalAlignment.Left;
					break;
				case PositionTypes.LeftBottom:
					ret.VerticalAlignment = VerticalAlignment.Bottom;
					ret.HorizontalAlignment = HorizontalAlignment.Left;
					break;
				case PositionTypes.RightTop:
					ret.VerticalAlignment = VerticalAlignment.Top;
					ret.HorizontalAlignment = HorizontalAlignment.Right;
					break;
				case PositionTypes.RightBottom:
					ret.VerticalAlignment = VerticalAlignment.Bottom;
					ret.HorizontalAlignment = HorizontalAlignment.Right;
					break;
			}
			ret.Margin = new Thickness(10, 10, 10, 10);
			return ret;
		}



		/// <summary>	PrintPage時の子メソッド	</summary>
		private void pd_PrintPage(Object sender, PrintPageEventArgs e) {
			// ページ印刷
			Int32 margin = e.PageSettings.Margins.Top;
			Int32 width, height;
			Point tl, tr, bl, br;
			// MarginBounds is the area inside the margins set in StartPrint; the top margin value
			// is reused below as the gap between cells.
			Rectangle rect = e.MarginBounds;

			switch (nUp) {
				case NUpTypes.Normal:
					drawImage(e, rect);
					break;
				case NUpTypes.TwoUp:
					width = rect.Width;
					// For MarginBounds height 1000 and margin 50, each cell is (1000 - 50) / 2 =
					// 475 high, and the second cell starts 525 below the first.
					height = (rect.Height - margin) / 2;
					tl = new Point(rect.X, rect.Y);
					bl = new Point(rect.X, rect.Y + height + margin);

					drawImage(e, new Rectangle(tl.X, tl.Y, width, height));										// 左上コンテンツ印刷
					// Each drawImage advances printCounter, so with an odd page count the last
					// sheet has only its upper cell filled.
					if (printCounter < pageIds.Count) {
						drawImage(e, new Rectangle(bl.X, bl.Y, width, height));									// 左下コンテンツ印刷
					}
					break;
				case NUpTypes.FourUp:
					width = (rect.Width - margin) / 2;
					height = (rect.Height - margin) / 2;
					tl = new Point(rect.X, rect.Y);
					tr = new Point(rect.X + width + margin, rect.Y);
					bl = new Point(rect.X, rect.Y + height + margin);
					br = new Point(rect.X + width + margin, rect.Y + height + margin);

					drawImage(e, new Rectangle(tl.X, tl.Y, width, height));										// 左上コンテンツ印刷
					if (printCounter < pageIds.Count) {
						drawImage(e, new Rectangle(tr.X, tr.Y, width, height));									// 右上コンテンツ印刷
					}
					if (printCounter < pageIds.Count) {
						drawImage(e, new Rectangle(bl.X, bl.Y, width, height));									// 左下コンテンツ印刷
					}
					if (printCounter < pageIds.Count) {
						drawImage(e, new Rectangle(br.X, br.Y, width, height));									// 右下コンテンツ印刷
					}
					break;
			}

			// Another sheet is requested while any id has not yet been drawn.
			if (printCounter < pageIds.Count) {
				e.HasMorePages = true;
			}
			else {
				e.HasMorePages = false;
			}
		}
	}
}
