/*
 * Data types for depositing files on a share server: credentials, a file to upload, deposit
 * options and the collected result of a deposit. It also has readers that build upload results,
 * mail texts, error messages and share details from JSON text with SimpleJSON, and writers that
 * turn search criteria and share changes into JSON objects. DoxiSafeApiException carries the
 * server's error text as its Message. ShareInfo converts a parsed deleteDate to UTC, and
 * ShareUpdate sends dates in UTC and only the fields whose setters were called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;

namespace Alvavex.Doxisafe.Api
{
    public class DoxisafeUser
    {
        public string Name { get; set; }
        public string Password { get; set; }

        public DoxisafeUser(string name, string password)
        {
            Name = name;
            Password = password;
        }
    }

    public class DoxisafeFileRequest
    {
        public byte[] Content { get; set; }
        /// <summary>
        /// Name the file gets on the server.
        /// </summary>
        public string DoxisafeFileName { get; set; }
        /// <summary>
        /// Local path; its extension gives the MIME type when a file is synchronized.
        /// </summary>
        public string FilePath { get; set; }
    }

    public class DoxisafeDeposit
    {
        public string Source { get; set; }
        /// <summary>
        /// Retrieve code wished by the user. Empty lets the server choose one.
        /// </summary>
        public string UserDefinedCode { get; set; }
        public string Title { get; set; }
        public bool ExpiredNever { get; set; }
        /// <summary>
        /// Local time; ignored when ExpiredNever is set.
        /// </summary>
        public DateTime ExpiredDate { get; set; }
    }

    public class DoxisafeResult
    {
        /// <summary>
        /// Read-only after construction, while every other member of the result has a public setter
        /// and is filled in by the caller.
        /// </summary>
        public string BaseAddress { get; }
        public string DoxisafeRetrieveCode { get; set; }
        public string DoxisafeManageCode { get; set; }
        public long Folder { get; set; }
        public long Share { get; set; }
        public DoxisafeUser User { get; set; }
        public string ManageUser { get; set; }
        /// <summary>
        /// (file name, file id without its version) for each file of the share.
        /// </summary>
        public List<KeyValuePair<string, string>> FileIDs { get; set; }
        public string MailSubject { get; set; }
        public string MailBody { get; set; }

        public DoxisafeResult(string baseAddress)
        {
            BaseAddress = baseAddress;
        }
    }

    public class DoxisafeUploadResult
    {
        public string ViewUser { get; set; }
        public string ManageUser { get; set; }
        public long FolderId { get; set; }
        public long ShareId { get; set; }

        /// <summary>
        /// Reads viewUser, manageUser, folderId and shareId from one JSON object; the two ids are
        /// read as 64-bit numbers through AsLong.
        /// </summary>
        public static DoxisafeUploadResult fromJson(string json)
        {
            JSONNode node = JSON.Parse(json);
            return new DoxisafeUploadResult()
            {
                ViewUser = (string)node["viewUser"],
                ManageUser = (string)node["manageUser"],
                FolderId = node["folderId"].AsLong,
                ShareId = node["shareId"].AsLong
            };
        }
    }

    public class DoxisafeMessageInfo
    {
        public string Subject { get; set; }
        public string Body { get; set; }

        public static DoxisafeMessageInfo fromJson(string json)
        {
            JSONNode node = JSON.Parse(json);
            // Subject and body come from top-level keys of the object; any other keys in the text
            // are ignored.
            return new DoxisafeMessageInfo() { Subject = (string)node["subject"], Body = (string)node["body"] };
        }
    }

    public class DoxisafeErrorMessage
    {
        public string Message { get; set; }

        public static DoxisafeErrorMessage fromJson(string json)
        {
            // Only the top-level message field is read; any other fields of the error body are
            // dropped.
            return new DoxisafeErrorMessage() { Message = (string)JSON.Parse(json)["message"] };
        }
    }

    public class DoxiSafeApiException : Exception
    {
        /// <summary>
        /// The error's Message becomes the exception's Message; passing a null error throws a
        /// NullReferenceException here, before the exception is built.
        /// </summary>
        public DoxiSafeApiException(DoxisafeErrorMessage error) : base(error.Message)
        {
        }
    }

    public class ShareInfo
    {
        public long Id { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// UTC; null means the share never expires.
        /// </summary>
        public DateTime? DeleteDate { get; set; }

        public static ShareInfo fromJson(string json)
        {
            JSONNode node = JSON.Parse(json);
            // Read as text first so that an absent date can be told apart before any parsing is
            // tried.
            string deleteDate = (string)node["deleteDate"];
            // A text with a zone, such as an offset or a trailing Z, is shifted to UTC, so
            // 10:00+02:00 becomes 08:00; a text without a zone is not shifted, and a text that is
            // not a date throws a FormatException.
            return new ShareInfo()
            {
                Id = node["id"].AsLong,
                Title = (string)node["title"],
                DeleteDate = deleteDate == null ? (DateTime?)null
                    : DateTime.Parse(deleteDate, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal)
            };
        }
    }

    public class SearchCriteria
    {
        public string CodePattern { get; set; }

        public JSONNode toJson()
        {
            JSONObject json = new JSONObject();
            json["codePattern"] = CodePattern;
            return json;
        }
    }

    /// <summary>
    /// Only the fields that were set are sent. DeleteDate set to null is sent as JSON null and
    /// means the share never expires.
    /// </summary>
    public class ShareUpdate
    {
        private string title_;
        private DateTime? deleteDate_;
        /// <summary>
        /// The flags record that a setter ran, even with null or an unchanged value, so a field can
        /// be cleared on purpose and unset fields are left out.
        /// </summary>
        private bool titleSet_ = false;
        private bool deleteDateSet_ = false;

        public string Title
        {
            get { return title_; }
            set { title_ = value; titleSet_ = true; }
        }

        public DateTime? DeleteDate
        {
            get { return deleteDate_; }
            set { deleteDate_ = value; deleteDateSet_ = true; }
        }

        public JSONNode toJson()
        {
            JSONObject json = new JSONObject();
            if (titleSet_)
                json["title"] = title_;
            // Local and unspecified times are converted to UTC first and fractional seconds are
            // dropped, so 14:30:15.7 local at UTC+2 is sent as 12:30:15 with a Z suffix.
            if (deleteDateSet_)
                json["deleteDate"] = deleteDate_.HasValue
                    ? deleteDate_.Value.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture)
                    : null;
            return json;
        }
    }
}
