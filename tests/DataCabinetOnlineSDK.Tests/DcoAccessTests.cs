/*
 * Runs DcoAccess against the server that DcoServerFixture sets up. The fixture's Root folder holds
 * local scratch files, and its Cabinet folder is the tenant's storage on disk, so results from the
 * SDK can be checked against the files themselves. Most tests log in with LoggedIn, then work
 * inside a randomly named top-level folder from NewFolder, which keeps each test's files apart.
 * One test swaps the server for a one-shot TCP listener so it can read the raw HTTP request line.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;
using static DataCabinetOnlineSDK.DcoResponse;

namespace DataCabinetOnlineSDK.Tests
{
    /// <summary>
    /// IClassFixture hands every test in this class the same DcoServerFixture instance, so files
    /// left in the cabinet persist from one test to the next.
    /// </summary>
    public class DcoAccessTests : IClassFixture<DcoServerFixture>
    {
        private readonly DcoServerFixture server;

        public DcoAccessTests(DcoServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Uses the five-argument DcoUser and the Debug access point, and fails the calling test at
        /// once unless Login returns SUCCESS.
        /// </summary>
        private DcoAccess LoggedIn()
        {
            var access = new DcoAccess(new DcoUser(DcoServerFixture.Tenant, DcoServerFixture.User, DcoServerFixture.Password, "1234", "YOUR_VENDOR_KEY"));
            access.setAccessUri(DcoAccess.ServerAccessPoint.Debug);
            Assert.Equal(ResCode.SUCCESS, access.Login());
            return access;
        }

        // A file on this side, beside (not inside) the tenant's cabinet; removed with the server's folder.
        private string LocalFile()
        {
            return Path.Combine(server.Root, Path.GetRandomFileName());
        }

        private string NewFolder(DcoAccess access)
        {
            // GetRandomFileName yields an 8.3 name such as abcd1234.xyz, and dropping the dot
            // gives abcd1234xyz.
            string name = Path.GetRandomFileName().Replace(".", "");
            Assert.Equal(ResCode.SUCCESS, access.MakeFolder("/", name));
            // Callers get a cabinet path with a leading slash and strip it with TrimStart('/') to
            // map it onto server.Cabinet on disk.
            return "/" + name;
        }

        [Fact]
        public void LoginUserThenLogoutEndsTheSession()
        {
            var access = LoggedIn();
            Assert.Equal(ResCode.SUCCESS, access.LoginUser());
            Assert.Equal(DcoServerFixture.User, access.User.UserName);
            Assert.Equal(ResCode.SUCCESS, access.Logout());
            // Once the session has ended, even a listing of the root returns RE_SESSION instead of
            // SUCCESS.
            Assert.Equal(ResCode.RE_SESSION, access.GetFolderInfo("/"));
        }

        [Fact]
        public void WrongPasswordComesBackAsAuthenticationError()
        {
            var access = new DcoAccess(DcoServerFixture.Tenant, DcoServerFixture.User, "wrong");
            var res = access.Login();
            Assert.Equal(ResCode.FailureAuthenticationError, res);
            // ToMessage maps the result code to the user-facing text that the test compares
            // against.
            Assert.Equal("認証に失敗しました。", DcoResponse.ToMessage(res));
        }

        [Fact]
        public void FolderInfoListsTheFolderFirstThenItsChildrenInOrder()
        {
            var access = LoggedIn();
            string folder = NewFolder(access);
            // These files are written straight into the cabinet directory, bypassing the SDK, yet
            // they must still appear in the listing; their sizes of 10 and 20 bytes tell them
            // apart.
            File.WriteAllBytes(Path.Combine(server.Cabinet, folder.TrimStart('/'), "b.txt"), new byte[10]);
            File.WriteAllBytes(Path.Combine(server.Cabinet, folder.TrimStart('/'), "a.txt"), new byte[20]);
            Assert.Equal(ResCode.SUCCESS, access.MakeFolder(folder, "c"));

            // Under Order.ND the expected order is subfolder c, then b.txt, then a.txt, so b.txt
            // precedes a.txt, which is not alphabetical order.
            Assert.Equal(ResCode.SUCCESS, access.GetFolderInfo(folder, DcoAccess.Order.ND));
            var list = access.FolderList;
            // Entry 0 is the listed folder itself, named without its leading slash.
            Assert.Equal(folder.TrimStart('/'), list[0].name);
            Assert.True(list[0].isFolder);
            Assert.Equal(new[] { "c", "b.txt", "a.txt" }, list.Skip(1).Select(f => f.name));
            Assert.True(list[1].isFolder);
            Assert.Equal(10UL, list[2].size);
        }

        [Fact]
        public void UploadThenDownloadGivesTheSameBytes()
        {
            var access = LoggedIn();
            string folder = NewFolder(access);
            // The 70000 bytes exceed 64 KiB, and i*7 % 251 varies the content (for example, i = 36
            // gives 252 % 251 = 1), so truncated or reordered data would fail the comparison.
            var bytes = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7 % 251)).ToArray();
            string local = LocalFile(), back = LocalFile();
            File.WriteAllBytes(local, bytes);

            // The remote name contains a space, which must survive both the upload and the later
            // download path.
            Assert.Equal(ResCode.SUCCESS, access.Upload(folder, local, "page 1.bin", "True"));
            Assert.Equal(ResCode.SUCCESS, access.FileDownload(folder + "/page 1.bin", back));
            Assert.Equal(bytes, File.ReadAllBytes(back));
        }

        [Fact]
        public void RenameMoveAndDeleteChangeTheCabinet()
        {
            var access = LoggedIn();
            string folder = NewFolder(access), target = NewFolder(access);
            string local = LocalFile();
            File.WriteAllText(local, "note");
            Assert.Equal(ResCode.SUCCESS, access.Upload(folder, local, "old.txt", "True"));

            Assert.Equal(ResCode.SUCCESS, access.Rename(folder + "/old.txt", "new.txt"));
            Assert.Equal(ResCode.SUCCESS, access.Move(folder + "/new.txt", target));
            Assert.Equal("note", File.ReadAllText(Path.Combine(server.Cabinet, target.TrimStart('/'), "new.txt")));
            // After the rename the old path no longer exists, so renaming it again returns
            // RE_OBJECT.
            Assert.Equal(ResCode.RE_OBJECT, access.Rename(folder + "/old.txt", "x.txt"));

            Assert.Equal(ResCode.SUCCESS, access.Delete(target));
            Assert.False(Directory.Exists(Path.Combine(server.Cabinet, target.TrimStart('/'))));
        }

        [Fact]
        public async Task PostAfterAListingCarriesNoQueryString()
        {
            // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var requestLine = Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    // Keeps only the request line, discards header lines up to the blank line that
                    // ends the header block, and sends an empty 200 with Connection: close.
                    var reader = new StreamReader(client.GetStream());
                    string line = reader.ReadLine();
                    while (reader.ReadLine() != "") { }
                    var reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    client.GetStream().Write(reply, 0, reply.Length);
                    return line;
                }
            });
            var access = new DcoAccess(DcoServerFixture.Tenant, DcoServerFixture.User, DcoServerFixture.Password);
            // This listing runs first and its result is ignored; anything it leaves in the query
            // string would show up in the next request line.
            access.GetFolderInfo("/");
            access.setUri("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
            access.Delete("/a");
            // Delete has already returned, so the listener has served its one connection and can
            // be stopped before the captured line is awaited.
            listener.Stop();
            Assert.Equal("POST /delete HTTP/1.1", await requestLine);
        }

        [Fact]
        public void CapacityReportsContractAndUse()
        {
            var access = LoggedIn();
            // A fresh DcoTenant ensures the values checked come from this Capacity call and not
            // from Login.
            access.Tenant = new DcoTenant();
            Assert.Equal(ResCode.SUCCESS, access.Capacity());
            Assert.Equal(1000000UL, access.Tenant.Capacity);
            // Used must equal the byte total of every file under the cabinet at any depth,
            // including files that earlier tests left there.
            ulong used = (ulong)Directory.GetFiles(server.Cabinet, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);
            Assert.Equal(used, access.Tenant.Used);
        }

        [Fact]
        public void MaintenanceWindowComesBackWithTheServiceDocument()
        {
            string serviceXml = Path.Combine(server.Root, "service.xml");
            // This document marks the office service as in maintenance, which makes Login return
            // E_SEVER_MAINTENANCE.
            File.WriteAllText(serviceXml, "<services><service type=\"office\" status=\"maintenance\"><time>"
                + "<from>2026-12-20T01:00:00+09:00</from><to>2026-12-20T05:30:00+09:00</to></time></service></services>");
            try
            {
                var access = new DcoAccess(DcoServerFixture.Tenant, DcoServerFixture.User, DcoServerFixture.Password);
                Assert.Equal(ResCode.E_SEVER_MAINTENANCE, access.Login());
                // The expected times match the wall-clock values written in the document, without
                // applying their offset, and they are read from the static MainteInfo.
                Assert.Equal(new DateTime(2026, 12, 20, 1, 0, 0), DcoResponse.MainteInfo.maintenanceTimeFrom);
                Assert.Equal(new DateTime(2026, 12, 20, 5, 30, 0), DcoResponse.MainteInfo.maintenanceTimeTo);
            }
            finally
            {
                // Deleting the document in finally keeps later tests out of maintenance even when
                // an assertion above fails.
                File.Delete(serviceXml);
            }
        }

        [Fact]
        public void MissingServiceDocumentIsNotSuccess()
        {
            var access = LoggedIn();
            // Appending to the DCO_SERVER variable's value names a service document that does not
            // exist.
            string missing = Environment.GetEnvironmentVariable("DCO_SERVER") + "service_info/none.xml";
            Assert.Equal(ResCode.E_SEVER_MAINTENANCE, access.GetMaintenanceInfo(missing));
            Assert.Null(access.MainteDoc);
        }
    }
}
