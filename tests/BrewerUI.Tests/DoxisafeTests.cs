/*
 * Runs DoxisafeProcessor end to end against a DoxisafeServer that each test instance starts on its
 * own loopback port and stops in Dispose, so each test talks to a fresh server with one known
 * user. Processors log in with user name and password, anonymously, or with the manage code
 * returned by an earlier share. They then create shares, add files, look shares up by code and
 * sync a single file. Each test checks the returned DoxisafeResult fields and the server's
 * refusals, which arrive as DoxiSafeApiException messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Alvavex.Doxisafe.Api;
using DoxisafeStub;
using Xunit;

namespace BrewerUI.Tests
{
    /// <summary>
    /// Drives DoxisafeProcessor against the in-memory Doxisafe stand-in on a free loopback port.
    /// </summary>
    public class DoxisafeTests : IDisposable
    {
        private const string UserName = "anna";
        private const string Password = "s3cret";
        private readonly string address_;
        private readonly DoxisafeServer server_;

        public DoxisafeTests()
        {
            // Binding to port 0 lets the OS pick a free port. The probe is stopped before the
            // server starts so that the server can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            address_ = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();
            server_ = new DoxisafeServer(address_, UserName, Password);
            server_.Start();
        }

        public void Dispose()
        {
            // xUnit calls Dispose after each test because the class implements IDisposable, so
            // every server is stopped and its port freed.
            server_.Stop();
        }

        private DoxisafeProcessor LoggedIn()
        {
            return new DoxisafeProcessor(address_, new DoxisafeUser(UserName, Password));
        }

        /// <summary>
        /// Each request's content is the UTF-8 text "content of " plus the name, so every file has
        /// small, distinct content; for "a.txt" that is 16 bytes.
        /// </summary>
        private static List<DoxisafeFileRequest> Files(params string[] names)
        {
            return names.Select(n => new DoxisafeFileRequest()
            {
                Content = Encoding.UTF8.GetBytes("content of " + n), DoxisafeFileName = n, FilePath = "/tmp/" + n
            }).ToList();
        }

        /// <summary>
        /// A null code leaves UserDefinedCode null. ExpiredDate is two days from now in local time,
        /// which GetShareByCode_WithManageCode_FindsOnlyItsShare checks as UTC within a one-minute
        /// window.
        /// </summary>
        private static DoxisafeDeposit Deposit(string title, string code = null)
        {
            return new DoxisafeDeposit() { Source = "BrewerUI", Title = title, UserDefinedCode = code, ExpiredDate = DateTime.Now.AddDays(2) };
        }

        [Fact]
        public void Login_AcceptsUserAndRejectsWrongCredentials()
        {
            using (var processor = LoggedIn())
                Assert.True(processor.LoginToDoxisafe());

            // Wrong credentials fail already in the constructor. A processor built from an unknown
            // manage code fails only once LoginToDoxisafe is called.
            var wrongPassword = Assert.Throws<DoxiSafeApiException>(() => new DoxisafeProcessor(address_, new DoxisafeUser(UserName, "wrong")));
            Assert.Equal("Wrong user name, password or manage code.", wrongPassword.Message);
            using (var unknownCode = new DoxisafeProcessor(address_, "NOSUCHCODE"))
                Assert.Throws<DoxiSafeApiException>(() => unknownCode.LoginToDoxisafe());
        }

        [Fact]
        public void CreateShare_Anonymous_UploadsWithProgressAndReadsFileIdsAndMail()
        {
            // The non-ASCII name checks that it comes back unchanged in FileIDs and in the mail
            // body. The 10000 bytes give the upload enough size for several progress callbacks.
            var files = Files("Rechnung ä.pdf", "note.txt");
            files[0].Content = new byte[10000];
            var progress = new List<long[]>();
            DoxisafeResult result;
            using (var processor = new DoxisafeProcessor(address_))
                result = processor.CreateShare(files, Deposit("Invoices", "INV-1"), true, (sent, total) => progress.Add(new[] { sent, total }));

            // For an anonymous processor the result's ManageUser equals its manage code.
            Assert.Equal("INV-1", result.DoxisafeRetrieveCode);
            Assert.Equal(result.DoxisafeManageCode, result.ManageUser);
            Assert.Equal(new[] { "Rechnung ä.pdf", "note.txt" }, result.FileIDs.Select(f => f.Key));
            Assert.All(result.FileIDs, f => Assert.Matches("^F[0-9]+$", f.Value));
            // Progress must report at least three steps with sent counts that never decrease,
            // ending with sent equal to total. The total must exceed 10000, the size of the first
            // file alone.
            Assert.True(progress.Count >= 3);
            Assert.Equal(progress.Select(p => p[0]).OrderBy(s => s), progress.Select(p => p[0]));
            Assert.True(progress.Last()[1] > 10000);
            Assert.Equal(progress.Last()[1], progress.Last()[0]);
            Assert.Equal("Shared documents: Invoices", result.MailSubject);
            // Only the prefix of the expiry line is matched, since the date after it depends on
            // the current time.
            Assert.Contains("with the code INV-1.\nFiles: Rechnung ä.pdf, note.txt\nAvailable until: 20", result.MailBody);
        }

        [Fact]
        public void CreateShare_RejectedUpload_Throws()
        {
            using (var processor = LoggedIn())
            {
                // The first share claims the code TAKEN, so a second share with the same code in
                // the same session must be refused.
                processor.CreateShare(Files("a.txt"), Deposit("First", "TAKEN"));
                var taken = Assert.Throws<DoxiSafeApiException>(() => processor.CreateShare(Files("b.txt"), Deposit("Second", "TAKEN")));
                Assert.Equal("The code TAKEN is in use.", taken.Message);

                // An expiry in the past is refused as well.
                var past = Deposit("Past");
                past.ExpiredDate = DateTime.Now.AddHours(-1);
                Assert.Throws<DoxiSafeApiException>(() => processor.CreateShare(Files("c.txt"), past));
            }
        }

        [Fact]
        public void AddFilesToShare_Overrade_PatchesTitleAndDeleteDate()
        {
            using (var processor = LoggedIn())
            {
                var created = processor.CreateShare(Files("a.txt"), Deposit("Old", "ADD-1"));
                var dated = Deposit("New");
                // A fixed local time lets the test compare DeleteDate with its exact UTC
                // conversion.
                dated.ExpiredDate = new DateTime(2031, 5, 6, 7, 8, 9, DateTimeKind.Local);
                // With the last argument true, the deposit's title and date replace the share's,
                // and the mail lists the old file along with the new one.
                var result = processor.AddFilesToShare(created.Share, Files("b.txt"), dated, true);

                Assert.Equal("Shared documents: New", result.MailSubject);
                Assert.Contains("Files: a.txt, b.txt", result.MailBody);
                ShareInfo info = processor.GetShareByCode("ADD-1");
                Assert.Equal("New", info.Title);
                Assert.Equal(dated.ExpiredDate.ToUniversalTime(), info.DeleteDate);

                // No title: only {"deleteDate": null} is sent, so the title stays.
                var never = new DoxisafeDeposit() { Source = "BrewerUI", ExpiredNever = true };
                // ExpiredNever makes the mail end with "never" and clears DeleteDate on the share.
                result = processor.AddFilesToShare(created.Share, Files("c.txt"), never, true);

                Assert.EndsWith("Files: a.txt, b.txt, c.txt\nAvailable until: never", result.MailBody);
                info = processor.GetShareByCode("ADD-1");
                Assert.Null(info.DeleteDate);
                Assert.Equal("New", info.Title);
            }
        }

        [Fact]
        public void GetShareByCode_WithManageCode_FindsOnlyItsShare()
        {
            DoxisafeResult mine, other;
            // The shares are created with the user's login and then looked up with only the first
            // share's manage code.
            using (var processor = LoggedIn())
            {
                mine = processor.CreateShare(Files("a.txt"), Deposit("Mine", "MINE-1"));
                other = processor.CreateShare(Files("b.txt"), Deposit("Other", "OTHER-1"));
            }

            using (var processor = new DoxisafeProcessor(address_, mine.DoxisafeManageCode))
            {
                ShareInfo info = processor.GetShareByCode("MINE-1");
                Assert.Equal(mine.Share, info.Id);
                Assert.Equal("Mine", info.Title);
                // DeleteDate comes back in UTC. The one-minute lower bound leaves room for the
                // time between Deposit and this check.
                Assert.InRange(info.DeleteDate.Value, DateTime.UtcNow.AddDays(2).AddMinutes(-1), DateTime.UtcNow.AddDays(2));

                // A manage code reaches only its own share, so looking up the other share's code
                // fails just as a missing code does.
                Assert.Throws<DoxiSafeApiException>(() => processor.GetShareByCode("OTHER-1"));
                var missing = Assert.Throws<DoxiSafeApiException>(() => processor.GetShareByCode("NONE"));
                Assert.Equal("No share has the code NONE.", missing.Message);
            }
        }

        [Fact]
        public void SyncFileInShare_StoresNewVersion()
        {
            using (var processor = LoggedIn())
            {
                var created = processor.CreateShare(Files("report.pdf"), Deposit("Sync"));
                string fileId = created.FileIDs.Single().Value;
                var progress = new List<long[]>();

                bool synced = processor.SyncFileInShare(Files("local.pdf").Single(), created.Share.ToString(), fileId,
                    (sent, total) => progress.Add(new[] { sent, total }), CancellationToken.None);

                Assert.True(synced);
                // The processor keeps the id of the stored version in LastSyncID, which is the
                // file id with V2 appended.
                Assert.Equal(fileId + "V2", processor.LastSyncID);
                // The last callback is (-1, -1) and comes after the step where sent equals total.
                Assert.Equal(new long[] { -1, -1 }, progress.Last());
                Assert.Equal(progress[progress.Count - 2][1], progress[progress.Count - 2][0]);

                // An unknown file id surfaces as a plain Exception whose message is
                // DoxisafeFileNotFoundInServer, not as DoxiSafeApiException, because Assert.Throws
                // matches the exact type.
                var notFound = Assert.Throws<Exception>(() => processor.SyncFileInShare(Files("x.pdf").Single(),
                    created.Share.ToString(), "F999", (sent, total) => { }, CancellationToken.None));
                Assert.Equal("DoxisafeFileNotFoundInServer", notFound.Message);
            }
        }
    }
}
