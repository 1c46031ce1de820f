/*
 * Checks how ExternalAppCommandParser maps window messages to ExternalAppCommandHandlerEventArgs.
 * WM_COPYDATA payloads are recognised by their dwData number and path, while WM_APP and WM_USER
 * messages are recognised by offset and wParam, with lParam carrying extra data such as a window
 * handle or a packed position. Messages the parser does not recognise yield null instead of an
 * event. App and User add an offset to the base constant, so each case reads as the offset the
 * sender uses.
 */
using System;
using PenSoft;
using PenSoft.UtilityWindows;
using Xunit;
using Commands = PenSoft.UtilityWindows.ExternalAppCommandHandler.ExternalAppCommands;

namespace SHPenSoftware.Tests
{
    /// <summary>
    /// What the receiver window makes of the messages companion programs send.
    /// </summary>
    public class ExternalAppCommandTests
    {
        private static ExternalAppCommandHandlerEventArgs App(int offset, long wParam, long lParam = 0)
        {
            // wParam and lParam are wrapped in IntPtr, as a window procedure receives them; lParam
            // defaults to 0 for messages that carry nothing in it.
            return ExternalAppCommandParser.Parse(ExternalAppCommandParser.WM_APP + offset, new IntPtr(wParam), new IntPtr(lParam));
        }

        private static ExternalAppCommandHandlerEventArgs User(int offset, long wParam, long lParam = 0)
        {
            return ExternalAppCommandParser.Parse(ExternalAppCommandParser.WM_USER + offset, new IntPtr(wParam), new IntPtr(lParam));
        }

        [Fact]
        public void CaptureToolImageIsPasted()
        {
            // The capture tool (TeldeNor) sends its picture with dwData 6.
            var args = ExternalAppCommandParser.ParseCopyData(6, @"C:\capture\shot.png" + "\0");
            Assert.Equal(Commands.WMCOPYDATA_PasteImageFileCommand, args.ExternalAppCommandType);
            Assert.Equal(@"C:\capture\shot.png", args.FilePath);
        }

        [Theory]
        [InlineData(@"C:\img\back.png", Commands.WMCOPYDATA_SetBackground)]
        [InlineData(@"C:\list\file.xml", Commands.WMCOPYDATA_ImportImageFilesCommand)]
        [InlineData(@"C:\list\FILE.XML", Commands.WMCOPYDATA_ImportImageFilesCommand)]
        public void Data14IsBackgroundOrImageList(string path, Commands expected)
        {
            // With dwData 14 the extension decides the command: .xml in any letter case means an
            // image list to import, and anything else means a background image.
            Assert.Equal(expected, ExternalAppCommandParser.ParseCopyData(14, path).ExternalAppCommandType);
        }

        [Fact]
        public void NoOverwriteOpenIsMarkedNoOverwriteNotCustom()
        {
            // A second start with -nooverwrite (App.OpenNewBoard) sends 16/17; the board then
            // keeps no path to save to, while a custom item would save without the dialog.
            var plain = ExternalAppCommandParser.ParseCopyData(1, "a.swso");
            // Both 1 and 17 are parsed here; only 17 sets IsNoOverwrite, and it maps to the
            // transparent-board open command with isCustomFile left false.
            var noOverwrite = ExternalAppCommandParser.ParseCopyData(17, "a.swso");
            Assert.Equal(Commands.WMCOPYDATA_OpenTransparentBoardFileCommand, noOverwrite.ExternalAppCommandType);
            Assert.False(plain.IsNoOverwrite);
            Assert.True(noOverwrite.IsNoOverwrite);
            Assert.False(noOverwrite.isCustomFile);
        }

        [Fact]
        public void UnknownMessagesAreNotCommands()
        {
            Assert.Null(ExternalAppCommandParser.ParseCopyData(99, "x"));
            // Offset 101 is a known message, but wParam 99 is not one of its commands, so an
            // unknown wParam also gives null; 0x0010 lies outside both the WM_APP and WM_USER
            // ranges.
            Assert.Null(App(101, 99));
            Assert.Null(ExternalAppCommandParser.Parse(0x0010, IntPtr.Zero, IntPtr.Zero));
        }

        [Theory]
        [InlineData(101, 36, Commands.WMAPP10136_NavigateToNextPageCommand)]
        [InlineData(101, 106, Commands.WMAPP101106_PrintCurrentSheetCommand)]
        [InlineData(105, 1, Commands.WMAPP1051_CloseTransparentBoardWithoutConfirmationCommand)]
        [InlineData(106, 12345, Commands.WMAPP106_CloseWhiteboardOrTransparentCommand)]
        [InlineData(107, 3, Commands.WMAPP1073_TouchPenorOthersCommand)]
        public void AppMessageAndWParamPickTheCommand(int offset, long wParam, Commands expected)
        {
            // Offsets 101, 105 and 107 pick their command by wParam, while for 106 an arbitrary
            // wParam, here 12345, is expected to give the close command.
            Assert.Equal(expected, App(offset, wParam).ExternalAppCommandType);
        }

        [Fact]
        public void PenDriverMessagesTellStartFromToggleAndOnFromOff()
        {
            Assert.Equal(Commands.WMUSER300_ToggleSqaureMenuModesBIGPAD1Command, User(300, 0).ExternalAppCommandType);
            // With wParam 1 the eraser start also takes lParam as hwndAreaEraserBIGPAD1, whereas
            // wParam 0 means the menu toggle; offset 400 passes wParam through as the pen id.
            var start = User(300, 1, 0x1234);
            Assert.Equal(Commands.WMUSER3001_StartAreaEraserBIGPAD1Command, start.ExternalAppCommandType);
            Assert.Equal(new IntPtr(0x1234), start.hwndAreaEraserBIGPAD1);
            Assert.Equal(Commands.WMUSER302_ActivateBigpad1PenCommand, User(302, 1).ExternalAppCommandType);
            Assert.Equal(Commands.WMUSER302_DeactivateBigpad1PenCommand, User(302, 0).ExternalAppCommandType);
            Assert.Equal(7, User(400, 7).penId);
        }

        [Fact]
        public void ActivateBoardCarriesPositionAndKind()
        {
            var white = App(104, 1920, 40);
            Assert.Equal(Commands.WMAPP104_ActivateWhiteboardCommand, white.ExternalAppCommandType);
            Assert.Equal(1920, white.Location.X);
            Assert.Equal(40, white.Location.Y);

            // lParam packs both the board kind and y: the bit 0x10000 selects the transparent
            // board, and the low 16 bits 0xFFF6 read as a signed short give -10, while wParam
            // carries x directly, here -1280.
            var overlay = App(104, -1280, 0x10000 | 0xFFF6); // y = -10 on a monitor above
            Assert.Equal(Commands.WMAPP104_ActivateTransparentBoardCommand, overlay.ExternalAppCommandType);
            Assert.Equal(-1280, overlay.Location.X);
            Assert.Equal(-10, overlay.Location.Y);
        }

        [Fact]
        public void OnlyCloseCommandsRememberTheSender()
        {
            Assert.True(ExternalAppCommandParser.IsCloseCommand(App(108, 0).ExternalAppCommandType));
            Assert.False(ExternalAppCommandParser.IsCloseCommand(App(107, 1).ExternalAppCommandType));
        }
    }
}
