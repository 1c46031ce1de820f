/*
 * Carries a copied snapshot of online file items and a bit-flag Status to event handlers. The
 * constructor copies the caller's items into a new list, so later changes to the source collection
 * do not reach handlers. IsFirstItem and IsFinished each test one flag, and both can be true at
 * once.
 */
namespace Sharp.DaldaDor {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using Sharp.DaldaDor.Data;

	public class FileListEventArgs : EventArgs {
		private const string LOG_TAG = "FileListEventArgs";

		public enum Status : uint {
			FirstItem = 0x0001u,
			Finished = 0x0002u,
		}

		private IList<OnlineFileBase> list = null;

		public IList<OnlineFileBase> List {
			get {
				return this.list;
			}
		}

		public bool IsFirstItem {
			get {
				return this.isCheckStatus(Status.FirstItem);
			}
		}

		public bool IsFinished {
			get {
				return this.isCheckStatus(Status.Finished);
			}
		}

		private Status status = 0;

		public FileListEventArgs(IList<OnlineFileBase> items, Status status) : base() {
			// 受け取る入れ物が2つあるのはこっち側について調整できないので、毎回更新通知の度に別インスタンスにコピーしている
			// ビューモデルのパフォーマンスを考えた場合は、UIの最大表示数を超えたところで、Listの入れ替えが必要
			this.list = new List<OnlineFileBase>();
			// A null items argument gives an empty list, not a null List.
			if (items != null) {
				foreach(var item in items) {
					list.Add(item);
				}
			}

			this.status = status;
		}

		private bool isCheckStatus(Status target) {
			// Status is a flag set, so FirstItem|Finished (value 3) & Finished (2) equals 2 and
			// IsFinished is true, while a status of 0 makes both properties false.
			return (this.status & target) == target;
		}

		[Conditional("DEBUG")]
		public static void DebugLog(FileListEventArgs obj) {
			foreach (var item in obj.List) {
			}
		}
	}
}
