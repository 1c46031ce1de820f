/*
 * Carries one Status value from the code that raises a list-change request to its handlers. The
 * constructor fixes the value, and getStatus reads it back.
 */
using System;

namespace Sharp.CustomDialog.ZenriZa
{
    /// <summary>
    /// FileListViewコントロールの変更リクエストについてのイベント
    /// </summary>
    public class ListRequestChangedEventArgs : EventArgs {
        public enum Status : uint
        {
            /// <summary>
            /// 要求中
            /// </summary>
            RequestStart = 1,
            /// <summary>
            /// 要求中断
            /// </summary>
            RequestConfirmed = 2,
            /// <summary>
            /// 要求終了
            /// </summary>
            RequestEnd = 3
        }
        Status status = 0;
        /// <summary>
        /// The given status replaces the field's initial 0. No setter exists, so the value cannot
        /// change after construction.
        /// </summary>
        public ListRequestChangedEventArgs(Status status) {
            this.status = status;
        }
        public Status getStatus() { return status; }
    }
}
