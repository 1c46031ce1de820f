namespace PenSoft
{
    /// <summary>
    /// シート一覧への操作イベント通知用デリゲート
    /// </summary>
    /// <param name="operation">主にシート一覧全般に対する処理</param>
    public delegate void SheetListContextMenuEventHandler(string operation);
}
