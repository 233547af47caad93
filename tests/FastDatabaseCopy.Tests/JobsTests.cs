/*
 * Drives more of Form1's handlers: the grid's header checkbox and row validation, the email reset,
 * the log and scheduler buttons, printing, the Help menu, window bounds and the server drop-down,
 * plus the AboutBox. FormWith points LAST_XML_FILE at a fresh file name that no one creates, so
 * the constructor finds nothing to load. It then swaps in a Settings holding only a log folder and
 * the given databases, and calls LoadForm to fill the controls. PATH and the license file are
 * changed for the whole process, and each test that changes them puts them back in a finally
 * block.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FastDatabaseCopy.Tests
{
    public class JobsTests
    {
        private static Form1 FormWith(params Database[] databases)
        {
            Properties.Settings.Default.LAST_XML_FILE = Path.Combine(Path.GetTempPath(), "fdc-none-" + Guid.NewGuid().ToString("N") + ".xml");
            var form = new Form1();
            // LogFileFolder is set to the temp path, an existing folder, so the log buttons find
            // something to open.
            var settings = new Settings { LogFileFolder = Path.GetTempPath() };
            settings.Databases.AddRange(databases);
            Private.Set(form, "_settings", settings);
            Private.Call(form, "LoadForm");
            return form;
        }

        [Fact]
        public void GridHeaderCheckBoxAndRowValidation()
        {
            // The second row starts disabled, so the header box starts unchecked.
            using (var form = FormWith(new Database { SourceDatabaseName = "SAMLTD", TargetDatabaseName = "SAMTEST" }, new Database { SourceDatabaseName = "SAMINC", TargetDatabaseName = "SAMINC2", Enabled = false }))
            {
                var grid = Private.Get<DataGridView>(form, "dgDatabases");
                var header = Private.Get<CheckBox>(form, "chkAllDBs");
                var enabled = Private.Get<DataGridViewColumn>(form, "enabled").Index;
                Assert.False(header.Checked);

                // Passing true checks the enabled column in every row. UnloadForm then copies the
                // grid back into _settings, so the result can be read from Databases.
                Private.Call(form, "HeaderCheckBoxClick", grid, enabled, header, true);
                Private.Call(form, "UnloadForm");
                Assert.All(Private.Get<Settings>(form, "_settings").Databases, d => Assert.True(d.Enabled));
                // The header's Tag ends up equal to the number of rows checked, two here.
                Assert.Equal(2, header.Tag);

                grid.Rows[1].Cells["targetDatabaseName"].Value = string.Empty;
                using (var dialogs = new Dialogs(DialogResult.OK))
                {
                    // The constructor takes the column index and then the row index, so this
                    // validates row 1, the row just blanked.
                    var e = new DataGridViewCellCancelEventArgs(0, 1);
                    Private.Call(form, "dgDatabases_RowValidating", grid, e);
                    Assert.True(e.Cancel);
                    // The message is the column's header text followed by " cannot be blank.", and
                    // Cancel keeps the focus on the row.
                    Assert.Equal(grid.Columns["targetDatabaseName"].HeaderText + " cannot be blank.", Assert.Single(dialogs.Texts));
                }
            }
        }

        [Fact]
        public void ResetEmailSettingsPutsBackTheDefaults()
        {
            using (var form = FormWith())
            {
                form.txtSmtpServer.Text = "mail.example.test";
                form.txtMailTo.Text = "ops@example.test";
                // The handler ignores its sender and args, so null and Empty are enough.
                Private.Call(form, "btnDefaultEmail_Click", null, EventArgs.Empty);
                Assert.Equal(Properties.Settings.Default.DEFAULT_SMTP_SERVER, form.txtSmtpServer.Text);
                Assert.Equal(Properties.Settings.Default.DEFAULT_MAIL_TO, form.txtMailTo.Text);
            }
        }

        [Fact]
        public void LogFilesAndTaskSchedulerOpenTheirStandInsAndAMissingFolderIsSaid()
        {
            var path = Environment.GetEnvironmentVariable("PATH");
            // Putting stubs/bin first on PATH makes the commands these buttons launch resolve
            // there. PATH is process-wide, so finally restores it.
            Environment.SetEnvironmentVariable("PATH", Repo.Path("stubs", "bin") + Path.PathSeparator + path);
            try
            {
                using (var form = FormWith())
                using (var dialogs = new Dialogs(DialogResult.OK))
                {
                    Private.Call(form, "btnLogFiles_Click", null, EventArgs.Empty);
                    Private.Call(form, "btnStartTaskScheduler_Click", null, EventArgs.Empty);
                    // With an existing log folder, neither button shows a message.
                    Assert.Empty(dialogs.Texts);

                    // The test never creates this folder, so the log button has nothing to open.
                    Private.Get<Settings>(form, "_settings").LogFileFolder = Path.Combine(Path.GetTempPath(), "fdc-missing");
                    Private.Call(form, "btnLogFiles_Click", null, EventArgs.Empty);
                    // Formatting the message with an empty path and trimming it leaves only its
                    // fixed words. EndsWith then matches them whatever path the form puts in
                    // front.
                    Assert.EndsWith(string.Format(Properties.Resources.ERROR_NO_LOG_FILES, string.Empty).Trim(), Assert.Single(dialogs.Texts));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void PrintSendsTheLogToTheDefaultPrinter()
        {
            // .ci/run makes a PDF printer the default; it writes each job to ~/PDF.
            var output = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PDF");
            // The files are counted first, so the new print job shows up as exactly one more.
            var before = Directory.Exists(output) ? Directory.GetFiles(output).Length : 0;
            using (var form = FormWith())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                Private.Call(form, "btnPrint_Click", null, EventArgs.Empty);
                // With an empty log box, only the text up to the first period of
                // ERROR_NOTHING_TO_PRINT is compared.
                Assert.StartsWith(Properties.Resources.ERROR_NOTHING_TO_PRINT.Split('.')[0], Assert.Single(dialogs.Texts));

                // The 120 numbered lines give the second click some text to print.
                form.txtLog.Text = string.Join(Environment.NewLine, Enumerable.Range(1, 120).Select(i => "Log line " + i));
                Private.Call(form, "btnPrint_Click", null, EventArgs.Empty);
            }
            // The loop polls up to 100 times at 100 ms, about 10 s, because the printer writes its
            // file after btnPrint_Click has returned.
            for (int i = 0; i < 100 && (Directory.Exists(output) ? Directory.GetFiles(output).Length : 0) == before; i++) System.Threading.Thread.Sleep(100);
            Assert.Equal(before + 1, Directory.GetFiles(output).Length);
        }

        [Fact]
        public void AboutBoxShowsTheBuildOfThisAssembly()
        {
            using (var about = new AboutBox())
            {
                var build = typeof(Form1).Assembly.GetName().Version.Build;
                // BuildNumber has the form "Build <n> created on yyyy/MM/dd".
                Assert.Equal(string.Format("Build {0} created on {1:yyyy/MM/dd}", build, TaiRox.Helpers.Helper.BuildDate), AboutBox.BuildNumber);
                // The build number counts days from 2000-01-01. For example, build 9132 gives
                // 2025-01-01, because the 25 years in between hold 25×365 + 7 leap days.
                Assert.Equal(new DateTime(2000, 1, 1).AddDays(build), TaiRox.Helpers.Helper.BuildDate.Date);
                Assert.Contains("Fast Database Copy", about.Text);
            }
        }

        [Fact]
        public void HelpMenuShowsAndSavesTheLicenseAndChecksForUpdates()
        {
            using (var form = FormWith())
            {
                var licenseData = (License.LicenseData)Private.Call(form, "ReadLicense");
                Private.Set(form, "_licenseData", licenseData);
                var path = Private.Get<string>(form, "LicenseFilePath");
                var before = File.Exists(path) ? File.ReadAllText(path) : null;
                try
                {
                    // The licensee is typed into the dialog and OK pressed.
                    using (new Dialogs(DialogResult.OK) { Fill = f => { f.Controls.Find("txtLicensee", true)[0].Text = "Northwind Traders"; ((Button)f.Controls.Find("btnOK", true)[0]).PerformClick(); } })
                    {
                        // The Fill action runs on the dialog that the menu item opens, and
                        // pressing OK there makes the handler save the license file, as the next
                        // assertion checks.
                        Private.Call(form, "LicenseInformationToolStripMenuItem_Click", null, EventArgs.Empty);
                    }
                    Assert.Contains("<LICENSEE>Northwind Traders</LICENSEE>", File.ReadAllText(path));
                }
                finally
                {
                    if (before == null) File.Delete(path);
                    else File.WriteAllText(path, before);
                }

                Properties.Settings.Default["URLUpdateFeed"] = new Uri(Repo.Path("stubs", "updates", "feed.xml")).AbsoluteUri;
                using (var dialogs = new Dialogs(DialogResult.OK))
                {
                    Private.Call(form, "checkForProductUpdatesToolStripMenuItem_Click", null, EventArgs.Empty);
                    // The local feed's build date is not later than this build, so the one message
                    // reports the latest build.
                    Assert.Contains("This is the latest build.", Assert.Single(dialogs.Texts));
                }

                // The user guide is looked for beside the program that runs, here the test host.
                using (var dialogs = new Dialogs(DialogResult.OK))
                {
                    Private.Call(form, "UserGuideToolStripMenuItem_Click", null, EventArgs.Empty);
                    // The user guide path is PathUserGuide joined to Application.StartupPath. No
                    // file is there, so ERROR_NOT_EXIST is shown with that full path.
                    Assert.Equal(string.Format(Properties.Resources.ERROR_NOT_EXIST, Path.Combine(Application.StartupPath, Properties.Settings.Default.PathUserGuide)), Assert.Single(dialogs.Texts));
                }
            }
        }

        [Fact]
        public void WindowBoundsAreSavedAndRestored()
        {
            ProgramSettings.Use();
            using (var form = FormWith())
            {
                form.Bounds = new Rectangle(30, 40, 850, 670);
                // SaveFormState stores the bounds in the user settings. The reload and the new
                // form then prove that RestoreFormState reads them back from there.
                Private.Call(form, "SaveFormState");
            }
            Properties.Settings.Default.Reload();
            using (var form = FormWith())
            {
                Private.Call(form, "RestoreFormState");
                Assert.Equal(new Size(850, 670), form.Size);
                Assert.Equal(new Point(30, 40), form.Location);
                // The restored window comes back in the Normal state, with the saved size and
                // location.
                Assert.Equal(FormWindowState.Normal, form.WindowState);
            }
        }

        [Fact]
        public void ServerDropDownKeepsTheTypedNameWhereNoServersCanBeListed()
        {
            using (var form = FormWith())
            {
                var combo = Private.Get<ComboBox>(form, "cbSourceServerName");
                combo.Text = "127.0.0.1,1433";
                // Mono does not implement SqlDataSourceEnumerator, so no list comes back.
                Assert.Throws<NotImplementedException>(() => Private.Call(form, "cbSourceServerName_DropDown", null, EventArgs.Empty));
                // The exception leaves the combo as it was: it has no items and still shows the
                // typed text.
                Assert.Empty(combo.Items);
                Assert.Equal("127.0.0.1,1433", combo.Text);
            }
        }
    }
}
