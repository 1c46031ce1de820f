/*
 * Small window that works alongside a GrabAreaWindow. It keeps returning focus to that window and
 * passes the full-screen capture request on to it. When this dialog closes, for any reason, it
 * closes the parent too, so the two windows share one lifetime.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace TeldeNor
{
    public partial class NavigateDialog : Window
    {
        // 親ウィンドウ
        private GrabAreaWindow parentWinmdow = null; 
        public NavigateDialog(GrabAreaWindow parent)
        {
            // The parent must not be null, because the Closed handler, the Activated handler and
            // the full-screen button all call into it.
            parentWinmdow = parent;
            InitializeComponent();
        }

        // 閉じられたら、親ウィンドウも閉じる
        private void Window_Closed(object sender, EventArgs e)
        {
            parentWinmdow.Close();
        }

        // フォーカスを取り返す
        private void Window_Activated(object sender, EventArgs e)
        {
            parentWinmdow.Focus();
        }

        // 全画面キャプチャボタン押下
        private void FullScreenButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
            // The dialog is minimized before the parent captures, so it is kept out of the
            // full-screen image.
            parentWinmdow.FullScreenCapture();
        }

        // キャンセル選択ボタン
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
            // Closing raises Closed, and Window_Closed then closes the parent as well.
            Close();
        }
    }
}
