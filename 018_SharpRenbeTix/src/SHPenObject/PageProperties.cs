/*
 * Holds one page's cached PageDetail and writes each change to the page table through UpdatePage,
 * naming the changed columns with selectors. Background images and temporary and preview files
 * live in the folder of NoteDataPath, and object queries read ObjectDetailDao by this page's id. A
 * new page is inserted and its background saved when it is built; one loaded from backup is only
 * wrapped. Either way the instance registers with NoteProperties as the page's operator.
 * Reordering is split: ProvisionalReorder changes the cache under a lock and returns a request
 * instead of writing it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenDataAccess;
using System.Windows;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenUtility;
using Point = System.Windows.Point;

namespace Sharp.RenbeTix.SHPenObject
{
	internal class PageProperties : Notable, IPageOperator
	{
		// ページのキー情報
		protected PageId id;
		/// <summary>
		/// Cached page row; getters read it, and setters change it and then write it.
		/// </summary>
		private PageDetail data;
		/// <summary>
		/// Guards only ProvisionalReorder.
		/// </summary>
		private Object locker = new Object();
        /// <summary>
        /// 現ページの親ページIDを取得、設定する
        /// </summary>
        public string ParentPageID
        {
            get
            {
                return data.ParentPageID;
            }
            set
            {
                // Rebuilds the cache from a fresh PageData instead of editing one field, then
                // writes with a null selector array.
                PageData pageData = this.GetData();
                pageData.ParentPageID = value;
                this.data = new PageDetail(this.id, pageData);
                this.UpdatePage(new PageDetail(this.ID, pageData), (PageDetail.Selector[])null);
            }
        }

		// Constructor
		public PageProperties(DataConnection connection, PageData data, PageId id, bool isLoadBackup)
			: base(connection)
		{
			this.id = id;
			this.data = new PageDetail(this.id, data);
			// Pages from backup already have their row and image, so only new pages are inserted
			// and have their background saved.
			if (!isLoadBackup)
			{
				InsertPage(new PageDetail(this.ID, data));
				this.SaveImage(data);
			}

			// 操作インターフェースを登録する
			NoteProperties.RegistPageOperator(this.ID, this);
		}

		// ノートID
		protected override string noteId
		{
			get
			{
				// Derived from the page id's parent, so the note id always follows this page's id.
				return ID.ParentId.Value.ToString();
			}
		}

		// ID
		public PageId ID
		{
			get
			{
				return this.id;
			}
		}

		// ページ番号
		public int PageIndex
		{
			get
			{
				return this.data.PageIndex;
			}
			set
			{
				data.PageIndex = value;
				// A clone is passed, so later edits of the cache do not reach the object handed to
				// UpdatePage.
				UpdatePage(data.Clone() as PageDetail, new PageDetail.Selector[] { PageDetail.Selector.page_index });
			}
		}

		// ページサイズ
		protected Size PageSize
		{
			get
			{
				return new Size(this.data.PageWidth, this.data.PageHeight);
			}
			set
			{
				this.data.PageWidth = value.Width;
				this.data.PageHeight = value.Height;
				UpdatePage(data.Clone() as PageDetail, new PageDetail.Selector[] { PageDetail.Selector.page_width, PageDetail.Selector.page_height });
			}
		}

		// 背景設定
		protected BackgroundSetting Background
		{
			get
			{
				// Background files sit beside the note database, in NoteDataPath's folder.
				string noteFolder = System.IO.Path.GetDirectoryName(NoteDataPath);
				return this.data.GetBackgroundData(noteFolder, true);
			}
			set
			{
				PageData pageData = GetData();
				pageData.Background = value;
				// The cache is replaced before SaveImage runs, because SaveImage reads the image
				// file name from it.
				this.data = new PageDetail(this.id, pageData);
				UpdatePage(new PageDetail(ID, pageData), (PageDetail.Selector[])null);
				this.SaveImage(pageData);
			}
		}

		// 作成日時
		public long CreateDate
		{
			get
			{
				return this.data.CreateDate;
			}
		}

		//--- 公開用の拡張メソッド

		// ページ設定の取得
		public Size GetPageSize()
		{
			return this.PageSize;
		}

		// ページ設定の変更
		public void SetPageSize(Size size)
		{
			this.PageSize = size;
		}

		// 背景設定の取得
		public BackgroundSetting GetBackground()
		{
			return this.Background;
		}

		// 背景設定の変更
		public void SetBackground(BackgroundSetting background)
		{
			if (background == null)
			{
				// A null background is refused with a Parameter error before anything is changed.
				throw new SHPenException(SHPenException.Errors.Parameter);
			}
			this.Background = background;
		}

		// 背景色の変更
		public bool SetBackgroundColor(ColorData color)
		{
			bool result = false;
			// Returns false when there is no background or SetColor returns false; only on true is
			// the color's ToString form stored and background_color written.
			if (this.Background != null)
			{
				result = this.Background.SetColor(color);
				if (result)
				{
					this.data.BackgroundColor = color.Color.ToString();
					UpdatePage(data.Clone() as PageDetail, new PageDetail.Selector[] { PageDetail.Selector.background_color });
				}
			}
			return result;
		}

        // 背景画像の保存
        protected string SaveImage(PageData data)
        {
            // ページID
            string pageid = ID.Value.ToString();

            // データベースに記録しているフォルダのパスを取得
            string folderPath = System.IO.Path.GetDirectoryName(NoteDataPath);

            // 画像を保存する前に古いデータを削除
            DataUtility.DeleteFiles(folderPath,
                data.Background.GetImageFileName(pageid, true));

            // 背景を保存する
            BitmapData backgroundImage = data.Background.BgImage;
            // The file name is taken from the cached this.data, not from the argument; callers
            // rebuild the cache from the same PageData first, so the two match.
            string fileName = string.Empty;
			
            //LDCSより受け取ったファイルパスは、データベースに保存しない
			BitmapReference LDCSFile = backgroundImage as BitmapReference;
			// A reference whose path contains the template marker is not copied, and the cached
			// name is returned unchanged. The page's old image files have already been deleted
			// above by this point.
			if (LDCSFile != null && LDCSFile.FilePath.Contains("DEFAULT_TMEPLATE"))
			{
				fileName = this.data.BackgroundImage;
				return fileName;
			}
			
            if (backgroundImage != null)
            {
                fileName = this.data.BackgroundImage;
				// With a blank cached file name nothing is written, and the returned name is blank
				// as well.
				if (!string.IsNullOrWhiteSpace(fileName))
                {
					string filePath = System.IO.Path.Combine(folderPath, fileName);
					backgroundImage.Save(filePath);
                    // After saving, the background points at the written file instead of the
                    // bitmap it held.
                    data.Background.BgImage = new BitmapReference(filePath);
                }
            }
            return fileName;
        }

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <param name="isReference">if set to <c>true</c> [is reference].</param>
		/// <returns>PageData.</returns>
		public PageData GetData(bool isReference = true)
		{
			string folderPath = System.IO.Path.GetDirectoryName(NoteDataPath);
			// isReference is passed through, together with the note folder, to PageDetail.GetData.
			return data.GetData(folderPath, isReference);
		}

		/// <summary>
		/// Gets the objects.
		/// </summary>
		/// <returns>Collection&lt;ObjectData&gt;.</returns>
		public Collection<ObjectDetail> GetObjects()
		{
			Collection<ObjectDetail> details = null;
			using (ObjectDetailDao dao = new ObjectDetailDao(noteId, NoteDataPath))
			{
				// Only objects with no GroupId are returned; grouped ones come from
				// GetGroupObjects.
				details = new Collection<ObjectDetail>(dao.Select(this.ID.Value.ToString()).Where(x => string.IsNullOrEmpty(x.GroupId)).ToList<ObjectDetail>());
			}
			return details;
		}

		/// <summary>
		/// Gets the group objects.
		/// </summary>
		/// <param name="groupId">The group id.</param>
		/// <returns>Collection&lt;ObjectDetail&gt;.</returns>
		public Collection<ObjectDetail> GetGroupObjects(ObjectId groupId)
		{
			Collection<ObjectDetail> details = null;
			using (ObjectDetailDao dao = new ObjectDetailDao(noteId, NoteDataPath))
			{
				details = dao.SelectGroup(this.ID.Value.ToString(), groupId.Value.ToString());
			}
			return details;
		}

		// オブジェクト数の取得
		public int GetObjectCount()
		{
			int count = 0;
			using (ObjectDetailDao dao = new ObjectDetailDao(noteId, NoteDataPath))
			{
				// The DAO count is narrowed to int.
				count = (int)dao.Count(ID.Value.ToString());
			}
			return count;
		}

		public void Remove(ObjectId id)
		{
			this.RemoveObject(this.ID.Value.ToString(), id.Value.ToString());
		}

		public void RemoveAllObject()
		{
			// Passes null as the object id to RemoveObject for this page.
			this.RemoveObject(this.ID.Value.ToString(), null);
		}

		// 添付ファイルの削除
		public void RemoveAttachments()
		{
			string pageId = ID.Value.ToString();
			// 削除するフォルダ
			string folderPath = System.IO.Path.GetDirectoryName(NoteDataPath);
			// 一時ファイル
			DataUtility.DeleteFiles(folderPath, ImageUtility.GetFileName("TMP_", pageId, ".*", false));
			// プレビューファイル
			DataUtility.DeleteFiles(folderPath, ImageUtility.GetFileName("PRV_", pageId, ".*", false));
		}

		// 仮置き順番変更用リクエスト
		public RequestQuery ProvisionalReorder(int index)
		{
			lock (locker)
			{
				// データを更新する
				RequestQuery query = null;
				// Nothing is written here. An unchanged index returns null; for example, a page at
				// index 2 asked for 2 gives null, while asked for 3 it caches 3 and returns a
				// page_index request.
				if (data.PageIndex != index)
				{
					data.PageIndex = index;
					query = PageDetailDao.GetUpdateRequest(data, new PageDetail.Selector[] { PageDetail.Selector.page_index });
				}
				return query;
			}
		}

		// ページ表示情報の設定
		public void SetPageData(double scalefactor, Point displayPosition, int pageType, int zindex, bool isToUpdate = false)
		{
			// pageType is stored only when one of the four checked values differs, and it is not
			// among the selectors written.
			if (CheckIsDataModified(scalefactor, displayPosition.X, displayPosition.Y, zindex))
			{
				data.Scalefactor = scalefactor;
				data.DisplayPointX = displayPosition.X;
				data.DisplayPointY = displayPosition.Y;
				data.PageType = pageType;
				data.ZIndex = zindex;
				// Without isToUpdate, only the cache changes.
				if (isToUpdate)
				{
					UpdatePage(data.Clone() as PageDetail, new PageDetail.NewSelector[]
					{
						PageDetail.NewSelector.scalefactor,
						PageDetail.NewSelector.displaypoint_x,
						PageDetail.NewSelector.displaypoint_y,
						PageDetail.NewSelector.zindex
					});
				}
			}
		}

		// ページ表示情報が変更されているか
		private bool CheckIsDataModified(double scalefactor, double displayPointX, double displayPointY, int zindex)
		{
			// Uses exact double comparison. For example, passing scale 1.0, point (10,20) and z 0
			// again returns false and skips the update.
			if (data.Scalefactor == scalefactor
				&& data.DisplayPointX == displayPointX
				&& data.DisplayPointY == displayPointY
				&& data.ZIndex == zindex)
			{
				return false;
			}
			return true;
		}
	}
}
