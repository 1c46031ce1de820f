namespace TeldeNor
{
    public class Types
    {
        /// <summary>
        /// 送信したいアプリケーション
        /// </summary>
        public enum AppTypes
        {
            /// <summary>
            /// 情報なし
            /// </summary>
            None = 0, 
            /// <summary>
            /// ペンソフト
            /// </summary>
            PenSoft,  
            /// <summary>
            /// ペンモバイル
            /// </summary>
            PenMobile,
            /// <summary>
            /// キャプチャーツール
            /// </summary>
            CaptureTool 
        };

        /// <summary>
        /// 開始方法
        /// </summary>
        public enum StartType
        {
            //以下の値は設定ファイルで直接指定し、もCaptureToolの起動オプションとして受け取るので
            //変更しないこと
            /// <summary>
            /// 通常
            /// </summary>
            Normal = 1,  
            /// <summary>
            /// デスクトップ
            /// </summary>
            Desktop, 
            /// <summary>
            /// キャンバストにコピー
            /// </summary>
            Clipboard,
            /// <summary>
            /// キャプチャーツール終了
            /// </summary>
            ShutdownTools,
            /// <summary>
            /// ワイドボードキャプチャー
            /// </summary>
            Wideboard,
            /// <summary>
            /// 自動撮影
            /// </summary>
            Auto,
        };
    }
}
