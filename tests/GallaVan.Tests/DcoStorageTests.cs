/*
 * Tests DcoStorage against the stub server shared through IClassFixture. All tests in the class
 * use one server and one cabinet folder, so each test uses its own folder name. Each test instance
 * also gets its own local work folder. The storage signs in by itself on first use. The tests
 * cover listing, upload over an existing file, download into a missing local folder, sign-in again
 * after a server restart, retry after a failed sign-in, and a wrong password.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sharp.DaldaDor;
using Xunit;

namespace GallaVan.Tests
{
    public class DcoStorageTests : IClassFixture<DcoServer>
    {
        private readonly DcoServer server;
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test gets a fresh folder
        /// for its uploads, downloads and thumbnails.
        /// </summary>
        private readonly string work = Path.Combine(Path.GetTempPath(), "gv-" + Guid.NewGuid().ToString("N"));

        public DcoStorageTests(DcoServer server)
        {
            this.server = server;
            Directory.CreateDirectory(work);
        }

        private DcoStorage NewStorage(string password = DcoServer.Password)
        {
            // Thumbnails go under work/thumbs, and the password can be overridden to make the
            // sign-in fail.
            return new DcoStorage(new DcoLoginInfo(DcoServer.Tenant, DcoServer.User, password), Path.Combine(work, "thumbs"));
        }

        /// <summary>
        /// Collects file names from every ResultFileInfo event raised during RequestFileList, then
        /// unhooks the handler so later calls cannot add to this list. Returns null when
        /// RequestFileList returns null, and the tests treat that as a failed request.
        /// </summary>
        private static List<string> List(DcoStorage storage, string folder)
        {
            var names = new List<string>();
            EventHandler<FileListEventArgs> handler = (s, e) => names.AddRange(e.List.Select(x => x.FileName));
            storage.ResultFileInfo += handler;
            var info = storage.RequestFileList(folder, null, null);
            storage.ResultFileInfo -= handler;
            return info == null ? null : names;
        }

        [Fact]
        public void SignsInOnDemandAndListsFolder()
        {
            // Files are created directly in the stub's cabinet folder, and the test expects the
            // server to list them under the remote path /list.
            Directory.CreateDirectory(Path.Combine(server.Cabinet, "list"));
            File.WriteAllText(Path.Combine(server.Cabinet, "list", "a.txt"), "hello");
            using (var storage = NewStorage())
            {
                var lists = new List<FileListEventArgs>();
                storage.ResultFileInfo += (s, e) => lists.Add(e);
                Assert.NotNull(storage.RequestFileList("/list", null, null));
                // The whole listing comes in one event that both starts and finishes it.
                Assert.True(lists.Single().IsFirstItem && lists[0].IsFinished);
                Assert.Equal(new[] { "a.txt" }, lists[0].List.Select(x => x.FileName));
            }
        }

        [Fact]
        public void UploadReplacesFileOfSameName()
        {
            Directory.CreateDirectory(Path.Combine(server.Cabinet, "up"));
            string local = Path.Combine(work, "b.txt");
            // reference is passed by ref to both uploads, so whatever the first upload leaves in
            // it goes into the second.
            string reference = null;
            using (var storage = NewStorage())
            {
                File.WriteAllText(local, "first");
                Assert.True(storage.UploadFile(local, "/up", "b.txt", 0, ref reference));
                File.WriteAllText(local, "second");
                Assert.True(storage.UploadFile(local, "/up", "b.txt", 0, ref reference));
            }
            // The check runs after the storage is disposed and reads the server's folder directly:
            // the file under that name must hold the second content.
            Assert.Equal("second", File.ReadAllText(Path.Combine(server.Cabinet, "up", "b.txt")));
        }

        [Fact]
        public void DownloadsFileIntoNewLocalFolder()
        {
            Directory.CreateDirectory(Path.Combine(server.Cabinet, "down"));
            File.WriteAllText(Path.Combine(server.Cabinet, "down", "c.txt"), "content");
            // The local folder new does not exist yet, and the download is expected to create it.
            string local = Path.Combine(work, "new", "c.txt");
            using (var storage = NewStorage())
            {
                Assert.True(storage.DownloadFile(local, "/down", "c.txt"));
            }
            Assert.Equal("content", File.ReadAllText(local));
        }

        [Fact]
        public void LostSessionIsSignedInAgain()
        {
            Directory.CreateDirectory(Path.Combine(server.Cabinet, "lost"));
            using (var storage = NewStorage())
            {
                Assert.NotNull(List(storage, "/lost"));
                // The restart drops the session made by the first listing. The file is written
                // after the restart, so the expected name can only come from a new, successful
                // listing.
                server.Restart();
                File.WriteAllText(Path.Combine(server.Cabinet, "lost", "d.txt"), "x");
                Assert.Equal(new[] { "d.txt" }, List(storage, "/lost"));
            }
        }

        [Fact]
        public void FailedSignInIsTriedAgainWithGivenCredentials()
        {
            Directory.CreateDirectory(Path.Combine(server.Cabinet, "again"));
            string address = Environment.GetEnvironmentVariable("DCO_SERVER");
            using (var storage = NewStorage())
            {
                // Pointing DCO_SERVER at port 1 makes this listing expected to fail. The address
                // is restored in finally, so a failed assert cannot leave the shared variable
                // pointing there.
                Environment.SetEnvironmentVariable("DCO_SERVER", "http://127.0.0.1:1/");
                try { Assert.Null(List(storage, "/again")); }
                finally { Environment.SetEnvironmentVariable("DCO_SERVER", address); }
                // With the address back, the same storage object must sign in again using the
                // credentials it was built with.
                Assert.NotNull(List(storage, "/again"));
            }
        }

        [Fact]
        public void WrongPasswordIsReportedAsAuthenticationError()
        {
            using (var storage = NewStorage("wrong"))
            {
                Assert.Null(List(storage, "/"));
                // A null listing alone does not show the cause; isLoginAuthError must report that
                // the sign-in was refused for the credentials.
                Assert.True(storage.isLoginAuthError());
            }
        }
    }
}
