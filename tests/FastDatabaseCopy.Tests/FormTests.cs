/*
 * Exercises the main window, Form1, by reaching its non-public fields and methods through
 * Private.Set, Get and Call, while a Dialogs scope collects in Texts the messages shown and
 * answers each with the result it was given. The constructor gives every test instance its own
 * temp folder and points LAST_XML_FILE into it, and Dispose deletes that folder. The usual path is
 * to put a Settings into _settings, then LoadForm copies it into the controls, SaveSettings writes
 * the file named in txtSettingsFile, and ReadSettings reads that file back. One test starts the
 * built executable as a separate process to check the run that has no window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace FastDatabaseCopy.Tests
{
    public class FormTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each test instance works in a
        /// folder of its own.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "fdc-form-" + Guid.NewGuid().ToString("N"));

        public FormTests()
        {
            Directory.CreateDirectory(_folder);
            // The form saves and reopens this last-used file, so it falls inside the folder that
            // Dispose removes.
            Properties.Settings.Default.LAST_XML_FILE = Path.Combine(_folder, "settings.xml");
        }

        public void Dispose()
        {
            // Passing true deletes the folder recursively, taking every settings file the test
            // wrote with it.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Sets values away from the defaults in each area the tests read back: a separate target
        /// server with its own login, Detail logging, one database that needs exclusive access, and
        /// mail notification.
        /// </summary>
        private static Settings SampleSettings()
        {
            var settings = new Settings { JobName = "Nightly", LogFileFolder = Path.GetTempPath(), Loglevel = Logging.LogLevel.Detail, TargetServerSameAsSource = false, Delay = 2 };
            settings.SourceServer = new ServerSettings { Name = "SRCSRV", LoginId = "sa", ClearPassword = "s3cret" };
            settings.TargetServer = new ServerSettings { Name = "TGTSRV", LoginId = "copier", ClearPassword = "t4rget" };
            // DatabaseID is given in lower case on purpose, because the read-back test expects
            // "SAMTST", which shows the setter upper-cases it.
            settings.Databases.Add(new Database { SourceDatabaseName = "SAMLTD", TargetDatabaseName = "SAMTEST", DatabaseID = "samtst", RequireExclusiveAccess = true });
            settings.Email.Notification = true;
            settings.Email.To = "ops@example.com";
            return settings;
        }

        [Fact]
        public void StartLoadsTheSettingsIntoTheControls()
        {
            using (var form = new Form1())
            {
                Assert.NotNull(form.Icon);
                // _settings is replaced after the constructor has run, so LoadForm shows the
                // sample values rather than anything loaded at startup.
                Private.Set(form, "_settings", SampleSettings());
                Private.Call(form, "LoadForm");

                Assert.Equal("Nightly", form.txtTaskName.Text);
                // Controls that the test cannot reach directly are read through Private.Get, while
                // public ones such as txtTaskName are read as they are.
                Assert.Equal("TGTSRV", Private.Get<ComboBox>(form, "cbTargetServerName").Text);
                Assert.Equal("t4rget", Private.Get<TextBox>(form, "txtTargetPassword").Text);
                // The LogLevel.Detail enum value appears in the combo as its name.
                Assert.Equal("Detail", form.cboLogLevel.Text);
                Assert.True(form.chkSendMailTo.Checked);
                var grid = Private.Get<DataGridView>(form, "dgDatabases");
                // FormattedValue is the text the cell shows, so this also checks that the grid is
                // bound to the Databases list.
                Assert.Equal("SAMTEST", grid.Rows[0].Cells["targetDatabaseName"].FormattedValue);
            }
        }

        [Fact]
        public void SavedSettingsReadBackTheSame()
        {
            ProgramSettings.Use();
            using (var form = new Form1())
            {
                form.txtSettingsFile.Text = Path.Combine(_folder, "saved.xml");
                Private.Set(form, "_settings", SampleSettings());
                Private.Call(form, "SaveSettings");
                // Besides writing the file, SaveSettings records its path as LAST_XML_FILE, and
                // the next start depends on that.
                Assert.Equal(form.txtSettingsFile.Text, Properties.Settings.Default.LAST_XML_FILE);

                var read = (Settings)Private.Call(form, "ReadSettings");

                // A freshly read file counts as unchanged, so closing the window at once would not
                // ask to save.
                Assert.False(read.Changed);
                Assert.Equal("Nightly", read.JobName);
                // The target password survives the write and the read and comes back in
                // ClearPassword.
                Assert.Equal("t4rget", read.TargetServer.ClearPassword);
                Assert.Equal(Logging.LogLevel.Detail, read.Loglevel);
                Assert.Equal("SAMTST", read.Databases[0].DatabaseID);
                Assert.True(read.Databases[0].RequireExclusiveAccess);
                Assert.Equal("ops@example.com", read.Email.To);
            }

            // The next start reopens the last file, and closing after a change offers to save it.
            Properties.Settings.Default.Reload();
            // After the reload the constructor opens saved.xml by itself, which is why _settings
            // already holds the job name before LoadForm runs.
            using (var form = new Form1())
            using (var dialogs = new Dialogs(DialogResult.Yes))
            {
                Assert.Equal("Nightly", Private.Get<Settings>(form, "_settings").JobName);
                Private.Call(form, "LoadForm");
                form.txtTaskName.Text = "Weekly";
                // The handler is called directly as a user close, and the Yes answer to the save
                // prompt makes it write the renamed job.
                Private.Call(form, "Form1_FormClosing", form, new FormClosingEventArgs(CloseReason.UserClosing, false));

                // Exactly one message is shown, the save prompt formatted with the path of the
                // file.
                Assert.Equal(string.Format(Properties.Resources.MSG_SAVE_XML, Path.Combine(_folder, "saved.xml")), Assert.Single(dialogs.Texts));
                Assert.Contains("<JOBNAME>Weekly</JOBNAME>", File.ReadAllText(Path.Combine(_folder, "saved.xml")));

                // A blank number box is said, and the window stays open to mend it.
                form.txtDelay.Text = string.Empty;
                // A fresh args object starts with Cancel false, so a true value afterwards can
                // only come from the handler.
                var closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
                Private.Call(form, "Form1_FormClosing", form, closing);
                Assert.True(closing.Cancel);
                // The blank Delay box adds a second message, taking the count from 1 to 2.
                Assert.Equal(2, dialogs.Texts.Count);
            }
        }

        [Fact]
        public void AFileThatIsNotSettingsGivesDefaults()
        {
            using (var form = new Form1())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // The file's root element is LICENSE and not a settings root, so ReadSettings
                // cannot use it.
                form.txtSettingsFile.Text = Path.Combine(_folder, "other.xml");
                File.WriteAllText(form.txtSettingsFile.Text, "<LICENSE><LICENSEE>x</LICENSEE></LICENSE>");

                // ReadSettings shows one message naming the file and then returns default
                // Settings, with no databases and DEFAULT_TASK_NAME as the job name.
                var read = (Settings)Private.Call(form, "ReadSettings");

                Assert.Empty(read.Databases);
                Assert.Equal(Properties.Settings.Default.DEFAULT_TASK_NAME, read.JobName);
                Assert.Contains(form.txtSettingsFile.Text, Assert.Single(dialogs.Texts));
            }
        }

        [Fact]
        public void UnattendedRunRefusesWithoutAnActivatedLicense()
        {
            var settingsFile = Path.Combine(_folder, "unattended.xml");
            using (var form = new Form1())
            {
                form.txtSettingsFile.Text = settingsFile;
                Private.Set(form, "_settings", SampleSettings());
                // The settings file is saved with a form that is disposed before the process
                // starts.
                Private.Call(form, "SaveSettings");
            }
            var eventLog = Path.Combine(_folder, "eventlog");
            // Each path is wrapped in quotes so that spaces survive, and the settings file is the
            // only argument. UseShellExecute must be false for the EnvironmentVariables set below
            // to reach the child process.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FastDatabaseCopy.exe") + "\" \"" + settingsFile + "\"") { UseShellExecute = false };
            // The local: event log type makes Mono's EventLog write its entries as files under
            // this folder, where the test can read them.
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + eventLog;

            using (var process = Process.Start(start))
            {
                // The wait is capped at 60 s, so a hung run fails the assertion instead of
                // blocking the suite.
                Assert.True(process.WaitForExit(60000));
                Assert.Equal((int)Logging.ExitCodes.Fail, process.ExitCode);
            }
            // Every file at any depth under the event log folder is joined, so the check does not
            // depend on which file holds the entry.
            var logged = string.Join("\n", Array.ConvertAll(Directory.GetFiles(eventLog, "*", SearchOption.AllDirectories), File.ReadAllText));
            Assert.Contains(string.Format(Properties.Resources.ERROR_LICENSE_INVALID, "Fast Database Copy"), logged);
        }

        [Fact]
        public void SavedLicenseReadsBack()
        {
            using (var form = new Form1())
            {
                // The test starts from what ReadLicense returns, so fields that are not set here
                // keep the values that were read.
                var licenseData = (License.LicenseData)Private.Call(form, "ReadLicense");
                licenseData.Licensee = "Northwind Traders";
                licenseData.ClientID = "C1001";
                licenseData.LicenseKey = "ABCDE-FGHIJ";
                Private.Set(form, "_licenseData", licenseData);
                // LicenseFilePath names the form's real license file and not one in the temp
                // folder, so its current text is kept first and put back in finally.
                var path = Private.Get<string>(form, "LicenseFilePath");
                // A null value records that no file existed, which tells finally to delete the
                // file rather than rewrite it.
                var before = File.Exists(path) ? File.ReadAllText(path) : null;
                try
                {
                    Assert.True((bool)Private.Call(form, "SaveLicense"));
                    var read = (License.LicenseData)Private.Call(form, "ReadLicense");

                    Assert.Equal("Northwind Traders", read.Licensee);
                    Assert.Equal("C1001", read.ClientID);
                    Assert.Equal("ABCDE-FGHIJ", read.LicenseKey);
                    // The key is not signed, so it reads back intact but is not activated.
                    Assert.False(read.Activated());
                }
                finally
                {
                    if (before == null) File.Delete(path);
                    else File.WriteAllText(path, before);
                }
            }
        }
    }
}
