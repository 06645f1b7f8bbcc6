// Stand-in for the Doxisafe file-sharing service that BrewerUI's DoxisafeProcessor talks to: an
// HttpListener on a loopback prefix that keeps shares and their files in memory and answers the
// endpoints the client calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DoxisafeStub
{
    public class DoxisafeServer
    {
        private class StoredFile
        {
            public string Id;
            public int Version = 1;
            public string Name;
            public byte[] Content;
        }

        private class Share
        {
            public long Id, FolderId;
            public string ViewCode, ManageCode, Title;
            /// <summary>
            /// UTC; null means never.
            /// </summary>
            public DateTime? DeleteDate;
            public List<StoredFile> Files = new List<StoredFile>();
        }

        private class Part
        {
            public string Name, FileName;
            public byte[] Data;
        }

        private class Failure : Exception
        {
            public readonly int Status;

            public Failure(int status, string message) : base(message)
            {
                Status = status;
            }
        }

        /// <summary>
        /// Maps each byte to one char and back, so multipart bodies can be cut as strings.
        /// </summary>
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private readonly HttpListener listener_ = new HttpListener();
        private readonly string prefix_, basePath_, userName_, password_;
        private readonly List<Share> shares_ = new List<Share>();
        private long nextId_ = 1;
        private Thread thread_;

        /// <summary>
        /// userName and password are the one account that may log in with Basic authorization.
        /// </summary>
        public DoxisafeServer(string prefix, string userName, string password)
        {
            Uri uri = new Uri(prefix);
            if (!uri.IsLoopback)
                throw new ArgumentException("Only a loopback prefix is served.", nameof(prefix));
            prefix_ = prefix;
            basePath_ = uri.AbsolutePath;
            userName_ = userName;
            password_ = password;
            listener_.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Usage: DoxisafeServer http://127.0.0.1:PORT/ USER PASSWORD");
                Environment.Exit(2);
            }
            DoxisafeServer server = new DoxisafeServer(args[0], args[1], args[2]);
            server.Start();
            Console.WriteLine("Serving {0}. Press Enter to stop.", args[0]);
            Console.ReadLine();
            server.Stop();
        }

        public void Start()
        {
            listener_.Start();
            thread_ = new Thread(Serve) { IsBackground = true };
            thread_.Start();
        }

        public void Stop()
        {
            listener_.Close();
            thread_.Join();
        }

        /// <summary>
        /// Requests are handled one at a time, so the shares need no lock.
        /// </summary>
        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener_.GetContext();
                }
                catch (Exception) when (!listener_.IsListening)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("DoxisafeServer: " + e.Message);
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status = 200;
            JObject answer;
            try
            {
                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }
                answer = Route(context.Request, body);
            }
            catch (Failure e)
            {
                status = e.Status;
                answer = new JObject(new JProperty("message", e.Message));
            }
            catch (Exception e) when (e is FormatException || e is JsonException || e is ArgumentException)
            {
                status = 400;
                answer = new JObject(new JProperty("message", "Bad request: " + e.Message));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JObject Route(HttpListenerRequest request, byte[] body)
        {
            string method = request.HttpMethod;
            string path = request.Url.AbsolutePath.Substring(basePath_.Length).TrimEnd('/');
            string[] segments = path.Split('/');

            if (method == "GET" && path == "api/login")
            {
                Authorize(request, null);
                return new JObject();
            }
            if (method == "POST" && path == "shares")
                return CreateShare(ReadForm(request, body));
            if (method == "POST" && path == "api/shares")
            {
                string pattern = (string)JObject.Parse(Encoding.UTF8.GetString(body))["codePattern"];
                Share found = shares_.FirstOrDefault(s => s.ViewCode == pattern);
                if (found == null)
                    throw new Failure(404, "No share has the code " + pattern + ".");
                Authorize(request, found);
                return Info(found);
            }
            if (method == "POST" && path == "storage/DoxisafeAccount/content")
                return StoreVersion(request, ReadForm(request, body));
            if (method == "GET" && segments.Length == 2 && segments[0] == "links")
                return Links(Find(request, segments[1]));
            if (segments.Length >= 3 && segments[0] == "api" && segments[1] == "shares")
            {
                Share share = Find(request, segments[2]);
                if (method == "PATCH" && segments.Length == 3)
                    return Patch(share, JObject.Parse(Encoding.UTF8.GetString(body)));
                if (method == "GET" && segments.Length == 4 && segments[3] == "mail")
                    return Mail(share);
                if (method == "POST" && segments.Length == 4 && segments[3] == "files")
                {
                    AddFiles(share, ReadForm(request, body));
                    return Info(share);
                }
            }
            throw new Failure(404, "No endpoint " + method + " " + path + ".");
        }

        /// <summary>
        /// Passes the account's Basic credentials, or a manage code (Basic with empty password, or
        /// the Code scheme) that belongs to share; with share null, any manage code passes.
        /// </summary>
        private void Authorize(HttpListenerRequest request, Share share)
        {
            string[] auth = (request.Headers["Authorization"] ?? "").Split(new[] { ' ' }, 2);
            string code = null;
            if (auth.Length == 2 && auth[0] == "Code")
                code = auth[1];
            else if (auth.Length == 2 && auth[0] == "Basic")
            {
                string[] pair = Encoding.ASCII.GetString(Convert.FromBase64String(auth[1])).Split(new[] { ':' }, 2);
                if (pair.Length == 2 && pair[0] == userName_ && pair[1] == password_)
                    return;
                if (pair.Length == 2 && pair[1] == "")
                    code = pair[0];
            }
            if (code == null || !shares_.Any(s => s.ManageCode == code && (share == null || s == share)))
                throw new Failure(401, "Wrong user name, password or manage code.");
        }

        private Share Find(HttpListenerRequest request, string id)
        {
            Share share = shares_.FirstOrDefault(s => s.Id.ToString(CultureInfo.InvariantCulture) == id);
            if (share == null)
                throw new Failure(404, "No share " + id + ".");
            Authorize(request, share);
            return share;
        }

        private JObject CreateShare(List<Part> form)
        {
            if (Value(form, "source") == null)
                throw new Failure(400, "The source is missing.");
            string code = Value(form, "code");
            if (code != null && shares_.Any(s => s.ViewCode == code))
                throw new Failure(409, "The code " + code + " is in use.");
            Share share = new Share()
            {
                Id = nextId_++,
                FolderId = nextId_++,
                ViewCode = code ?? NewCode(),
                ManageCode = NewCode(),
                Title = Value(form, "title")
            };
            string duration = Value(form, "duration");
            if (duration != null)
            {
                long seconds = long.Parse(duration, CultureInfo.InvariantCulture);
                if (seconds <= 0)
                    throw new Failure(400, "The share would expire at once.");
                share.DeleteDate = DateTime.UtcNow.AddSeconds(seconds);
            }
            AddFiles(share, form);
            shares_.Add(share);
            return new JObject(new JProperty("viewUser", share.ViewCode), new JProperty("manageUser", share.ManageCode),
                new JProperty("folderId", share.FolderId), new JProperty("shareId", share.Id));
        }

        private void AddFiles(Share share, List<Part> form)
        {
            if (!form.Any(p => p.FileName != null))
                throw new Failure(400, "No file was sent.");
            foreach (Part part in form.Where(p => p.FileName != null))
                share.Files.Add(new StoredFile() { Id = "F" + nextId_++, Name = part.FileName, Content = part.Data });
        }

        private JObject Links(Share share)
        {
            return new JObject(new JProperty("id", share.FolderId), new JProperty("name", share.Title),
                new JProperty("children", new JArray(share.Files.Select(f => new JObject(
                    new JProperty("id", f.Id + "V" + f.Version), new JProperty("name", f.Name),
                    new JProperty("permissions", new JArray("read", "write")))))));
        }

        private JObject Mail(Share share)
        {
            string body = string.Format(CultureInfo.InvariantCulture,
                "Retrieve the files at {0} with the code {1}.\nFiles: {2}\nAvailable until: {3}",
                prefix_, share.ViewCode, string.Join(", ", share.Files.Select(f => f.Name)),
                share.DeleteDate.HasValue ? share.DeleteDate.Value.ToString("yyyy-MM-dd HH:mm 'UTC'", CultureInfo.InvariantCulture) : "never");
            return new JObject(new JProperty("subject", "Shared documents: " + (share.Title ?? share.ViewCode)),
                new JProperty("body", body));
        }

        /// <summary>
        /// Changes only the fields present in the body; a null deleteDate means never.
        /// </summary>
        private JObject Patch(Share share, JObject update)
        {
            JToken value;
            if (update.TryGetValue("title", out value))
                share.Title = (string)value;
            if (update.TryGetValue("deleteDate", out value))
                share.DeleteDate = value.Type == JTokenType.Null ? (DateTime?)null : value.ToObject<DateTime>().ToUniversalTime();
            return Info(share);
        }

        private JObject StoreVersion(HttpListenerRequest request, List<Part> form)
        {
            string target = request.QueryString["target"];
            Share share = shares_.FirstOrDefault(s => s.Files.Any(f => f.Id == target));
            if (share == null)
                throw new Failure(404, "No file " + target + ".");
            Authorize(request, share);
            Part part = form.FirstOrDefault(p => p.FileName != null);
            if (part == null)
                throw new Failure(400, "No file was sent.");
            StoredFile file = share.Files.First(f => f.Id == target);
            file.Content = part.Data;
            file.Version++;
            return new JObject(new JProperty("id", file.Id + "V" + file.Version));
        }

        private static JObject Info(Share share)
        {
            return new JObject(new JProperty("id", share.Id), new JProperty("title", share.Title),
                new JProperty("deleteDate", share.DeleteDate));
        }

        private static string NewCode()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();
        }

        private static string Value(List<Part> form, string name)
        {
            Part part = form.FirstOrDefault(p => p.Name == name && p.FileName == null);
            return part == null ? null : Encoding.UTF8.GetString(part.Data);
        }

        /// <summary>
        /// Cuts a multipart/form-data body into its parts. Part headers are read as UTF-8, which
        /// is how the client writes file names.
        /// </summary>
        private static List<Part> ReadForm(HttpListenerRequest request, byte[] body)
        {
            Match boundary = Regex.Match(request.ContentType ?? "", "boundary=\"?([^\";]+)");
            if (!boundary.Success)
                throw new Failure(400, "Expected multipart/form-data.");
            List<Part> parts = new List<Part>();
            string text = "\r\n" + Latin1.GetString(body);
            foreach (string section in text.Split(new[] { "\r\n--" + boundary.Groups[1].Value }, StringSplitOptions.None).Skip(1))
            {
                if (section.StartsWith("--"))
                    break;
                int split = section.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                string headers = Encoding.UTF8.GetString(Latin1.GetBytes(section.Substring(0, split)));
                Match fileName = Regex.Match(headers, "filename=\"([^\"]*)\"");
                parts.Add(new Part()
                {
                    Name = Regex.Match(headers, "\\bname=\"?([^\";\r\n]*)").Groups[1].Value,
                    FileName = fileName.Success ? fileName.Groups[1].Value : null,
                    Data = Latin1.GetBytes(section.Substring(split + 4))
                });
            }
            return parts;
        }
    }
}
