/*
 * Base class for note objects that run note, note-folder and search-index database work. Most of
 * that work is posted as delegates to DataRequestThread queues, and AppDataPath and SearchDataPath
 * both sit in the connection's AppFolderPath. Queued delegates catch their own exceptions and pass
 * them to NoteManager's ErrorDispatcher, so nothing reaches the caller. A status field and a
 * counter, shared between threads, let a caller block until requests queued earlier on the
 * GetInstance thread have been passed. To do this, WaitRequest queues a marker that reports back
 * through AsyncDataController.Notification, WaitEnd polls until it does, and WaitProcessCancel can
 * end the wait early.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;

using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenDataAccess;
using Sharp.RenbeTix.SHPenDataAccess.Types;

namespace Sharp.RenbeTix.SHPenObject
{
	internal abstract class Objectable
	{
		/// <summary>
		/// Supplies AppFolderPath and BackupFolderPath for every path this class builds.
		/// </summary>
		protected DataConnection connection;                    // 接続情報

		protected const string AppDataName = "PenSoftware.db";  // アプリケーションデータベース名
		protected const string SearchDataName = "PenSearch.db"; // 検索データベース名

		// 同期に関連する項目
		private const int interval = 100;           // 同期確率処理の間隔（ミリ秒）
		/// <summary>
		/// Counts WaitRequest markers that have not yet called back; status returns to Idle only
		/// when this reaches zero.
		/// </summary>
		private int WaitProcessCount;               // 同時に発生する同期必要処理の数
		/// <summary>
		/// Read by WaitEnd's polling loop and written from the marker callback, so it is shared
		/// across threads.
		/// </summary>
		private SyncStatus status;                  // 同期ステータス

		// 同期ステータス
		private enum SyncStatus
		{
			Idle = 0,                               // 同期処理不要な状態
			Wait = 1,                               // 同期処理要求で同期待機中
			/// <summary>
			/// Set only by WaitProcessCancel, and makes WaitEnd return false.
			/// </summary>
			Canceled = 2,                           // 同期処理キャンセル
		}

		// Constructor

		// 初期化処理
		protected Objectable(DataConnection connection)
		{
			this.connection = connection;
		}

		// ************************************************************
		// common method
		// ************************************************************

		// アプリケーションデータベースの格納パス
		protected string AppDataPath
		{
			get
			{
				return System.IO.Path.Combine(connection.AppFolderPath, AppDataName);
			}
		}

		// 検索関連データベースの格納パス
		protected string SearchDataPath
		{
			get
			{
				return System.IO.Path.Combine(connection.AppFolderPath, SearchDataName);
			}
		}

		// ************************************************************
		// protected method

		// ノート（ノート情報、ページ情報、オブジェクト情報）の削除
		protected void RemoveNote(string noteId = null)
		{
			// A null or blank id means every note: all note rows, every note folder and the whole
			// search table are removed.
			if (string.IsNullOrWhiteSpace(noteId))
			{
				// 一括清掃でノート情報の取得
				Collection<NoteDetail> notes = null;
				// The list is read before Delete(null) clears the note table, because each note's
				// id is needed to find its folder under BackupFolderPath.
				using (NoteDetailDao dao = new NoteDetailDao(AppDataPath))
				{
					notes = dao.Select();
					dao.Delete(null);
				}

				// 管轄下のページ、オブジェクト情報も削除
				foreach (var note in notes)
				{
					// Each folder removal is queued, so it may finish after RemoveNote has
					// returned.
					DeleteNoteDatabase(connection.BackupFolderPath, note.NoteId);
				}

				// 検索テキストの削除
				RemoveSearchDirectly();
			}
			else
			{
				// ノートのドキュメントデータベースを削除
				DeleteNoteDatabase(connection.BackupFolderPath, noteId);

				// 検索テキストの削除
				RemoveSearchDirectly(noteId);

				// ノート情報の削除
				using (NoteDetailDao dao = new NoteDetailDao(AppDataPath))
				{
					// The note row is removed last, after its folder deletion is queued and its
					// search rows are gone.
					dao.Delete(noteId);
				}
			}
		}

		// ノート情報の削除
		private void DeleteNoteDatabase(string directory, string noteId)
		{
			// ディレクトリを削除
			string path = System.IO.Path.Combine(directory, noteId);
			// A note with no backup folder is skipped without error.
			if (System.IO.Directory.Exists(path))
			{
				try
				{
					// WaitRequest is called before queuing the delete, so the delegate's WaitEnd
					// holds the deletion until requests already queued on the GetInstance thread
					// have reported back.
					DataRequestThread thread = DataRequestThread.GetTask();
					WaitRequest();
					thread.SendMessage(delegate
					{
						try
						{
							WaitEnd();
							DataUtility.DeleteDirectory(path);
						}
						catch (Exception error)
						{
							NoteManager.GetInstance().ErrorDispatcher(error);
						}
					});
				}
				catch (Exception error)
				{
					// Only failures while getting the thread or queuing are wrapped as FileAccess;
					// errors inside the delegate go to ErrorDispatcher.
					throw new SHPenException(SHPenException.Errors.FileAccess, error);
				}
			}
		}

		// 検索関連テーブルの削除
		protected void RemoveSearch(string noteId = null, string pageId = null, string objectId = null)
		{
			// Queued form of RemoveSearchDirectly; it returns before any row is deleted.
			DataRequestThread thread = DataRequestThread.GetInstance();
			thread.SendMessage(delegate
			{
				try
				{
					RemoveSearchDirectly(noteId, pageId, objectId);
				}
				catch (Exception error)
				{
					NoteManager.GetInstance().ErrorDispatcher(error);
				}
			});
		}

		// 検索関連テーブルの削除
		protected void RemoveSearchDirectly(string noteId = null, string pageId = null, string objectId = null)
		{
			// The deepest non-blank id picks the scope. For example, ("n1", "p1", null) deletes
			// the TextInput and InkAnalysis rows of page p1 in note n1. A blank noteId empties the
			// table, and with a blank pageId the note-level deletes below also run.
			if (string.IsNullOrWhiteSpace(noteId))
			{
				// 検索関連テーブルを空にする
				using (TextSearchDao dao = new TextSearchDao(SearchDataPath))
				{
					dao.DeleteAll();
				}
			}

			// Note-level deletion also removes NoteTitle entries; page- and object-level deletion
			// touch only TextInput and InkAnalysis.
			if (string.IsNullOrWhiteSpace(pageId))
			{
				// 検索関連テーブルのノート単位の削除
				using (TextSearchDao dao = new TextSearchDao(SearchDataPath))
				{
					dao.Delete((int)SearchTypes.NoteTitle, noteId);
					dao.Delete((int)SearchTypes.TextInput, noteId);
					dao.Delete((int)SearchTypes.InkAnalysis, noteId);
				}
			}
			else if (string.IsNullOrWhiteSpace(objectId))
			{
				// 検索関連テーブルのページ単位の削除
				using (TextSearchDao dao = new TextSearchDao(SearchDataPath))
				{
					dao.Delete((int)SearchTypes.TextInput, noteId, pageId);
					dao.Delete((int)SearchTypes.InkAnalysis, noteId, pageId);
				}
			}
			else
			{
				// 検索関連テーブルのオブジェクト単位の削除
				using (TextSearchDao dao = new TextSearchDao(SearchDataPath))
				{
					dao.Delete((int)SearchTypes.TextInput, noteId, pageId, objectId);
					dao.Delete((int)SearchTypes.InkAnalysis, noteId, pageId, objectId);
				}
			}

		}

		// 検索関連テーブルのページに属したオブジェクトを削除
		protected void RemoveSearchDirectly(string noteId, Collection<string> pageIdList)
		{
			// A null or empty list does nothing and opens no database.
			if (pageIdList != null && pageIdList.Count > 0)
			{
				// Each Delete below receives this collection, and UpdateRequest then applies it
				// for the note in a single call.
				Collection<RequestQuery> queries = new Collection<RequestQuery>();
				using (TextSearchDao dao = new TextSearchDao(SearchDataPath))
				{
					foreach (var pageId in pageIdList)
					{
						// 手書きメモテキスト
						dao.Delete((int)SearchTypes.TextInput, noteId, pageId, null, queries);
						// 手書きオブジェクトテキスト
						dao.Delete((int)SearchTypes.InkAnalysis, noteId, pageId, null, queries);
					}
					dao.UpdateRequest(queries, noteId);
				}
			}
		}

		// ノート情報の登録
		protected void InsertNote(NoteDetail data)
		{
			// The insert runs later on the GetInstance thread; this method returns at once.
			DataRequestThread thread = DataRequestThread.GetInstance();
			thread.SendMessage(delegate
			{
				try
				{
					using (NoteDetailDao dao = new NoteDetailDao(AppDataPath))
					{
						dao.Insert(data);
					}
				}
				catch (Exception error)
				{
					NoteManager.GetInstance().ErrorDispatcher(error);
				}
			});
		}

		// ノート情報の更新（必須項目を引数に指定する）
		protected void UpdateNote(NoteDetail data, NoteDetail.Selector[] selectors, bool isUpdateEdit = true)
		{
			DataRequestThread thread = DataRequestThread.GetInstance();
			thread.SendMessage(delegate
			{
				try
				{
					using (NoteDetailDao dao = new NoteDetailDao(AppDataPath))
					{
						dao.Update(data, selectors);
					}

					// ノート編集状態の通知
					if (isUpdateEdit)
					{
						// The edit notice goes out only after the row update succeeded; a failing
						// Update skips it.
						NoteContents.NoticeUpdate(data.NoteId, false);
					}
				}
				catch (Exception error)
				{
					NoteManager.GetInstance().ErrorDispatcher(error);
				}
			});
		}

		// ノート情報の更新（保留情報を直接指定する版）
		protected void UpdateNote(Collection<RequestQuery> requests)
		{
			// Applies requests the caller has already built, in one UpdateRequest call on the
			// queue.
			DataRequestThread thread = DataRequestThread.GetInstance();
			thread.SendMessage(delegate
			{
				try
				{
					using (NoteDetailDao dao = new NoteDetailDao(AppDataPath))
					{
						dao.UpdateRequest(requests, null);
					}
				}
				catch (Exception error)
				{
					NoteManager.GetInstance().ErrorDispatcher(error);
				}
			});
		}

		// ノート情報の更新（編集時の更新系）
		protected void UpdateEdit(NoteDetail data)
		{
			// Unlike UpdateNote, this writes synchronously on the caller's thread and touches only
			// update_date and edited.
			NoteDetail.Selector[] selectors =
				{ NoteDetail.Selector.update_date
				, NoteDetail.Selector.edited};
			DataRequestThread thread = DataRequestThread.GetInstance();
			using (NoteDetailDao dao = new NoteDetailDao(AppDataPath))
			{
				dao.Update(data, selectors);
			}
		}

		// 検索情報の新規登録
		protected void InsertSearch(ISearchControl control, object sentence, string key1 = null, string key2 = null, string key3 = null)
		{
			// Queued on the GetTask thread, whereas UpdateSearch uses GetInstance.
			DataRequestThread thread = DataRequestThread.GetTask();
			thread.SendMessage(delegate
			{
				try
				{
					string searchText = control.GetSearchText(sentence);
					// Null text from the control becomes an empty string, so a row is still
					// inserted.
					if (string.IsNullOrEmpty(searchText))
					{
						searchText = string.Empty;
					}
					using (TextSearchDao dao = new TextSearchDao(this.SearchDataPath))
					{
						dao.Insert(new TextSearch((int)control.SearchType, key1, key2, key3, searchText));
					}
				}
				catch (Exception error)
				{
					NoteManager.GetInstance().ErrorDispatcher(error);
				}
			});

		}

		// 検索情報の一括登録
		protected void InsertSearch(string noteId, Collection<ObjectDetail> items)
		{
			DataRequestThread thread = DataRequestThread.GetTask();
			thread.SendMessage(delegate
			{
				try
				{
					Collection<RequestQuery> requests = new Collection<RequestQuery>();
					// 検索キー情報の作成
					foreach (var item in items)
					{
						// Only Ink and Text objects get search rows. For example, one Ink item
						// plus an item of any other ObjectType yields a single InkAnalysis
						// request.
						SearchTypes type = SearchTypes.None;
						switch (item.ObjectType)
						{
							case NoteObject.Ink:
								type = SearchTypes.InkAnalysis;
								break;
							case NoteObject.Text:
								type = SearchTypes.TextInput;
								break;
						}

						if (type != SearchTypes.None)
						{
							requests.Add(TextSearchDao.GetInsertRequest(
								new TextSearch((int)type, noteId, item.PageId, item.ObjectId, item.Text)));
						}
					}

					// 登録
					using (TextSearchDao dao = new TextSearchDao(this.SearchDataPath))
					{
						// All requests go through one InsertRequest call, even when the list is
						// empty.
						dao.InsertRequest(requests, noteId);
					}
				}
				catch (Exception error)
				{
					NoteManager.GetInstance().ErrorDispatcher(error);
				}
			});
		}

		// 検索情報の更新
		protected void UpdateSearch(ISearchControl control, object sentence, string key1 = null, string key2 = null, string key3 = null)
		{
			DataRequestThread thread = DataRequestThread.GetInstance();
			thread.SendMessage(delegate
			{
				try
				{
					string searchText = control.GetSearchText(sentence);
					if (string.IsNullOrEmpty(searchText))
					{
						searchText = string.Empty;
					}
					using (TextSearchDao dao = new TextSearchDao(this.SearchDataPath))
					{
						// Only the sentence and words selectors are passed, so those are the
						// columns this update targets.
						dao.Update(new TextSearch((int)control.SearchType, key1, key2, key3, searchText)
							, new TextSearch.Selector[]
							{
								TextSearch.Selector.sentence,
								TextSearch.Selector.words
							});
					}
				}
				catch (Exception error)
				{
					NoteManager.GetInstance().ErrorDispatcher(error);
				}
			});
		}

		// ************************************************************
		// 同期関連のメソッド
		// ************************************************************
		// ※非同期要求されている処理が完了するまで待機する処理

		// 非同期要求を待つ
		public bool WaitProcess()
		{
			// Blocks the caller and returns true once every pending marker has called back, or
			// false if cancelled meanwhile.
			WaitRequest();
			return WaitEnd();
		}

		// 非同期リクエストの発行
		public void WaitRequest()
		{
			// Status is set before the marker is queued, so a WaitEnd that follows at once already
			// sees Wait.
			status = SyncStatus.Wait; // 待ち状態
			WaitProcessCount++;
			DataRequestThread thread = DataRequestThread.GetInstance();
			thread.SendMessage(delegate
			{
				try
				{
					AsyncDataController.Notification(delegate
					{
						// 要求発行可能な状態
						if (WaitProcessCount > 0)
						{
							WaitProcessCount--;
						}
						if (WaitProcessCount <= 0)
						{
							status = SyncStatus.Idle;
						}
					});
				}
				catch (Exception error)
				{
					NoteManager.GetInstance().ErrorDispatcher(error);
				}
			});
		}

		// 非同期要求待機処理
		public bool WaitEnd()
		{
			bool result = false;
			// Polls every interval (100 ms) with no timeout, so it returns only after a callback
			// or WaitProcessCancel changes status.
			while (status == SyncStatus.Wait)
			{
				Thread.Sleep(interval);
			}
			if (status == SyncStatus.Idle)
			{
				result = true;
			}
			return result;
		}

		// 非同期キャンセルの通知（本処理では、通知規則の作成のみ）
		public void WaitProcessCancel()
		{
			// Only a pending wait can be cancelled; Idle stays Idle and the counter is not reset.
			if (status == SyncStatus.Wait)
			{
				status = SyncStatus.Canceled;
			}
		}
	}
}
