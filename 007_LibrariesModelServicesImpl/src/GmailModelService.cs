/*
 * Reads the signed-in Google account's contacts through the People API and hands them to the UI.
 * The constructor fixes a token store path under the local application data folder. Authorize
 * reads client_secret.json from the working directory, runs the OAuth consent with a timeout and
 * builds the pplservice client, so Authorize must succeed before GetUserName or FetchmailIDS is
 * used. FetchmailIDS pages through connections by calling itself. It shares pageToken,
 * recursiveCount and the two callbacks with CancelFetchMailIDS, which can stop a fetch in
 * progress. SignOut wipes the token store and starts a new consent.
 */
namespace Libraries.ModelServices.Impl
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Threading;
    using System.Windows;
    using Google.Apis.Auth.OAuth2;
    using Google.Apis.PeopleService.v1;
    using Google.Apis.PeopleService.v1.Data;
    using Google.Apis.Services;
    using Google.Apis.Util.Store;
    using Libraries.ModelServices.Interfaces;
    using Libraries.Models;
    using Libraries.UI.Framework;
    using static Libraries.UI.Framework.Utilities;
    using MessageBoxImage = Libraries.UI.Framework.MessageBoxImage;

    /// <summary>
    /// Gmail model service
    /// </summary>
    /// <seealso cref="Libraries.ModelServices.Impl.BaseMailModelService" />
    public class GmailModelService : BaseMailModelService
    {
        /// <summary>
        /// Read-only access to contacts plus the basic profile; these are the permissions requested
        /// during the consent run in Authorize.
        /// </summary>
        private static string[] Scopes = new string[] { PeopleServiceService.Scope.ContactsReadonly, PeopleServiceService.Scope.UserinfoProfile };

        /// <summary>
        /// Sent as the client application name with every People API request built from pplservice.
        /// </summary>
        private static string ApplicationName = "People API .NET Quickstart";

        /// <summary>
        /// Localized strings, such as the authentication messages and the CurrentlyLogged format,
        /// come from the Libraries.ViewComponents assembly, which is loaded by name when the type
        /// is first used.
        /// </summary>
        private static ResourceManager resourceMgr = new ResourceManager("Libraries.ViewComponents.Properties.Resources", Assembly.Load("Libraries.ViewComponents"));

        /// <summary>
        /// Holds the PeopleService instance
        /// </summary>
        private PeopleServiceService pplservice;

        /// <summary>
        /// Holds the credentials secret folder path
        /// </summary>
        private string secretFolder;

        /// <summary>
        /// Holds the credential secrete file name
        /// </summary>
        private string secretFileName;

        /// <summary>
        /// Holds the credentials file path
        /// </summary>
        private string credPath;

        /// <summary>
        /// Nesting depth of FetchmailIDS calls in progress. The finally block fires
        /// ClearMailMemberAction only when this drops back to zero, which happens at the end of the
        /// outermost call.
        /// </summary>
        private int recursiveCount;

        /// <summary>
        /// Continuation token for the next connections page. It starts empty and is set from each
        /// response that has more pages. Every finally block resets it to null, so a later
        /// top-level fetch sends no token.
        /// </summary>
        private string pageToken = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="GmailModelService"/> class
        /// </summary>
        public GmailModelService(Action<string> viewLauncher, IService mailmemberService) : base(viewLauncher, mailmemberService)
        {
            secretFolder = @"credentials\GoogleContacts";
            secretFileName = "GoogleContacts.json";

            var credPath = Path.Combine(Path.Combine(Utilities.LocalApplicationDataFolderPath, secretFolder));
            if (!Directory.Exists(credPath))
            {
                Directory.CreateDirectory(credPath);
            }

            // credPath ends as <local app data>\credentials\GoogleContacts\GoogleContacts.json.
            // FileDataStore receives it with fullPath true, so that path is the token folder
            // itself, and CrendentialFileExists and SignOut treat it as a directory too.
            this.credPath = Path.Combine(credPath, secretFileName);
        }

        /// <summary>
        /// Launches the authentication window if required
        /// </summary>
        public override void LaunchAuthenticationWindow()
        {
            // With stored tokens, Authorize can reuse them, and gmialauthenticationview is shown
            // whatever Authorize returns. Without stored tokens the browser consent runs, and
            // ldapview opens only after it succeeds.
            if (this.CrendentialFileExists())
            {
                this.Authorize();

                LaunchView("gmialauthenticationview");
            }
            else
            {
                if (this.Authorize())
                {
                    LaunchView("ldapview");
                }
            }
        }

        private bool CrendentialFileExists()
        {
            // True only when the token folder exists and holds at least one file; an empty folder
            // left behind counts as no credentials.
            if (Directory.Exists(credPath))
            {
                var files = Directory.EnumerateFiles(credPath);
                return 0 < files.Count();
            }

            return false;
        }

        /// <summary>
        /// Authorizes the gmail credential
        /// </summary>
        public bool Authorize()
        {
            try
            {
                UserCredential credential;

                // client_secret.json is opened relative to the current working directory, not
                // credPath. If it is missing, the exception lands in the generic catch and the
                // failure box is shown.
                using (var stream = new FileStream("client_secret.json", FileMode.Open, FileAccess.Read))
                {
                    using (var source = new CancellationTokenSource())
                    {
                        // The token source cancels the consent wait after GMAILTimeOutValue
                        // seconds, so a browser page the user never completes does not block the
                        // caller indefinitely.
                        source.CancelAfter(TimeSpan.FromSeconds(GMAILTimeOutValue));

                        // Blocking on .Result wraps any failure in an AggregateException, which is
                        // why the catch inspects InnerException to recognise the timeout. The key
                        // "user" names the single stored token entry inside the FileDataStore
                        // folder.
                        credential = GoogleWebAuthorizationBroker.AuthorizeAsync(GoogleClientSecrets.Load(stream).Secrets, Scopes, "user", source.Token, new FileDataStore(this.credPath, true)).Result;
                    }

                    Console.WriteLine("Credential file saved to: " + credPath);

                    // pplservice is assigned only on success. After a failed Authorize it keeps
                    // its earlier value, which may still be null.
                    this.pplservice = new PeopleServiceService(new BaseClientService.Initializer()
                    {
                        HttpClientInitializer = credential,
                        ApplicationName = ApplicationName,
                    });

                    // Brings the application window back to the front after the browser consent
                    // page.
                    Utilities.ActivateApplicationWindow();

                    return true;
                }
            }
            catch (Exception e)
            {
                // A cancelled operation means the timeout expired. Every other failure, including
                // a refused consent or a missing secret file, shows the generic failure message.
                if (e.InnerException is OperationCanceledException)
                {
                    Utilities.ActivateApplicationWindow();

                    CustomMessageBox.Show(resourceMgr.GetString("AuthenticationTimeout"), resourceMgr.GetString("AuthenticationFailed"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    Utilities.ActivateApplicationWindow();

                    CustomMessageBox.Show(resourceMgr.GetString("AuthenticationFailed"), resourceMgr.GetString("AuthenticationFailed"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the logged user name
        /// </summary>
        /// <returns> The logged user name </returns>
        public override string GetUserName()
        {
            try
            {
                // Only names are requested for people/me. Any failure, including pplservice still
                // being null or a profile without names, falls back to the plain string "user"
                // instead of the formatted text.
                var request = pplservice.People.Get("people/me");
                request.RequestMaskIncludeField = "person.names";

                var profile = request.Execute();

                // The CurrentlyLogged resource is used as a format string, with the first display
                // name as its only argument.
                return string.Format(resourceMgr.GetString("CurrentlyLogged"), profile.Names[0].DisplayName);
            }
            catch (Exception)
            {
                return "user";
            }
        }

        /// <summary>
        /// Deauthorizes the gmail credential
        /// </summary>
        public override void SignOut()
        {
            if (Directory.Exists(this.credPath))
            {
                // Files and subfolders are deleted first because Directory.Delete without
                // recursion fails on a non-empty directory.
                var dir = new DirectoryInfo(this.credPath);

                foreach (var file in dir.GetFiles()) file.Delete();

                foreach (var directory in dir.GetDirectories())
                {
                    directory.Delete(true);
                }

                Directory.Delete(this.credPath);
            }

            // Re-authorizing right away starts a fresh browser consent, since no stored token
            // remains; ldapview opens only if that consent succeeds.
            if (this.Authorize())
            {
                LaunchView("ldapview");
            }
        }

        /// <summary>
        /// Fetches the mail ids
        /// </summary>
        /// <returns>List
        /// <see cref="MailMember" />
        /// </returns>
        public override List<MailMember> FetchmailIDS(List<object> param)
        {
            var retVal = new List<MailMember>();
            try
            {
                // The counter is incremented before anything can throw and decremented in finally,
                // so every recursive page call is balanced even on failure.
                ++recursiveCount;

                var firstName = string.Empty;
                var lastName = string.Empty;
                var email = string.Empty;
                var searchValue = string.Empty;

                // param is scanned by type. An Action<MailMember> becomes the per-contact callback
                // and a string becomes the search text. Each recursive page call re-reads param,
                // so the callback is set again for every page; param[0] is read later as the field
                // selector.
                foreach (var item in param)
                {
                    switch (item)
                    {
                        case Action<MailMember> action:
                            AddNewMailMemberAction = action;
                            break;
                        case string value:
                            searchValue = value;
                            break;
                    }
                }

                var personRequest = pplservice.People.Connections.List("people/me");

                personRequest.RequestMaskIncludeField = "person.names,person.emailAddresses";

                // The field is null after any earlier fetch has finished; both the empty initial
                // value and a real token are sent.
                if (pageToken != null)
                {
                    personRequest.PageToken = pageToken;
                }

                var response = personRequest.Execute();
                retVal = new List<MailMember>();

                // A missing or empty page ends the fetch without further recursion and returns an
                // empty list.
                if (response != null && response.Connections != null && response.Connections.Count > 0)
                {
                    foreach (var item in response.Connections)
                    {
                        firstName = string.Empty;
                        lastName = string.Empty;
                        email = string.Empty;

                        // CancelFetchMailIDS clears the callback. When that is seen, this page's
                        // collected members are discarded and the next-page token is blanked, so
                        // no further page is requested.
                        if (AddNewMailMemberAction == null)
                        {
                            retVal.Clear();
                            response.NextPageToken = string.Empty;
                            break;
                        }

                        if (item != null)
                        {
                            var cultureString = LicenseRTFCultureString;
                            // For ja-JP, firstName is the family name followed by the given name,
                            // and lastName carries the phonetic reading in the same order. For
                            // example, family F and given G give firstName "FG", and null parts
                            // concatenate as empty.
                            if (string.Equals(cultureString, "ja-JP", StringComparison.OrdinalIgnoreCase))
                            {
                                if (item.Names != null && item.Names[0] != null)
                                {
                                    firstName = item.Names[0].FamilyName + item.Names[0].GivenName;
                                    lastName = item.Names[0].PhoneticFamilyName + item.Names[0].PhoneticGivenName;
                                }
                            }
                            else
                            {
                                if (item.Names != null && item.Names[0] != null)
                                {
                                    // Other cultures keep given and family names separate, with
                                    // null parts replaced by empty strings.
                                    firstName = item.Names[0].GivenName ?? string.Empty;
                                    lastName = item.Names[0].FamilyName ?? string.Empty;
                                }
                            }

                            // Only the first email address of a contact is used; a contact without
                            // one keeps an empty email.
                            if (item.EmailAddresses != null && item.EmailAddresses[0] != null)
                            {
                                email = item.EmailAddresses[0].Value;
                            }

                            if (!string.IsNullOrEmpty(searchValue))
                            {
                                // param[0] selects the field: boxed int 0 matches on first name
                                // and 1 on last name, both as case-insensitive substrings. Any
                                // other selector sends no matches to the callback. For example,
                                // search "an" with selector 1 reports a contact whose lastName is
                                // "Morgan".
                                switch (param[0])
                                {
                                    case 0:
                                        if (firstName.ToLower().Contains(searchValue.ToLower()))
                                        {
                                            AddNewMailMemberAction(new MailMember(firstName, lastName, email, string.Empty));
                                        }

                                        break;
                                    case 1:
                                        if (lastName.ToLower().Contains(searchValue.ToLower()))
                                        {
                                            AddNewMailMemberAction(new MailMember(firstName, lastName, email, string.Empty));
                                        }

                                        break;
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(searchValue))
                                {
                                    AddNewMailMemberAction(new MailMember(firstName, lastName, email, string.Empty));
                                }
                            }

                            // The returned list holds every contact on the page, whether or not it
                            // matched; the search filters only what the callback receives.
                            retVal.Add(new MailMember(firstName, lastName, email, string.Empty));

                        }
                    }

                    if (!string.IsNullOrEmpty(response.NextPageToken))
                    {
                        // The token is stored in the shared field before recursing, because the
                        // recursive call reads it from there rather than from an argument.
                        this.pageToken = response.NextPageToken;

                        // The next pages are fetched recursively and added after this one.
                        retVal.AddRange(FetchmailIDS(param));
                    }
                }
            }
            catch (Exception)
            {
                // A failed page gives null, not the contacts read so far; the calls above it then
                // fail on AddRange and give null too.
                retVal = null;
            }
            finally
            {
                pageToken = null;

                // A null member tells the callback that the fetch is done. The deepest page call
                // sends it and clears the callback, so the outer calls find it null and the signal
                // goes out once. After a cancel it is not sent at all.
                if (AddNewMailMemberAction != null)
                {
                    AddNewMailMemberAction(null);
                }

                AddNewMailMemberAction = null;

                --recursiveCount;

                // Only the outermost call reports completion. ClearMailMemberAction is set only by
                // CancelFetchMailIDS, so this fires with true once a cancelled fetch has fully
                // unwound.
                if (recursiveCount == 0)
                {
                    if (ClearMailMemberAction != null)
                    {
                        ClearMailMemberAction(true);
                        ClearMailMemberAction = null;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Query the network status
        /// </summary>
        /// <returns>true or false</returns>
        public override bool IsNetworkAvailable()
        {
            // Delegates to IsInternetConnectionAvailable; no Google request is made.
            return IsInternetConnectionAvailable();
        }

        /// <summary>
        /// Cancels the fetch mail ids.
        /// </summary>
        public override void CancelFetchMailIDS(List<object> paramList)
        {
            // paramList[0] must be an Action<bool>, or the cast throws. Clearing
            // AddNewMailMemberAction lets the running fetch stop at the next contact it examines.
            // The stored action is then called with true when that fetch unwinds.
            ClearMailMemberAction = (Action<bool>)paramList[0];
            AddNewMailMemberAction = null;
        }
    }
}
