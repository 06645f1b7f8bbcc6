/*
 * Checks SettingsConnector, SettingsModel, ProfileManager and DependencyHandler against a private
 * copy of the settings.xml found next to the test binaries, so edits and saves leave the shipped
 * file alone. The connector reads and writes values and lock flags, either by slash or colon paths
 * or by section and key. Models wrap a path prefix and read values as bools, numbers and enums.
 * The profile manager lists, copies and renames profiles and copies one into Job. Building a
 * second connector on the same file shows what was written.
 */
using System;
using System.IO;
using System.Linq;
using Alvavex.Brewer.Domain;
using BrewerUI;
using BrewerUI.Utils;
using Xunit;

namespace BrewerUI.Tests
{
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// Path.GetTempFileName creates an empty file, which the constructor overwrites with the
        /// copy. xUnit makes a new instance, and so a new file, for every test.
        /// </summary>
        private readonly string file_ = Path.GetTempFileName();

        public SettingsTests()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml"), file_, true);
        }

        public void Dispose()
        {
            File.Delete(file_);
        }

        [Fact]
        public void StoreWritesValuesAndLocksBackToItsFile()
        {
            SettingsConnector connector = new SettingsConnector(file_);
            // Both a section and key pair and a colon path are stored. setLocked marks Proxy/Port,
            // and save writes all of it to file_, which the second connector reads back.
            connector.setProperty("Proxy", "Port", 3128);
            connector.setProperty("update:response:url", "http://localhost/setup.exe");
            connector.setLocked("Proxy/Port");
            connector.save();

            SettingsConnector reloaded = new SettingsConnector(file_);
            Assert.Equal(3128, reloaded.getPropertyAsNumber("Proxy", "Port"));
            Assert.Equal("http://localhost/setup.exe", reloaded.getProperty("update:response:url"));
            Assert.True(reloaded.isLocked("Proxy/Port"));
            Assert.False(reloaded.isLocked("Proxy/Host"));
            // A value the test never touched survives the save.
            Assert.Equal("Brewer PDF", reloaded.getProperty("ApplicationName"));
        }

        [Fact]
        public void MissingOrMalformedValuesReadAsEmpty()
        {
            SettingsConnector connector = new SettingsConnector(file_);
            // A value that is not a whole number reads as null from getPropertyAsNumber instead of
            // throwing.
            connector.setProperty("Proxy/Port", "80a");
            SettingsModel model = new SettingsModel(connector, "Job/Configuration");

            // A missing key reads as an empty string, as false and, for enums, as zugferd1. A
            // connector on a file that does not exist has no children.
            Assert.Equal("", connector.getProperty("Nothing/Here"));
            Assert.Null(connector.getPropertyAsNumber("Proxy", "Port"));
            Assert.False(model.GetProperty("Nothing").asBool());
            Assert.Equal(InvoiceType.zugferd1, model.GetProperty("Nothing").asEnum<InvoiceType>());
            Assert.Empty(new SettingsConnector(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml")).getChildren("Profiles"));
        }

        [Fact]
        public void ModelReadsEnumsByNameOrNumberAndKeepsLockedValues()
        {
            SettingsModel model = new SettingsModel(new SettingsConnector(file_), "Profiles/secured/Configuration");

            // Enums can be stored by name or by number: the 3 reads back as
            // CompressionProfile.High.
            model.SetProperty("PdfVersion", PdfVersion.PdfA2b);
            model.SetProperty("CompressionProfile", 3);
            Assert.Equal(PdfVersion.PdfA2b, model.GetProperty("PdfVersion").asEnum<PdfVersion>());
            Assert.Equal(CompressionProfile.High, model.GetProperty("CompressionProfile").asEnum<CompressionProfile>());

            // The path suffix .isLocked() asks whether a node is locked. A locked value ignores
            // SetProperty, so it still reads false.
            Assert.True((bool)model.GetPropertyFullPath("Profiles/secured/Configuration/EncryptEnableModifying/.isLocked()"));
            model.SetProperty("EncryptEnableModifying", true);
            Assert.False((bool)model.GetProperty("EncryptEnableModifying"));

            // Locking also works through the model: after SetPropertyLocked the password write is
            // dropped and the empty value remains.
            model.SetPropertyLocked("EncryptUserPassword");
            model.SetProperty("EncryptUserPassword", "secret");
            Assert.Equal("", (string)model.GetProperty("EncryptUserPassword"));
        }

        [Fact]
        public void ProfilesAreListedCopiedAndUsedForTheJob()
        {
            ProfileManager manager = new ProfileManager(new SettingsConnector(file_));
            // Profiles are listed in the order the file stores them.
            Assert.Equal(new[] { "Standard", "Password protected", "FatturaPA invoice" }, manager.Profiles.Select(p => p.Title));

            ProfileData source = manager.Profiles[2];
            // AddProfile copies the source's settings under a new title, ChangeProfile renames the
            // source in place, and UseForJob copies a profile into Job. After dispose the reload
            // shows all three changes.
            ProfileData copy = manager.AddProfile("Copy", "of FatturaPA", source);
            manager.ChangeProfile(source, "Renamed", "");
            manager.UseForJob(copy);
            manager.dispose();

            ProfileManager reloaded = new ProfileManager(new SettingsConnector(file_));
            Assert.Equal(new[] { "Standard", "Password protected", "Renamed", "Copy" }, reloaded.Profiles.Select(p => p.Title));
            SettingsModel job = new SettingsModel(reloaded.Connector, "Job/Configuration");
            // Job/UsedProfile holds the id of the profile in use, and the job carries its copied
            // values, such as the FatturaPA invoice type.
            Assert.Equal(copy.Id, reloaded.Connector.getProperty("Job/UsedProfile"));
            Assert.Equal(InvoiceType.fatturapa, job.GetProperty("InvoiceType").asEnum<InvoiceType>());
            Assert.Equal(@"C:\Users\Public\Documents\Document.pdf", (string)job.GetProperty("DestinationFilename"));
        }

        [Fact]
        public void LockedProfilePropertiesStayLockedInTheJob()
        {
            ProfileManager manager = new ProfileManager(new SettingsConnector(file_));
            // Locked values of the password-protected profile stay locked in Job after UseForJob,
            // so the write of true is dropped.
            manager.UseForJob(manager.Profiles[1]);
            SettingsModel job = new SettingsModel(manager.Connector, "Job/Configuration");

            job.SetProperty("EncryptEnableAssembling", true);
            Assert.False(job.GetProperty("EncryptEnableAssembling").asBool());
            Assert.True(job.GetProperty("EncryptAskForPasswordEnabled").asBool());
        }

        [Fact]
        public void ExecuteRunsTheRegisteredCommandOnly()
        {
            SettingsConnector connector = new SettingsConnector(file_);
            int stopped = 0;
            // A command executed before it is registered, or one with another name, does nothing,
            // so the counter ends at 1.
            connector.execute("stopdownload");
            connector.registerCommand("stopdownload", () => stopped++);
            connector.execute("other");
            connector.execute("stopdownload");
            Assert.Equal(1, stopped);
        }

        [Theory]
        [InlineData(PdfVersion.PdfA1b, PdfVersion.Pdf14)]
        [InlineData(PdfVersion.PdfA3b, PdfVersion.Pdf17)]
        [InlineData(PdfVersion.Pdf15, PdfVersion.Pdf15)]
        public void EncryptionMovesToTheClosestVersionThatAllowsIt(PdfVersion version, PdfVersion best)
        {
            // BestMatch maps a PDF/A version, which does not allow encryption, to the nearest
            // plain PDF version, and maps a plain version to itself.
            Assert.Equal(best, DependencyHandler.BestMatch(version));
        }
    }
}
