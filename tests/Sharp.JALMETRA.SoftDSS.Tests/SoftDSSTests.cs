/*
 * Runs SoftDSS through whole jobs: a test starts a job with Execute on a small JPEG in a temp
 * folder, adds, removes or moves pages, then ends it with Fin or Cancel. It checks the return
 * codes, the progress events and the output file. Progress events arrive on another thread, so the
 * handler stores them under a lock and sets a reset event once the job has ended. Tests wait on
 * that event for up to ten seconds before they read the list. Bad arguments give error code 2,
 * either returned or thrown, and start no job.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Sharp.JALMETRA.SoftDSS;
using Xunit;

namespace Sharp.JALMETRA.SoftDSS.Tests
{
    public class SoftDSSTests : IDisposable
    {
        /// <summary>
        /// xunit makes a new instance for each test, so each test gets its own folder. It is used
        /// both for the input pages and as the folder passed to Execute.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "softdss-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled by the progress handler on the engine's thread and read by the tests, so every
        /// access locks the list itself.
        /// </summary>
        private readonly List<SoftDSSEventArgs> _events = new List<SoftDSSEventArgs>();
        /// <summary>
        /// Set by the handler on the event that ends a job: Canceled, Finalization at 100, or any
        /// non-zero ErrorCode.
        /// </summary>
        private readonly ManualResetEvent _ended = new ManualResetEvent(false);

        public SoftDSSTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // An IOException while deleting is ignored, so a folder that cannot be removed does
            // not fail the test.
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        // A JPEG header with a width x 16 frame: enough for the engine stand-in to size the page.
        private string Page(string name, byte width = 0x20)
        {
            string path = Path.Combine(_dir, name);
            // Only the width byte changes between calls. The RemovePage test passes 10, 20 and 30,
            // so each page can be told apart by its MediaBox width in the PDF.
            File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0x00, 0x11, 0x08, 0x00, 0x10, 0x00, width, 0x03, 0x01, 0x11, 0x00, 0x02, 0x11, 0x01, 0x03, 0x11, 0x01, 0xFF, 0xD9 });
            return path;
        }

        // The engine layer starts its request worker (a BackgroundWorker) on first use; outside
        // xunit's synchronization context, so that xunit does not wait for that worker to end.
        private static SoftDSS Create()
        {
            // Restoring the context in finally puts xunit's context back for the rest of the test,
            // even if the constructor throws.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                return new SoftDSS();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        private SoftDSS NewEngine()
        {
            SoftDSS dss = Create();
            dss.ProgressEventHandler += (s, e) =>
            {
                lock (_events) { _events.Add(e); }
                if (e.Status == CoreStatus.Canceled || (e.Status == CoreStatus.Finalization && e.Progress == 100) || e.ErrorCode != 0)
                {
                    _ended.Set();
                }
            };
            return dss;
        }

        [Fact]
        public void ExecuteAddFin_ReportsProgressInOrder_AndWritesAllPagesToThePdf()
        {
            using (SoftDSS dss = NewEngine())
            {
                string output = Path.Combine(_dir, "out.pdf");
                int jobId = 0;

                // Execute writes the new job's id into jobId; Add and Fin then refer to the job by
                // that id.
                Assert.Equal(0, dss.Execute(Page("p1.jpg"), output, _dir, new InputParams(), ref jobId));
                Assert.Equal(0, dss.Add(Page("p2.jpg"), jobId));
                Assert.Equal(0, dss.Fin(jobId));
                Assert.True(_ended.WaitOne(10000));

                // One Initialization event, one PageHandling event per page, then one Finalization
                // event. Order matters, because the list keeps events in the order the handler
                // received them.
                Assert.Equal(new[] { CoreStatus.Initialization, CoreStatus.PageHandling, CoreStatus.PageHandling, CoreStatus.Finalization },
                    _events.ConvertAll(e => e.Status).ToArray());
                // Page numbers start at 1, so the second PageHandling event, at index 2, reports
                // page 2.
                Assert.Equal(2u, _events[2].CurrentPageNumber);
                Assert.All(_events, e => Assert.Equal(jobId, e.jobHandler));
                string pdf = File.ReadAllText(output);
                Assert.StartsWith("%PDF-", pdf);
                // The trailing space in the pattern counts page objects but not the "/Type /Pages"
                // tree node.
                Assert.Equal(2, Regex.Matches(pdf, @"/Type /Page ").Count);
                // Ended jobs are no longer counted and take no more pages.
                Assert.Equal(3, dss.Add(Page("p3.jpg"), jobId));
            }
        }

        [Fact]
        public void RemovePageAndMovePage_ChangeThePagesThatReachThePdf()
        {
            using (SoftDSS dss = NewEngine())
            {
                string output = Path.Combine(_dir, "edit.pdf");
                int jobId = 0;
                Assert.Equal(0, dss.Execute(Page("p1.jpg", 10), output, _dir, new InputParams(), ref jobId));
                dss.Add(Page("p2.jpg", 20), jobId);
                dss.Add(Page("p3.jpg", 30), jobId);
                // Four events (Initialization plus three PageHandling) mean all three pages are
                // handled before any editing starts. The result of SpinUntil is not checked here.
                SpinWait.SpinUntil(() => { lock (_events) { return _events.Count == 4; } }, 10000);

                // Widths go from [10, 20, 30] to [10, 30].
                Assert.Equal(0, dss.RemovePage(jobId, 2));
                // Page 1 goes behind the last page (position 3 of the 2 left).
                Assert.Equal(0, dss.MovePage(jobId, 1, jobId, 3));
                // Only two pages are left, so page 3 does not exist and RemovePage returns 2.
                Assert.Equal(2, dss.RemovePage(jobId, 3));
                dss.Fin(jobId);
                Assert.True(_ended.WaitOne(10000));

                MatchCollection boxes = Regex.Matches(File.ReadAllText(output), @"/MediaBox \[0 0 (\d+) 16\]");
                // The move turned [10, 30] into [30, 10], so the PDF holds exactly those two
                // MediaBox widths in that order.
                Assert.Equal(new[] { "30", "10" }, new[] { boxes[0].Groups[1].Value, boxes[1].Groups[1].Value });
                Assert.Equal(2, boxes.Count);
            }
        }

        [Fact]
        public void Execute_WithJobPriorityOutOfRange_IsRejectedAndStartsNoJob()
        {
            using (SoftDSS dss = NewEngine())
            {
                InputParams input = new InputParams();
                input.uiJobPriority = 5;
                int jobId = -1;

                // The call returns 2 and leaves jobId at -1. No event arrives within 300 ms, so no
                // job was started.
                Assert.Equal(2, dss.Execute(Page("p1.jpg"), Path.Combine(_dir, "out.pdf"), _dir, input, ref jobId));
                Assert.Equal(-1, jobId);
                Assert.False(_ended.WaitOne(300));
                Assert.Empty(_events);
            }
        }

        [Fact]
        public void Params_OutOfRange_ThrowsInvalidParams()
        {
            using (SoftDSS dss = Create())
            {
                CommonParams common = new CommonParams();
                common.ucModeCicComp = 10;

                // The Params setter checks the value and throws instead of returning a code.
                // ErrCode carries the same 2 that the methods return.
                SoftDSSException ex = Assert.Throws<SoftDSSException>(() => dss.Params = common);
                Assert.Equal(2, ex.ErrCode);
            }
        }

        [Fact]
        public void Cancel_EndsTheJobWithCanceled_AndWritesNoOutput()
        {
            using (SoftDSS dss = NewEngine())
            {
                string output = Path.Combine(_dir, "cancel.pdf");
                int jobId = 0;
                Assert.Equal(0, dss.Execute(Page("p1.jpg"), output, _dir, new InputParams(), ref jobId));

                // After Cancel the final event is Canceled, no output file exists, and Fin on the
                // ended job returns 3, the same code Add returns after Fin.
                Assert.Equal(0, dss.Cancel(jobId));
                Assert.True(_ended.WaitOne(10000));

                Assert.Equal(CoreStatus.Canceled, _events[_events.Count - 1].Status);
                Assert.False(File.Exists(output));
                Assert.Equal(3, dss.Fin(jobId));
            }
        }

        [Fact]
        public void Add_ToAJpegOutputJob_IsRefused()
        {
            using (SoftDSS dss = NewEngine())
            {
                int jobId = 0;
                Assert.Equal(0, dss.Execute(Page("p1.jpg"), Path.Combine(_dir, "out.jpg"), _dir, new InputParams(), ref jobId));

                // The job is cancelled afterwards so that it has ended before the engine is
                // disposed.
                Assert.Equal(15, dss.Add(Page("p2.jpg"), jobId));
                dss.Cancel(jobId);
            }
        }

        [Fact]
        public void RotatePage_AngleOutOfRange_ReturnsInvalidParams()
        {
            using (SoftDSS dss = NewEngine())
            {
                // Job 1 was never started in this test; for these arguments the expected result is
                // 2.
                Assert.Equal(2, dss.RotatePage(1, 1, 36000));
            }
        }
    }
}
