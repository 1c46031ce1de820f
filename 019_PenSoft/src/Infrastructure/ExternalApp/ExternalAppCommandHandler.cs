using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace PenSoft.UtilityWindows
{
    /// <summary>
    /// Receives the commands companion programs (the capture tool, the background and image-list
    /// senders, launchers, pen drivers, a second copy of this program) send to the hidden window
    /// titled "SHWndMessageReceiver", and raises OnExternalAppCommandReceived for each one. The
    /// sender's SendMessage returns the handler's ReturnValue.
    /// </summary>
    public class ExternalAppCommandHandler
    {
        /// <summary>
        /// Title of the receiver window; senders look it up with FindWindow.
        /// </summary>
        public const string ReceiverWindowTitle = "SHWndMessageReceiver";

        /// <summary>
        /// The commands. A WMAPP/WMUSER name carries its message: WM_APP or WM_USER plus the first
        /// three digits, with the remaining digits (if any) as wParam; WMAPP10136 is WM_APP+101
        /// with wParam 36, WMUSER301 is WM_USER+301 with any wParam. WMCOPYDATA names come as
        /// WM_COPYDATA with the dwData given in ExternalAppCommandParser.
        /// </summary>
        public enum ExternalAppCommands
        {
            None,
            // WM_APP+101: menu commands, wParam picks the command.
            WMAPP1011_SelectPen1ColorWidthCommand,
            WMAPP1012_SelectPen1CustomColorWidthCommand,
            WMAPP10111_SelectSmallEraserCommand,
            WMAPP10112_SelectMediumEraserCommand,
            WMAPP10113_SelectLargeEraserCommand,
            WMAPP10114_SelectExtraSmallEraserCommand,
            WMAPP10121_UndoCommand,
            WMAPP10122_RedoCommand,
            WMAPP10123_PinOrUnpinCommand,
            WMAPP10124_SelectionCommand,
            WMAPP10125_ViewModeCommand,
            WMAPP10126_OpenSubMenuCommand,
            WMAPP10127_SaveSubMenuCommand,
            WMAPP10128_OpenSheetPropertyDialogCommand,
            WMAPP10129_ImportImagesCommand,
            WMAPP10130_PrintCurrentSheetCommand,
            WMAPP10131_PrintAllSheetCommand,
            WMAPP10132_ClearSheetCommand,
            WMAPP10133_SettingsDialogCommand,
            WMAPP10134_ZoomInCommand,
            WMAPP10135_ZoomOutCommand,
            WMAPP10136_NavigateToNextPageCommand,
            WMAPP10137_NavigateToPreviousPageCommand,
            WMAPP10138_MinimizeRestoreWindowCommand,
            WMAPP10139_ExitApplicationCommand,
            WMAPP10141_ZoomInmMagnifierCommand,
            WMAPP10142_SheetListCommand,
            WMAPP10143_InsertShapeCommand,
            WMAPP10144_FigurePenWithPen1Command,
            WMAPP10145_InsertTextCommand,
            WMAPP10146_OpenNewFileCommand,
            WMAPP10147_OpenMergeCommand,
            WMAPP10150_SaveNewCommand,
            WMAPP10151_SaveOverwriteCommand,
            WMAPP10152_SavePdfCommand,
            WMAPP10155_InsertImage1stlevelCommand,
            WMAPP10156_InsertImageFile2ndlevelCommand,
            WMAPP10157_InsertImageScreenCapture2ndlevelCommand,
            WMAPP10159_MaximizeCommand,
            WMAPP10162_WebSearchCommand,
            WMAPP10168_AreaZoomCommand,
            WMAPP10169_BoardListCommand,
            WMAPP10170_ScreenShadeCommand,
            WMAPP10171_SpotLightCommand,
            WMAPP10172_PointSelectCommand,
            WMAPP10173_RectSelectCommand,
            WMAPP10174_LassoSelectCommand,
            WMAPP10175_PasteCommand,
            WMAPP10176_AllFunctionCommand,
            WMAPP10177_OpenNewCommand,
            WMAPP10178_SaveImageCommand,
            WMAPP10179_SendEmailCommand,
            WMAPP10180_SelectPen1Command,
            WMAPP10181_SelectPen2Command,
            WMAPP10182_SelectPen3Command,
            WMAPP10183_NavigateToPreviousSheetCommand,
            WMAPP10184_CaptureOverlayBoardCommand,
            WMAPP10185_SimultaneousDrawingOrGestureCommand,
            WMAPP101101_MoveZoomedSheetCommand,
            WMAPP101103_FitWhitboardSheetSizeCommand,
            WMAPP101106_PrintCurrentSheetCommand,
            WMAPP101107_PrintAllSheetCommand,
            WMAPP101108_ChangePen1ColorCommand,
            WMAPP101109_ChangePen1WidthCommand,
            WMAPP101110_ChangePen1TypeCommand,
            WMAPP101111_ClearSheetCommandWithoutConfirmation,
            WMAPP101112_ExitApplicationWithoutConfirmationCommand,
            // WM_APP+104: bring up a board at (wParam, low word of lParam); bit 16 of lParam
            // asks for the overlay board.
            WMAPP104_ActivateWhiteboardCommand,
            WMAPP104_ActivateTransparentBoardCommand,
            /// <summary>Raised again by the program itself when an overlay board already exists.</summary>
            WMAPP104_ActivateExistingTransparentBoard,
            WMAPP1050_CloseWhiteBoardWithoutConfirmationCommand,
            WMAPP1051_CloseTransparentBoardWithoutConfirmationCommand,
            WMAPP106_CloseWhiteboardOrTransparentCommand,
            // WM_APP+107: status queries answered through ReturnValue.
            WMAPP1071_UnSavedDataCommand,
            WMAPP1072_WhiteorTransferentBoardCommand,
            WMAPP1073_TouchPenorOthersCommand,
            WMAPP108_CloseAllBoardWithoutRemovingDataCommand,
            // WM_USER: pen panel drivers.
            WMUSER300_ToggleSqaureMenuModesBIGPAD1Command,
            WMUSER3001_StartAreaEraserBIGPAD1Command,
            WMUSER301_EndAreaEraserBIGPAD1Command,
            WMUSER302_ActivateBigpad1PenCommand,
            WMUSER302_DeactivateBigpad1PenCommand,
            WMUSER400_ToggleSqaureMenuModesBIGPAD2Command,
            WMUSER514_NavigateToNextPageCommand,
            WMUSER515_NavigateToPreviousPageCommand,
            // WM_COPYDATA: a path (or a file of paths) for the command.
            WMCOPYDATA_OpenWhiteboardFileCommand,
            WMCOPYDATA_OpenTransparentBoardFileCommand,
            WMCOPYDATA_AddToCurrentSheetCommand,
            WMCOPYDATA_SaveWhiteboardCommand,
            WMCOPYDATA_SaveTransparentBoardCommand,
            WMCOPYDATA_SavePDFCommand,
            WMCOPYDATA_PasteImageFileCommand,
            WMCOPYDATA_PastePenObjectCommand,
            WMCOPYDATA_ImportImageFilesCommand,
            WMCOPYDATA_PasteImageFiletoWhiteBoardCommand,
            WMCOPYDATA_CloseApplicationWithSavePDFCommand,
            WMCOPYDATA_OpenNewBoardSetBackground,
            WMCOPYDATA_OpenMultiBoardFileCommand,
            WMCOPYDATA_SetBackground,
            WMCOPYDATA_OpenWideBoardFileCommand,
        }

        /// <summary>
        /// The command being handled; the program changes its type and publishes it again when it
        /// turns one command into another.
        /// </summary>
        public ExternalAppCommandHandlerEventArgs externalAppCommandHandlerEventArgs;

        public event EventHandler<ExternalAppCommandHandlerEventArgs> OnExternalAppCommandReceived;

        /// <summary>
        /// The window of the program that sent the last close command (its lParam), and the
        /// message it sent; the outcome of the close is posted back to it with that message.
        /// </summary>
        public IntPtr TargetWindowHandler { get; set; }
        public int TargetMessageId { get; set; }

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Tells the program that asked for a close how it went (wParam: 0 closed, 1 not closed).
        /// </summary>
        public void PostMessageToLauncher(int result)
        {
            if (TargetWindowHandler != IntPtr.Zero)
                PostMessage(TargetWindowHandler, TargetMessageId, new IntPtr(result), IntPtr.Zero);
        }

        /// <summary>
        /// The hidden window that receives the commands for the given board.
        /// </summary>
        public Window GetExternalAppCmdReceiverWindow(Window owner)
        {
            var receiver = new Window
            {
                Title = ReceiverWindowTitle,
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                ShowActivated = false,
                Width = 0,
                Height = 0,
                Left = -32000,
                Top = -32000,
            };
            if (owner != null)
                owner.Closed += (sender, e) => receiver.Close();
            new WindowInteropHelper(receiver).EnsureHandle();
            return receiver;
        }

        /// <summary>
        /// Starts passing the window's messages through the command parser.
        /// </summary>
        public void RegisterExternalAppCmdWindow(Window receiver)
        {
            IntPtr handle = new WindowInteropHelper(receiver).EnsureHandle();
            HwndSource.FromHwnd(handle).AddHook(ReceiveMessage);
        }

        private IntPtr ReceiveMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            ExternalAppCommandHandlerEventArgs args = msg == ExternalAppCommandParser.WM_COPYDATA
                ? ExternalAppCommandParser.ParseCopyData(lParam)
                : ExternalAppCommandParser.Parse(msg, wParam, lParam);
            if (args == null)
                return IntPtr.Zero;
            handled = true;
            if (ExternalAppCommandParser.IsCloseCommand(args.ExternalAppCommandType))
            {
                TargetWindowHandler = lParam;
                TargetMessageId = msg;
            }
            PublishExternalAppCommandReceivedEvent(args);
            return args.ReturnValue;
        }

        /// <summary>
        /// Hands a command to the board.
        /// </summary>
        public void PublishExternalAppCommandReceivedEvent(ExternalAppCommandHandlerEventArgs args)
        {
            externalAppCommandHandlerEventArgs = args;
            OnExternalAppCommandReceived?.Invoke(this, args);
        }
    }

    /// <summary>
    /// Turns a received window message into a command (no window needed, so it can be checked
    /// on its own).
    /// </summary>
    public static class ExternalAppCommandParser
    {
        public const int WM_COPYDATA = 0x004A;
        public const int WM_USER = 0x0400;
        public const int WM_APP = 0x8000;

        // Bit of the 104 command's lParam that asks for the overlay board.
        private const int OverlayBoardFlag = 0x10000;

        /// <summary>
        /// dwData of WM_COPYDATA. 0/1 open a file on a whiteboard/overlay board (16/17: the same
        /// without overwriting it; 18, tokoroten, and 12 on a new board of its own), 2 merges a
        /// file into the current sheet, 6 pastes a captured image, 14 sets a background image or,
        /// for an .xml list, imports the images it names, 21 opens a wide board.
        /// </summary>
        private static readonly Dictionary<long, ExternalAppCommandHandler.ExternalAppCommands> CopyDataCommands =
            new Dictionary<long, ExternalAppCommandHandler.ExternalAppCommands>
            {
                { 0, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenWhiteboardFileCommand },
                { 1, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenTransparentBoardFileCommand },
                { 2, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_AddToCurrentSheetCommand },
                { 3, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_SaveWhiteboardCommand },
                { 4, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_SaveTransparentBoardCommand },
                { 5, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_SavePDFCommand },
                { 6, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_PasteImageFileCommand },
                { 7, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_PastePenObjectCommand },
                { 8, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_ImportImageFilesCommand },
                { 9, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_PasteImageFiletoWhiteBoardCommand },
                { 10, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_CloseApplicationWithSavePDFCommand },
                { 11, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenNewBoardSetBackground },
                { 12, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenMultiBoardFileCommand },
                { 14, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_SetBackground },
                { 16, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenWhiteboardFileCommand },
                { 17, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenTransparentBoardFileCommand },
                { 18, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenMultiBoardFileCommand },
                { 21, ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_OpenWideBoardFileCommand },
            };

        // (message, wParam) of each WM_APP/WM_USER command, read from the command names; a wParam
        // of -1 matches any wParam the message has no own command for.
        private static readonly Dictionary<KeyValuePair<int, long>, ExternalAppCommandHandler.ExternalAppCommands> MessageCommands = BuildMessageCommands();

        private static Dictionary<KeyValuePair<int, long>, ExternalAppCommandHandler.ExternalAppCommands> BuildMessageCommands()
        {
            var commands = new Dictionary<KeyValuePair<int, long>, ExternalAppCommandHandler.ExternalAppCommands>();
            foreach (ExternalAppCommandHandler.ExternalAppCommands command in Enum.GetValues(typeof(ExternalAppCommandHandler.ExternalAppCommands)))
            {
                string name = command.ToString();
                int baseMessage = name.StartsWith("WMAPP") ? WM_APP : name.StartsWith("WMUSER") ? WM_USER : -1;
                if (baseMessage < 0)
                    continue;
                string digits = name.Substring(baseMessage == WM_APP ? 5 : 6).Split('_')[0];
                int message = baseMessage + int.Parse(digits.Substring(0, 3));
                long wParam = digits.Length > 3 ? long.Parse(digits.Substring(3)) : -1;
                if (command == ExternalAppCommandHandler.ExternalAppCommands.WMUSER302_ActivateBigpad1PenCommand)
                    wParam = 1;
                else if (command == ExternalAppCommandHandler.ExternalAppCommands.WMUSER302_DeactivateBigpad1PenCommand)
                    wParam = 0;
                var key = new KeyValuePair<int, long>(message, wParam);
                // The 104 commands share one message and are told apart by lParam (Parse).
                if (!commands.ContainsKey(key))
                    commands.Add(key, command);
            }
            return commands;
        }

        /// <summary>
        /// The close commands, whose lParam is the window of the program to answer.
        /// </summary>
        public static bool IsCloseCommand(ExternalAppCommandHandler.ExternalAppCommands command)
        {
            return command == ExternalAppCommandHandler.ExternalAppCommands.WMAPP1050_CloseWhiteBoardWithoutConfirmationCommand
                || command == ExternalAppCommandHandler.ExternalAppCommands.WMAPP1051_CloseTransparentBoardWithoutConfirmationCommand
                || command == ExternalAppCommandHandler.ExternalAppCommands.WMAPP106_CloseWhiteboardOrTransparentCommand
                || command == ExternalAppCommandHandler.ExternalAppCommands.WMAPP108_CloseAllBoardWithoutRemovingDataCommand;
        }

        /// <summary>
        /// The command of a WM_APP or WM_USER message; null when it is none of them.
        /// </summary>
        public static ExternalAppCommandHandlerEventArgs Parse(int msg, IntPtr wParam, IntPtr lParam)
        {
            long w = wParam.ToInt64();
            long l = lParam.ToInt64();
            ExternalAppCommandHandler.ExternalAppCommands command;
            if (!MessageCommands.TryGetValue(new KeyValuePair<int, long>(msg, w), out command)
                && !MessageCommands.TryGetValue(new KeyValuePair<int, long>(msg, -1), out command))
            {
                return null;
            }

            var args = new ExternalAppCommandHandlerEventArgs { ExternalAppCommandType = command };
            switch (command)
            {
                case ExternalAppCommandHandler.ExternalAppCommands.WMAPP104_ActivateWhiteboardCommand:
                case ExternalAppCommandHandler.ExternalAppCommands.WMAPP104_ActivateTransparentBoardCommand:
                    args.ExternalAppCommandType = (l & OverlayBoardFlag) != 0
                        ? ExternalAppCommandHandler.ExternalAppCommands.WMAPP104_ActivateTransparentBoardCommand
                        : ExternalAppCommandHandler.ExternalAppCommands.WMAPP104_ActivateWhiteboardCommand;
                    args.Location = new Point((int)w, (short)(l & 0xFFFF));
                    break;
                case ExternalAppCommandHandler.ExternalAppCommands.WMAPP101101_MoveZoomedSheetCommand:
                    // lParam as MAKELPARAM(x, y).
                    args.Location = new Point((short)(l & 0xFFFF), (short)((l >> 16) & 0xFFFF));
                    break;
                case ExternalAppCommandHandler.ExternalAppCommands.WMUSER3001_StartAreaEraserBIGPAD1Command:
                    args.hwndAreaEraserBIGPAD1 = lParam;
                    break;
                case ExternalAppCommandHandler.ExternalAppCommands.WMUSER400_ToggleSqaureMenuModesBIGPAD2Command:
                    args.penId = (int)w;
                    break;
                case ExternalAppCommandHandler.ExternalAppCommands.WMAPP1011_SelectPen1ColorWidthCommand:
                case ExternalAppCommandHandler.ExternalAppCommands.WMAPP1012_SelectPen1CustomColorWidthCommand:
                case ExternalAppCommandHandler.ExternalAppCommands.WMAPP101108_ChangePen1ColorCommand:
                case ExternalAppCommandHandler.ExternalAppCommands.WMAPP101109_ChangePen1WidthCommand:
                case ExternalAppCommandHandler.ExternalAppCommands.WMAPP101110_ChangePen1TypeCommand:
                    SetPenProperties(args, l);
                    break;
            }
            return args;
        }

        /// <summary>
        /// The pen a pen command carries in lParam. Select and change-colour commands: the colour
        /// as a COLORREF (0x00BBGGRR) in bits 0-23, the thickness in bits 24-30 and translucency
        /// in bit 31; change-width: the thickness; change-type: the pen type number.
        /// </summary>
        private static void SetPenProperties(ExternalAppCommandHandlerEventArgs args, long lParam)
        {
            var pen = new ExternalPenProperties();
            switch (args.ExternalAppCommandType)
            {
                case ExternalAppCommandHandler.ExternalAppCommands.WMAPP101109_ChangePen1WidthCommand:
                    pen.PenThickness = lParam;
                    break;
                case ExternalAppCommandHandler.ExternalAppCommands.WMAPP101110_ChangePen1TypeCommand:
                    pen.PenType = (PenPropertyEventArgs.PenType)lParam;
                    break;
                default:
                    pen.PenColor = Color.FromRgb((byte)(lParam & 0xFF), (byte)((lParam >> 8) & 0xFF), (byte)((lParam >> 16) & 0xFF));
                    pen.PenThickness = (lParam >> 24) & 0x7F;
                    pen.IsPenTranslucent = (lParam & 0x80000000L) != 0;
                    break;
            }
            args.externalPenProperties = pen;
            args.CurrentColorType = args.ExternalAppCommandType == ExternalAppCommandHandler.ExternalAppCommands.WMAPP1011_SelectPen1ColorWidthCommand
                ? ExternalPenProperties.CurrentColorType.UserSettable
                : ExternalPenProperties.CurrentColorType.Custom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// The command of a WM_COPYDATA message (lParam points at its COPYDATASTRUCT, whose data
        /// is a null-terminated UTF-16 path).
        /// </summary>
        public static ExternalAppCommandHandlerEventArgs ParseCopyData(IntPtr lParam)
        {
            if (lParam == IntPtr.Zero)
                return null;
            var data = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
            string text = data.lpData == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUni(data.lpData);
            return ParseCopyData(data.dwData.ToInt64(), text);
        }

        public static ExternalAppCommandHandlerEventArgs ParseCopyData(long dwData, string text)
        {
            ExternalAppCommandHandler.ExternalAppCommands command;
            if (!CopyDataCommands.TryGetValue(dwData, out command))
                return null;
            string path = (text ?? string.Empty).TrimEnd('\0');
            if (dwData == 14 && string.Equals(System.IO.Path.GetExtension(path), ".xml", StringComparison.OrdinalIgnoreCase))
                command = ExternalAppCommandHandler.ExternalAppCommands.WMCOPYDATA_ImportImageFilesCommand;
            return new ExternalAppCommandHandlerEventArgs
            {
                ExternalAppCommandType = command,
                FilePath = path,
                IsNoOverwrite = dwData == 16 || dwData == 17,
            };
        }
    }
}
