/*
 * Runs LibProgressWindow.WithProgress with small handlers and checks that the handler receives the
 * given parameter, that bIsProgressRunning is true only while the handler runs, that the handler's
 * return value is passed back, that a thrown exception yields 0, and that the bool overload is
 * true only when the handler returns 1.
 */
using System;
using System.Windows.Forms;
using Xunit;
using Progress = LibProgressWindow.LibProgressWindow;

namespace LibProgressWindow.Tests
{
    // Needs a display: run under xvfb-run.
    public class WithProgressTests
    {
        [Fact]
        public void HandlerRunsWithItsParameterAndItsResultComesBack()
        {
            object seen = null;
            bool runningDuringHandler = false;
            int result = Progress.WithProgress(null, p => { seen = p; runningDuringHandler = Progress.bIsProgressRunning; return 7; }, "note.pdf");

            Assert.Equal(7, result);
            Assert.Equal("note.pdf", seen);
            Assert.True(runningDuringHandler);
            Assert.False(Progress.bIsProgressRunning);
        }

        [Fact]
        public void HandlerThatThrowsClosesTheWindowAndGivesZero()
        {
            int result = Progress.WithProgress((IWin32Window)null, p => { throw new InvalidOperationException(); }, "note.pdf");

            Assert.Equal(0, result);
            Assert.False(Progress.bIsProgressRunning);
        }

        [Fact]
        public void SuccessOverloadIsTrueOnlyForOne()
        {
            // sendMail returns the first element of an object array as the handler result, so an
            // input of 1 gives true and 2 gives false.
            Func<object, int> sendMail = p => (int)((object[])p)[0];

            Assert.True(Progress.WithProgress(null, sendMail, new object[] { 1 }));
            Assert.False(Progress.WithProgress(null, sendMail, new object[] { 2 }));
        }
    }
}
