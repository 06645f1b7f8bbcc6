/*
 * Wraps one HttpClient that talks to a Doxisafe server to upload files into a new share, add files
 * to an existing share, find a share by code and replace one file's content. The constructor that
 * is used fixes the authentication: Basic credentials with an immediate login, a Code header
 * holding a manage code, or no header. CreateShare later switches to a Basic login with the
 * returned manage code when no login has taken place. Every HTTP call blocks on its task's Result.
 * A non-OK response becomes a DoxiSafeApiException built from the parsed error body, except for
 * the final post in SyncFileInShare, which returns false instead. Default headers set on the
 * shared client apply to every later request, and Dispose releases the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using System.Text;
using SimpleJSON;
using Microsoft.Win32;
using System.Globalization;
using System.Threading;
using BrewerUI;


namespace Alvavex.Doxisafe.Api
{
    public class DoxisafeProcessor : IDisposable
    {
        /// <summary>
        /// Shared by every request; its default Authorization and Accept-Language headers are set
        /// by the constructors and again by CreateShare, so any change affects all later calls.
        /// </summary>
        private readonly HttpClient Client;
        /// <summary>
        /// Multipart form field names; sourceKey also names the query parameter of the PATCH
        /// requests in AddFilesToShare.
        /// </summary>
        private const string sourceKey = "source";
        private const string codeParamKey = "code";
        private const string titleParamKey = "title";
        /// <summary>
        /// Becomes true only after LoginToDoxisafe receives OK; CreateShare treats false as an
        /// anonymous session and logs in with the new manage code.
        /// </summary>
        private bool authorizationDone_ = false;
        private string doxisafeBaseAddress_;
        private DoxisafeUser doxisafeUser_;
        private string anonymousToken_;
        private const string durationParamKey = "duration";
        /// <summary>
        /// Maps a message id to display text for the not-found errors thrown by
        /// FetchServerFileName; the constructor substitutes an identity mapping when null is
        /// passed.
        /// </summary>
        private Func<string,string> getErrorMessage;
        /// <summary>
        /// Id read from the last successful SyncFileInShare response body. It stays empty until a
        /// sync has succeeded.
        /// </summary>
        public string LastSyncID { get; set; } = "";

        /// <summary>
        /// Returns the id unchanged, the same mapping the constructor falls back to when no message
        /// function is given.
        /// </summary>
        public static string defaultGetError(string id)
        {
            return id;
        }

        /// <summary>
        /// Chained to by the other two constructors: it picks the error mapper, builds the client
        /// with the proxy if one is given, and sets the base address and language header, but sets
        /// no authorization.
        /// </summary>
        public DoxisafeProcessor(string doxisafeBaseAddress, Func<string, string> getErrorMessage, WebProxy Proxy)
        {
            if (getErrorMessage == null)
                this.getErrorMessage = (id) => id;
            else
                this.getErrorMessage = getErrorMessage;
            
            doxisafeBaseAddress_ = doxisafeBaseAddress;

            // Without a proxy the client uses the default handler settings.
            Client = Proxy != null? new HttpClient(new HttpClientHandler() { Proxy = Proxy }) : new HttpClient();

            Client.BaseAddress = new Uri(doxisafeBaseAddress);
            SetLanguage();
        }

        /// <summary>
        /// With a user, Basic credentials are set and checked at once, and a failed login throws
        /// from the constructor before doxisafeUser_ is stored; with a null user no Authorization
        /// header is set.
        /// </summary>
        public DoxisafeProcessor(string doxisafeBaseAddress, DoxisafeUser doxisafeUser = null, Func<string, string> getErrorMessage = null, WebProxy Proxy = null) :
            this(doxisafeBaseAddress, getErrorMessage, Proxy)
        {
            if (doxisafeUser != null)
            {
                SetAuthorizationHeaders(doxisafeUser);
                LoginToDoxisafe();
                doxisafeUser_ = doxisafeUser;
            }
        }


        /// <summary>
        /// Authenticates with a "Code" scheme header carrying the manage code; no login request is
        /// made, so authorizationDone_ stays false.
        /// </summary>
        public DoxisafeProcessor(string doxisafeBaseAddress, string manageUser, Func<string, string> getErrorMessage = null, WebProxy Proxy = null) :
            this(doxisafeBaseAddress, getErrorMessage, Proxy)
        {
            SetAnonymousAuthorization(manageUser);
            anonymousToken_ = manageUser;
        }


        /// <summary>
        /// Uploads the files into a new share, then reads back the per-file ids and, if asked, the
        /// mail template. The steps must run in this order because both reads need the share id
        /// from the upload and a logged-in session.
        /// </summary>
        public DoxisafeResult CreateShare(List<DoxisafeFileRequest> files, DoxisafeDeposit deposit ,
            bool generateMailTemplate = true, Action<long, long> progress = null)
        {
            DoxisafeResult result = new DoxisafeResult(doxisafeBaseAddress_);

            DoxisafeUploadResult uploadResult = UploadFiles(files, deposit, progress);

            result.DoxisafeRetrieveCode = uploadResult.ViewUser;
            result.DoxisafeManageCode = uploadResult.ManageUser;
            result.Folder = uploadResult.FolderId;
            result.Share = uploadResult.ShareId;
            // Null when the processor was built without a user.
            result.User = doxisafeUser_;
            result.ManageUser = uploadResult.ManageUser;

            // A session not yet logged in, whether it uses the Code header or no header, is
            // switched to Basic auth with the new manage code as the user name and an empty
            // password.
            if (!authorizationDone_) // Means anonymous
            {
                DoxisafeUser AnonUser = new DoxisafeUser(uploadResult.ManageUser, "");
                SetAuthorizationHeaders(AnonUser);
                LoginToDoxisafe();
            }
            result.FileIDs = FetchFileIDs(uploadResult.ShareId);

            if (generateMailTemplate)
            {
                DoxisafeMessageInfo mailInfo = GetMailTemplate(uploadResult.ShareId);
                result.MailBody = mailInfo.Body;
                result.MailSubject = mailInfo.Subject;
            }

            return result;
        }

        /// <summary>
        /// Lists the share's children through links/{shareId} and pairs each child's name with its
        /// id cut before the last 'V', so "ab3V12" becomes "ab3"; an id with no 'V' makes Substring
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        private List< KeyValuePair<string, string>> FetchFileIDs(long shareId)
        {
            List<KeyValuePair<string, string>> ids = new List<KeyValuePair<string, string>>();
            var result = Client.GetAsync(string.Format("links/{0}", shareId)).Result;
            if (result.StatusCode == HttpStatusCode.OK)
            {
                var textResult = result.Content.ReadAsStringAsync().Result;

                JSONObject parsed = JSON.Parse(textResult).AsObject;
                foreach (JSONObject child in parsed["children"].AsArray)
                {
                    string idIndexed = (string) child["id"];
                    idIndexed = idIndexed.Substring(0, idIndexed.LastIndexOf('V'));
                    ids.Add(new KeyValuePair<string, string>((string)child["name"], idIndexed));
                }

            }
            else
            {
                throw new DoxiSafeApiException(GetErrorDeSerialized(result.Content.ReadAsStringAsync().Result));
            }
            return ids;

        }


        /// <summary>
        /// Finds a file's server-side name by matching fileID against each child id, trimmed as in
        /// FetchFileIDs. It throws the localized not-found error as soon as it meets a child
        /// without a permissions entry, or when no child matches.
        /// </summary>
        private string FetchServerFileName(string shareID, string fileID)
        {
            var result = Client.GetAsync("links/" + shareID).Result;
            if (result.StatusCode == HttpStatusCode.OK)
            {
                var textResult = result.Content.ReadAsStringAsync().Result;

                JSONObject parsed = JSON.Parse(textResult).AsObject;
                foreach (JSONObject child in parsed["children"].AsArray)
                {
                    if (child["permissions"] == null)
                        throw new Exception(getErrorMessage("DoxisafeFileNotFoundInServer"));
                    string currentFileID = (string)child["id"];
                    if (fileID == currentFileID.Substring(0, currentFileID.LastIndexOf('V')))
                        return (string)child["name"];

                }

            }
            else
            {
                throw new DoxiSafeApiException(GetErrorDeSerialized(result.Content.ReadAsStringAsync().Result));
            }
            throw new Exception(getErrorMessage("DoxisafeFileNotFoundInServer"));

        }

        /// <summary>
        /// Returns the mail subject and body that the server generates for the share.
        /// </summary>
        private DoxisafeMessageInfo GetMailTemplate(long shareId)
        {
            var result = Client.GetAsync(string.Format("api/shares/{0}/mail", shareId)).Result;
            if (result.StatusCode == HttpStatusCode.OK)
                return DoxisafeMessageInfo.fromJson(result.Content.ReadAsStringAsync().Result);
            else
                throw new DoxiSafeApiException(GetErrorDeSerialized(result.Content.ReadAsStringAsync().Result));
        }

        private DoxisafeErrorMessage GetErrorDeSerialized(string error)
        {
            return DoxisafeErrorMessage.fromJson(error);

        }

        /// <summary>
        /// Sets a Basic header from "name:password", encoded as ASCII and then Base64, so name "u"
        /// and password "p" give "dTpw"; Encoding.ASCII turns non-ASCII characters into '?'.
        /// </summary>
        private void SetAuthorizationHeaders(DoxisafeUser doxisafeUser)
        {
            if (doxisafeUser == null)
                throw new Exception("Doxisafe user is not defined.");

            if (String.IsNullOrEmpty(doxisafeUser.Name))
                throw new ArgumentException("User name is null or empty.");

            Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes(string.Format("{0}:{1}", doxisafeUser.Name, GetPasswordClear(doxisafeUser.Password)))));
        }

        /// <summary>
        /// The manage code itself is sent as the credential under the "Code" scheme.
        /// </summary>
        private void SetAnonymousAuthorization(string manageUser)
        {
            if (String.IsNullOrEmpty(manageUser))
                throw new ArgumentException("manageUser is null or empty.");

            Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Code", manageUser);
        }

        /// <summary>
        /// Checks the current Authorization header against api/login; only an OK response marks the
        /// session as logged in, and any other status throws.
        /// </summary>
        internal bool LoginToDoxisafe()
        {
            var result = Client.GetAsync("api/login").Result;

            if (result.StatusCode != HttpStatusCode.OK)
                throw new DoxiSafeApiException(GetErrorDeSerialized(result.Content.ReadAsStringAsync().Result));

            authorizationDone_ = true;
            return true;
        }

        /// <summary>
        /// Builds one multipart body with a "file" part per request, then the source, the optional
        /// code and title, and a duration unless the deposit never expires, and posts it to shares.
        /// The parsed response holds the share, folder, view and manage values that CreateShare
        /// copies out.
        /// </summary>
        private DoxisafeUploadResult UploadFiles(IEnumerable<DoxisafeFileRequest> files, DoxisafeDeposit deposit, Action<long, long> progress)
        {
            using (var formData = new MultipartFormDataContent())
            {
                formData.Headers.Add("Content-Encoding", "utf-8");
                formData.Headers.ContentType.CharSet = "utf-8";

                foreach (var file in files)
                {
                    // Each part reads the file's bytes from memory; disposing formData at the end
                    // of the using block also disposes the parts added to it.
                    var fileContent = new StreamContent(new MemoryStream(file.Content));
                    fileContent.Headers.Add("Content-Disposition", string.Format("form-data; name=\"file\"; filename=\"{0}\"", GetUtf8FileName(file.DoxisafeFileName)));
                    // The content type comes from the registry lookup in GetMimeType.
                    fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse(GetMimeType(file.DoxisafeFileName));
                    formData.Add(fileContent);
                }

                formData.Add(new StringContent(deposit.Source), sourceKey);

                if (!string.IsNullOrEmpty(deposit.UserDefinedCode))
                {
                    formData.Add(new StringContent(deposit.UserDefinedCode), codeParamKey);
                }

                if (!string.IsNullOrEmpty(deposit.Title))
                {
                    formData.Add(new StringContent(deposit.Title), titleParamKey);
                }


                if (!deposit.ExpiredNever)
                {
                    // Seconds from now until ExpiredDate, truncated toward zero: a date 90.7
                    // seconds ahead sends 90, and a date already past sends a negative number.
                    long durationInSeconds = (long)((deposit.ExpiredDate - DateTime.Now).TotalSeconds);
                    formData.Add(new StringContent(durationInSeconds.ToString(CultureInfo.InvariantCulture)), durationParamKey);
                }

                HttpResponseMessage result;
                // With a progress callback the form is wrapped in ProgressableStreamContent before
                // posting; without one it is posted directly.
                if (progress != null)
                {
                    ProgressableStreamContent content = new ProgressableStreamContent(formData, 4096, progress);

                    result = Client.PostAsync("shares", content).Result;

                }

                else
                    result = Client.PostAsync("shares", formData).Result;

                if (result.StatusCode == HttpStatusCode.OK)
                    return DoxisafeUploadResult.fromJson(result.Content.ReadAsStringAsync().Result);
                else
                    throw new DoxiSafeApiException(GetErrorDeSerialized(result.Content.ReadAsStringAsync().Result));
            }

        }

        /// <summary>
        /// Encodes the name as UTF-8 and turns each byte into one char, so the header carries raw
        /// UTF-8 bytes: "é" (0xC3 0xA9) becomes the two chars "Ã©", while ASCII names pass through
        /// unchanged.
        /// </summary>
        private static string GetUtf8FileName(string fileName)
        {
            return Encoding.UTF8.GetBytes(fileName).Aggregate(string.Empty, (current, b) => current + ((char)b).ToString());
        }


        /// <summary>
        /// Posts a search whose code pattern is the given code to api/shares and parses the
        /// response as a single ShareInfo.
        /// </summary>
        internal ShareInfo GetShareByCode(string code)
        {
            SearchCriteria criteria = new SearchCriteria();
            criteria.CodePattern = code;
            StringContent content = new StringContent(criteria.toJson().ToString(), Encoding.UTF8,"application/json");


             var result = Client.PostAsync("api/shares",content).Result;
             if (result.StatusCode == HttpStatusCode.OK)
                return ShareInfo.fromJson(result.Content.ReadAsStringAsync().Result);
            else
                throw new DoxiSafeApiException(GetErrorDeSerialized(result.Content.ReadAsStringAsync().Result));
        }

        /// <summary>
        /// 	2.5.2 Verteilung hinzufügen
        ///      POST /api/shares/<share-ID>/files
        //       Request-Body: multipart/form-data with files
        ///   <param name="shareId">Share ID of DoxisafeAccount/senderOutbox.</param>
        ///   <param name="files">Files for upload.</param>
        ///   <param name="deposit">Deposit.</param>
        /// </summary>
        internal DoxisafeResult AddFilesToShare(long shareId, List<DoxisafeFileRequest> files, DoxisafeDeposit deposit, bool overrade)
        {
            // Posts the files to api/shares/{shareId}/files with the source as the only form
            // field, typing every part as application/octet-stream; the deposit's title and expiry
            // are applied only later, by PATCH, when overrade is true.
            using (var formData = new MultipartFormDataContent())
            {
                formData.Headers.Add("Content-Encoding", "utf-8");
                formData.Headers.ContentType.CharSet = "utf-8";

                foreach (var file in files)
                {
                    var fileContent = new StreamContent(new MemoryStream(file.Content));
                    fileContent.Headers.Add("Content-Disposition", string.Format("form-data; name=\"file\"; filename=\"{0}\"", GetUtf8FileName(file.DoxisafeFileName)));
                    fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");
                    formData.Add(fileContent);
                    
                }

                formData.Add(new StringContent(deposit.Source), sourceKey);

                var result = Client.PostAsync(string.Format("api/shares/{0}/files", shareId), formData).Result;

                if (result.StatusCode != HttpStatusCode.OK)
                    throw new DoxiSafeApiException(GetErrorDeSerialized(result.Content.ReadAsStringAsync().Result));
                else
                {
                    // This method sets only the mail texts on the result.
                    DoxisafeResult res = new DoxisafeResult(doxisafeBaseAddress_);
                    DoxisafeMessageInfo msg = GetMailTemplate(shareId);
                    res.MailBody = msg.Body;
                    res.MailSubject = msg.Subject;
                    // With overrade, the title (when given) and the delete date are patched, and
                    // each failure throws; the mail template is then fetched again and replaces
                    // the texts read above.
                    if (overrade)
                    {
                        if (!string.IsNullOrEmpty(deposit.Title))
                        {
                            var titleRequest = new HttpRequestMessage(new HttpMethod("PATCH"),
                                string.Format("api/shares/{0}?{1}={2}", shareId, sourceKey, deposit.Source))
                            {
                                Content = new StringContent(new ShareUpdate() { Title = deposit.Title }.toJson().ToString(), 
                                                            Encoding.UTF8, "application/json")
                            };
                            result = Client.SendAsync(titleRequest).Result;
                            if (result.StatusCode != HttpStatusCode.OK)
                                throw new DoxiSafeApiException(GetErrorDeSerialized(result.Content.ReadAsStringAsync().Result));
                        }

                        // This request is sent even when no title is given; ExpiredNever sends a
                        // null delete date, and otherwise the expiry is converted to UTC.
                        var deleteDateRequest = new HttpRequestMessage(new HttpMethod("PATCH"),
                                    string.Format("api/shares/{0}?{1}={2}", shareId, sourceKey, deposit.Source));


                        if (deposit.ExpiredNever)
                        {
                            
                            deleteDateRequest.Content = new StringContent(new ShareUpdate() { DeleteDate = null }.toJson().ToString(),
                                                                          Encoding.UTF8, "application/json");
                        }
                        else
                        {
                            deleteDateRequest.Content = new StringContent(new ShareUpdate() { DeleteDate = deposit.ExpiredDate.ToUniversalTime() }.toJson().ToString(),
                                                                          Encoding.UTF8, "application/json");
                        }
                        result = Client.SendAsync(deleteDateRequest).Result;
                        if (result.StatusCode != HttpStatusCode.OK)
                            throw new DoxiSafeApiException(GetErrorDeSerialized(result.Content.ReadAsStringAsync().Result));

                        DoxisafeMessageInfo msgOverrade = GetMailTemplate(shareId);
                        res.MailBody = msgOverrade.Body;
                        res.MailSubject = msgOverrade.Subject;
                    }

                    return res;
                }
            }
        }

        /// <summary>
        /// Returns its argument unchanged, so SetAuthorizationHeaders sends Password as stored.
        /// </summary>
        private string GetPasswordClear(string hash)
        {
            return hash;
        }


        /// <summary>
        /// Sends the two-letter code of the current thread's UI culture, such as "de"; it is read
        /// once, at construction.
        /// </summary>
        private void SetLanguage()
        {
            Client.DefaultRequestHeaders.Add("Accept-Language",
               System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
        }

        public void Dispose()
        {
            Client.Dispose();
        }

        /// <summary>
        /// Looks up the lowercased extension under HKEY_CLASSES_ROOT and uses its "Content Type"
        /// value, falling back to application/unknown; "Report.PDF" is looked up as ".pdf". This
        /// needs the Windows registry.
        /// </summary>
        private string GetMimeType(string fileName)
        {
            string mimeType = @"application/unknown";
            string ext = System.IO.Path.GetExtension(fileName).ToLower();
            using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext))
                if (regKey != null && regKey.GetValue("Content Type") != null)
                    mimeType = regKey.GetValue("Content Type").ToString();
            return mimeType;
        }

        /// <summary>
        /// Replaces the content of an existing file. The part is named after the file's current
        /// server name, which costs one extra links request, but its type comes from the local
        /// FilePath, and the post can be cancelled through token. Once a response arrives, progress
        /// is called with (-1, -1) whatever the status.
        /// </summary>
        internal bool SyncFileInShare(DoxisafeFileRequest doXifile, string shareID, string fileID, Action<long, long> progress , CancellationToken token)
        {
            using (var formData = new MultipartFormDataContent())
            {
                formData.Headers.Add("Content-Encoding", "utf-8");
                formData.Headers.ContentType.CharSet = "utf-8";

                var fileContent = new StreamContent(new MemoryStream(doXifile.Content));
                fileContent.Headers.Add("Content-Disposition", string.Format("form-data; name=\"file\"; filename=\"{0}\"",
                    GetUtf8FileName(FetchServerFileName( shareID,  fileID))));
                fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse(GetMimeType(doXifile.FilePath));
                formData.Add(fileContent);

                ProgressableStreamContent content = new ProgressableStreamContent(formData, 4096, progress);

                // fileID is appended to the query string as is, without URL encoding.
                var result = Client.PostAsync("storage/DoxisafeAccount/content?target=" + fileID, content, token).Result;

                progress(-1, -1);
                // Only a successful post's body is parsed for an id, so LastSyncID is set before
                // the result is returned.
                if (result.StatusCode != HttpStatusCode.OK)
                    return false;
                JSONObject parsed = JSON.Parse(result.Content.ReadAsStringAsync().Result).AsObject;
                LastSyncID = (string)parsed["id"];

                return (result.StatusCode == HttpStatusCode.OK);
            }


        }

    }
}
