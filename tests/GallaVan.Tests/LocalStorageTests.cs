using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Sharp.DaldaDor;
using Xunit;

namespace GallaVan.Tests
{
    // LocalStorage.RequestFileList itself touches WPF's Application (the network password prompt),
    // so under Mono the listing is driven the way it drives it: FileObject of the folder, then
    // ListManager, whose results it forwards unchanged.
    public class LocalStorageTests
    {
        [Fact]
        public void ListsFolderContents()
        {
            string folder = Path.Combine(Path.GetTempPath(), "gvlocal-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "note.txt"), "x");
            try
            {
                var names = new List<string>();
                var finished = new ManualResetEventSlim();
                var fileDir = new FileObject(folder);
                Assert.NotNull(fileDir.GetFolderInfoEx());
                ListManager.Request(fileDir, (path, param) =>
                {
                    lock (names) names.AddRange(param.list.Select(x => x.FileName));
                    if ((param.status & FileListEventArgs.Status.Finished) != 0) finished.Set();
                });
                Assert.True(finished.Wait(10000));
                Assert.Equal(new[] { "note.txt", "sub" }, names.OrderBy(x => x));
            }
            finally
            {
                ListManager.Finish();
                Directory.Delete(folder, true);
            }
        }
    }
}
