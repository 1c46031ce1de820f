/*
 * Checks the mail address book and contact lookups. FileHelper writes member lines to a file whose
 * raw text does not show them and reads them back as comma-joined lines. MailMemberService moves a
 * text Addr.dat book into Addr.bin, drops lines it cannot parse, and keeps later saves, additions
 * and LDAP sign-in data. GmailModelService.FetchmailIDS is driven through PeopleApi, an HTTP
 * client factory whose replies come from a local function, and the tests check paging, search and
 * failure. Each fact gets a new class instance with its own temp folder, set as the static data
 * folder in the constructor and deleted in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Http;
using Google.Apis.PeopleService.v1;
using Google.Apis.Services;
using Libraries.Models;
using Libraries.ModelServices.Impl;
using Libraries.UI.Framework;
using Xunit;

namespace Libraries.ModelServices.Impl.Tests
{
    // Sets the static Utilities.LocalApplicationDataFolderPath, as MailTests does: one collection, so the two never run at once.
    [Collection("LocalApplicationDataFolderPath")]
    public class AddressBookTests : IDisposable
    {
        /// <summary>
        /// A new Guid per instance, so no two facts share a folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "addrbook-" + Guid.NewGuid().ToString("N"));

        public AddressBookTests()
        {
            Directory.CreateDirectory(dir);
            // The services look for their .bin files under this static path; Addr.bin is later
            // expected in this folder.
            Utilities.LocalApplicationDataFolderPath = dir;
        }

        public void Dispose()
        {
            // Recursive, so the files the services wrote go with the folder.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void FileHelperEditThenGetMemberListGivesTheLines()
        {
            string path = Path.Combine(dir, "addr.bin");
            var helper = new FileHelper();
            // Edit stores the member; Open must then accept the file, and GetMemberList decodes it
            // into one line per member with fields joined by commas.
            helper.Edit(path, new[] { new MailMember("Ann", "Lee", "ann@example.org", "team") });

            Assert.Equal(RETURN_VALUE.SUCCESS, helper.Open(path));
            List<string> lines;
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                lines = helper.GetMemberList(fs);

            Assert.Equal(new[] { "Ann,Lee,ann@example.org,team" }, lines);
            // The address must not appear in the raw file text, so what is written is not plain
            // text.
            Assert.DoesNotContain("ann@example.org", File.ReadAllText(path));
        }

        [Fact]
        public void FileHelperWriteTwiceReadsBackEveryLine()
        {
            string path = Path.Combine(dir, "addr.bin");
            var helper = new FileHelper();
            helper.Write(path, new[] { new MailMember("Ann", "Lee", "ann@example.org", "team") });
            // A second Write adds to the file rather than replacing it: each Write yields an empty
            // line followed by its member line, four lines in all.
            helper.Write(path, new[] { new MailMember("Bob", "Smith", "bob@example.org", "boss") });

            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                Assert.Equal(new[] { "", "Ann,Lee,ann@example.org,team", "", "Bob,Smith,bob@example.org,boss" }, helper.GetMemberList(fs));
        }

        [Fact]
        public void OpenOfMissingFileIsFileNotFound()
        {
            Assert.Equal(RETURN_VALUE.FILE_NOT_FOUND, new FileHelper().Open(Path.Combine(dir, "none.bin")));
        }

        [Fact]
        public void DatBookMovesIntoBinAndReadsBack()
        {
            string dat = Path.Combine(dir, "Addr.dat");
            // Three kinds of line: fields with spaces after the commas, a line with no commas, and
            // one with an empty last field.
            File.WriteAllLines(dat, new[] { "Bob, Smith, bob@example.org, boss", "broken line", "Cy,Young,cy@example.org," });

            var members = new MailMemberService(dat).GetMailMembers().ToList();

            // The line with no commas is dropped, and the one with an empty group is kept.
            Assert.Equal(new[] { "bob@example.org", "cy@example.org" }, members.Select(m => m.EmailAddress));
            // Reading the .dat moves the book: the text file is gone and Addr.bin exists in the
            // data folder.
            Assert.False(File.Exists(dat));
            Assert.True(File.Exists(Path.Combine(dir, "Addr.bin")));

            var service = new MailMemberService(dat);
            var again = service.GetMailMembers().ToList();
            // Read back from Addr.bin, the spaces after the commas are gone and the empty group
            // stays as a trailing comma.
            Assert.Equal(new[] { "Bob,Smith,bob@example.org,boss", "Cy,Young,cy@example.org," }, again.Select(m => m.ToString()));

            again.RemoveAt(0);
            // SetMailMembers with true writes the shortened list, and a fresh service then sees
            // only Cy.
            service.SetMailMembers(again, true);
            Assert.Equal(new[] { "cy@example.org" }, new MailMemberService(dat).GetMailMembers().Select(m => m.EmailAddress));
        }

        [Fact]
        public void SecondLoadOnTheSameServiceGivesTheBookOnce()
        {
            string dat = Path.Combine(dir, "Addr.dat");
            File.WriteAllLines(dat, new[] { "Bob,Smith,bob@example.org,boss" });
            var service = new MailMemberService(dat);
            service.GetMailMembers();

            // A second load on the same service must not append the book again: Bob appears once.
            Assert.Equal(new[] { "bob@example.org" }, service.GetMailMembers().Select(m => m.EmailAddress));
            // After the move the .dat is gone, so IsDatPresent reports false.
            Assert.False(service.IsDatPresent());
        }

        [Fact]
        public void AddedMemberIsStoredAfterTheBook()
        {
            string dat = Path.Combine(dir, "Addr.dat");
            File.WriteAllLines(dat, new[] { "Bob,Smith,bob@example.org,boss" });
            var service = new MailMemberService(dat);
            service.GetMailMembers();

            service.AddMailMember("Ann", "Lee", "ann@example.org", "team");

            // The added member is saved after the existing entry and is seen by a new service.
            Assert.Equal(new[] { "bob@example.org", "ann@example.org" }, new MailMemberService(dat).GetMailMembers().Select(m => m.EmailAddress));
        }

        [Fact]
        public void DamagedBinIsDeleted()
        {
            string bin = Path.Combine(dir, "Addr.bin");
            // Forty zero bytes are not a readable book, so loading must give no members and remove
            // the file.
            File.WriteAllBytes(bin, new byte[40]);

            var members = new MailMemberService(Path.Combine(dir, "Addr.dat")).GetMailMembers();

            Assert.Empty(members);
            Assert.False(File.Exists(bin));
        }

        [Fact]
        public void GmailContactsWithoutSignInEndTheLoading()
        {
            var got = new List<MailMember>();
            // With only null arguments to the constructor, the callback gets exactly one call,
            // with null, which the search test below also shows as the end marker.
            new GmailModelService(null, null).FetchmailIDS(new List<object> { 0, null, "", new Action<MailMember>(got.Add) });

            Assert.Null(Assert.Single(got));
        }

        // A People API whose every request the given function answers.
        private class PeopleApi : HttpClientFactory
        {
            private readonly Func<HttpRequestMessage, HttpResponseMessage> answer;

            public PeopleApi(Func<HttpRequestMessage, HttpResponseMessage> answer)
            {
                this.answer = answer;
            }

            protected override HttpMessageHandler CreateHandler(CreateHttpClientArgs args)
            {
                return new Handler(answer);
            }

            private class Handler : HttpMessageHandler
            {
                private readonly Func<HttpRequestMessage, HttpResponseMessage> answer;

                public Handler(Func<HttpRequestMessage, HttpResponseMessage> answer)
                {
                    this.answer = answer;
                }

                protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
                {
                    return Task.FromResult(answer(request));
                }
            }
        }

        // Two pages of contacts, as the People API sends them: Bob (no given name), then Ann.
        private static HttpResponseMessage ContactPages(HttpRequestMessage request)
        {
            // The page is chosen from the query: the first reply carries nextPageToken p2, so the
            // service has to request again with pageToken=p2 to get Ann.
            string json = request.RequestUri.Query.Contains("pageToken=p2")
                ? "{\"connections\":[{\"names\":[{\"givenName\":\"Ann\",\"familyName\":\"Lee\"}],\"emailAddresses\":[{\"value\":\"ann@example.org\"}]}]}"
                : "{\"connections\":[{\"names\":[{\"familyName\":\"Bob\"}],\"emailAddresses\":[{\"value\":\"bob@example.org\"}]}],\"nextPageToken\":\"p2\"}";
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
        }

        private static GmailModelService SignedInGmail(Func<HttpRequestMessage, HttpResponseMessage> answer)
        {
            var gmail = new GmailModelService(null, null);
            // The constructor alone gives the path with no contacts; filling the private
            // pplservice field by reflection gives FetchmailIDS a People client whose requests
            // PeopleApi answers.
            typeof(GmailModelService).GetField("pplservice", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(gmail, new PeopleServiceService(new BaseClientService.Initializer { HttpClientFactory = new PeopleApi(answer) }));
            return gmail;
        }

        [Fact]
        public void GmailContactsOfEveryPageAreReturned()
        {
            var members = SignedInGmail(ContactPages).FetchmailIDS(new List<object> { 0, null, "", new Action<MailMember>(m => { }) });

            // Contacts from both pages must be returned, in page order.
            Assert.Equal(new[] { "bob@example.org", "ann@example.org" }, members.Select(m => m.EmailAddress));
        }

        [Fact]
        public void GmailFirstNameSearchGoesOnPastAContactWithoutGivenName()
        {
            var got = new List<MailMember>();
            SignedInGmail(ContactPages).FetchmailIDS(new List<object> { 0, null, "ann", new Action<MailMember>(got.Add) });

            // Searching "ann" must skip Bob, who has only a family name, and go on to the next
            // page; the callback gets Ann and then null.
            Assert.Equal(new[] { "ann@example.org", null }, got.Select(m => m?.EmailAddress));
        }

        [Fact]
        public void GmailContactsFailedRequestGivesNullNotAnEmptyList()
        {
            // The People API refuses every request.
            var gmail = SignedInGmail(request => new HttpResponseMessage(HttpStatusCode.InternalServerError));

            // A 500 reply makes the call return null instead of an empty list.
            Assert.Null(gmail.FetchmailIDS(new List<object> { 0, null, "", new Action<MailMember>(m => { }) }));
        }

        [Fact]
        public void LdapSignInDataRoundTripKeepsPasswordOnlyWhenRemembered()
        {
            var service = new MailMemberService(Path.Combine(dir, "Addr.dat"));
            // RememberPassword is false, so the password must not come back; a new service reads
            // it as an empty string.
            service.SetLdapAuthenticationData(new[] { new AuthenticationModel("corp.example", "389", "jdoe", "secret", false) });

            var read = new MailMemberService(Path.Combine(dir, "Addr.dat")).GetLdapAuthenticationData();

            Assert.Equal("corp.example", read.Domain);
            Assert.Equal("jdoe", read.UserName);
            Assert.Equal(string.Empty, read.Password);
            Assert.False(read.RememberPassword);
        }
    }
}
