using System.Windows;
using System.Windows.Threading;
using ElnoVo.SHPenUtility;

namespace ElnoVo.SHPenUtility.Test
{
    /// <summary>
    /// 基本情報(テスト用)
    /// </summary>
    public class TestBasicInfoData
    {
        /// <summary>
        /// アプリケーション用DBへのパス
        /// </summary>
        public string AppDBDirectoryPath;

        /// <summary>
        /// 作業用フォルダへのパス
        /// </summary>
        public string WorkingDirectoryPath;

        /// <summary>
        /// ノート用DBへのパス
        /// </summary>
        public string NoteDBDirectoryPath;

        /// <summary>
        /// バックアップを使用するか
        /// </summary>
        public bool UseBackup;

        /// <summary>
        /// 最大ページ数
        /// </summary>
        public int MaxPageCount;

        /// <summary>
        /// 最大付箋紙数
        /// </summary>
        public int MaxStickyNoteCount;

        /// <summary>
        /// 最大オブジェクト数
        /// </summary>
        public int MaxObjectCount;

        /// <summary>
        /// 最大画像オブジェクト数
        /// </summary>
        public int MaxImageObjectCount;

        /// <summary>
        /// 最大Undo回数
        /// </summary>
        public int MaxUndoCount;

        /// <summary>
        /// ペンオブジェクト１本ごとにUndo/Redo対象とするか
        /// </summary>
        public bool UndoPenObjectByStroke;

        /// <summary>
        /// メインスレッドの Dispatcher オブジェクト
        /// </summary>
        public Dispatcher Dispatcher;

        /// <summary>
        /// オブジェクトを作成可能な最小サイズ
        /// </summary>
        public Size MinObjectSize;

        /// <summary>
        /// 最小フォントサイズ
        /// </summary>
        public double MinFontSize;

        /// <summary>
        /// サムネイル保存サイズ
        /// サイズ 0 を指定した場合は、サムネイルを保存しません。
        /// </summary>
        public System.Drawing.Size SaveThumbnailSize;
    }
}
