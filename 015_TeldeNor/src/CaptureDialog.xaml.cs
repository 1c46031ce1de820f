using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace TeldeNor
{
    /// <summary>
    /// Shows the captured image and hands it to the pen program.
    /// </summary>
    public partial class CaptureDialog : Window
    {
        private BitmapSource captureImage;
        private Types.StartType startType;

        /// <summary>
        /// Handle of the pen window given by -windowId; 0 makes the send look the window up.
        /// </summary>
        public int WindowId { get; set; }

        public CaptureDialog(BitmapSource image, Types.StartType type)
        {
            InitializeComponent();
            captureImage = image;
            startType = type;

            Title = Properties.Resources.strCaptureDialogName;
            Image_Capture.Source = image;
            if (image != null)
                TextBlock_Size.Text = Properties.Resources.strCaptureDialogLabel + " : " + image.PixelWidth + " x " + image.PixelHeight;
            Types.AppTypes app = Settings.ReadSendAppNameSetting(Settings.GetSettingsFilePath());
            Button_Send.Content = (app == Types.AppTypes.PenMobile)
                ? Properties.Resources.strCaptureDialogSendToPenMobile
                : Properties.Resources.strCaptureDialogSendToPenSoft;
            Button_Cancel.Content = Properties.Resources.strCancel;
        }

        /// <summary>
        /// A Clipboard start (-C) puts the image on the clipboard. Any other start saves it as a
        /// PNG in the CaptureTool folder and hands the path to the program named by SendAppName:
        /// by WM_COPYDATA to its running window, or by starting it with -C "path".
        /// </summary>
        public void SendCaptureToPensoft(BitmapSource image)
        {
            if (image == null)
                return;

            if (startType == Types.StartType.Clipboard)
            {
                Clipboard.SetImage(image);
            }
            else
            {
                string filePath = saveCapture(image);
                Types.AppTypes app = Settings.ReadSendAppNameSetting(Settings.GetSettingsFilePath());

                int hWnd = (WindowId != 0 && User32.IsWindow((IntPtr)WindowId)) ? WindowId : SendMessage.FindWindow(app);
                if (hWnd != 0)
                    SendMessage.Send(hWnd, filePath);
                else
                    SendMessage.StartProcess(app, filePath);
            }

            if (IsVisible)
                Close();
        }

        private static string saveCapture(BitmapSource image)
        {
            string filePath = Path.Combine(Settings.GetCreateTempPath(),
                "Capture_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".png");
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (FileStream stream = new FileStream(filePath, FileMode.Create))
            {
                encoder.Save(stream);
            }
            return filePath;
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            SendCaptureToPensoft(captureImage);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
