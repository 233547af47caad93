using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TaiRox.DBToolsLib;
using Xunit;

namespace FastDatabaseCopy.Tests
{
    /// <summary>
    /// xUnit shares one SqlServerStandIn across this class's tests but builds a new CopyTests for
    /// each test, so every test gets its own source database name and log folder from the fields
    /// below.
    /// </summary>
    public class CopyTests : IClassFixture<SqlServerStandIn>, IDisposable
    {
        /// <summary>
        /// The four audit fields, added to CSCOM and GLAMF; NOAUDIT declares only AUDTUSER and
        /// AUDTORG of them.
        /// </summary>
        private const string AuditColumns = "[AUDTDATE] DECIMAL(9, 0) NOT NULL, [AUDTTIME] DECIMAL(9, 0) NOT NULL, [AUDTUSER] CHAR(8) NOT NULL, [AUDTORG] CHAR(6) NOT NULL";
        private readonly SqlServerStandIn _sql;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "fdc-copy-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// SRC plus six hex digits. Tests name their targets by appending one letter (T, U, X, C,
        /// P), so databases from different tests on the shared server keep apart.
        /// </summary>
        private readonly string _source = "SRC" + Guid.NewGuid().ToString("N").Substring(0, 6);

        public CopyTests(SqlServerStandIn sql)
        {
            _sql = sql;
            Directory.CreateDirectory(_folder);
            _sql.Execute("master", "CREATE DATABASE [" + _source + "]");
            var batches = new List<string>
            {
                "CREATE TABLE [CSCOM] ([ORGID] CHAR(6) NOT NULL, [CONAME] CHAR(60) NOT NULL, " + AuditColumns + ", PRIMARY KEY ([ORGID]))",
                "INSERT INTO [CSCOM] VALUES ('SAMLTD', 'Sample Company Ltd.', 20261214, 10300000, 'ADMIN', 'SAMLTD')",
                "CREATE TABLE [GLAMF] ([ACCTID] CHAR(45) NOT NULL, [FSCSYR] CHAR(4) NOT NULL, " + AuditColumns + ", [AMOUNT] DECIMAL(19, 3) NOT NULL, [QTY] SMALLINT NOT NULL, [CNT] INT NOT NULL, [DESCR] VARCHAR(60) NULL, PRIMARY KEY ([ACCTID], [FSCSYR]))",
                "CREATE TABLE [NOAUDIT] ([CODE] CHAR(6) NOT NULL, [AUDTUSER] CHAR(8) NOT NULL, [AUDTORG] CHAR(6) NOT NULL, PRIMARY KEY ([CODE]))",
                "INSERT INTO [NOAUDIT] VALUES ('A1', 'ADMIN', 'SAMLTD')"
            };
            // Row i gets ACCTID i/2 in four digits, '-', then i%2, so each pair shares an account
            // but differs in FSCSYR (2025 or 2026) and the composite key stays unique. For i = 3
            // the row is '0001-1', '2026', AUDTTIME 1, AMOUNT 112345678901.001, QTY -147, CNT
            // 300000 and DESCR 'Account 3'. Every seventh row (i = 0, 7, ...) has a NULL DESCR.
            // QTY spans -150 to 149 and CNT reaches 29,900,000, both within their column types.
            for (int i = 0; i < 300; i++)
            {
                batches.Add(string.Format("INSERT INTO [GLAMF] VALUES ('{0:D4}-{1}', '{2}', 20261214, {0}, 'ADMIN', 'SAMLTD', {0}12345678901.{1:D3}, {3}, {4}, {5})",
                                          i / 2, i % 2, 2025 + i % 2, i - 150, i * 100000, i % 7 == 0 ? "NULL" : "'Account " + i + "'"));
            }
            _sql.Execute(_source, batches.ToArray());
        }

        public void Dispose()
        {
            // Removes the per-test folder together with any log files a run wrote there.
            Directory.Delete(_folder, true);
        }

        private Form1 FormFor(params Database[] databases)
        {
            // Points the remembered settings file at a name in the fresh, empty folder, where no
            // such file has been written.
            Properties.Settings.Default.LAST_XML_FILE = Path.Combine(_folder, "none.xml");
            var form = new Form1();
            var settings = new Settings { LogFileFolder = _folder, SourceServer = _sql.Server(), TargetServerSameAsSource = true };
            settings.Databases.AddRange(databases);
            // Run calls UnloadForm before copying, so a test that changes _settings after this
            // point calls LoadForm again, as the first and third tests do.
            Private.Set(form, "_settings", settings);
            Private.Set(form, "_licenseData", new License.LicenseData());
            Private.Call(form, "LoadForm");
            return form;
        }

        /// <summary>
        /// Runs the copy as the unattended start does after its licence check.
        /// </summary>
        private string Run(Form1 form)
        {
            Private.Call(form, "UnloadForm");
            Private.Call(form, "FastDatabaseCopy");
            return form.txtLog.Text;
        }

        private List<string> Table(string database, string table, string orderBy)
        {
            return _sql.Rows(database, "SELECT * FROM [" + table + "] ORDER BY " + orderBy);
        }

        [Fact]
        public void RunCopiesTablesKeysAndRowsStampsTheIdAndMailsTheLog()
        {
            // Three rows: target gets the ID newid and exclusive access, unstamped gets no ID, and
            // the disabled row names a target that is never created.
            var target = _source + "T";
            var unstamped = _source + "U";
            _sql.Execute("master", "CREATE DATABASE [" + target + "]", "CREATE DATABASE [" + unstamped + "]");
            // The target already holds EXTRA and a one-column GLAMF. The definitions checked below
            // require it to end up with exactly the source's three tables and columns.
            _sql.Execute(target, "CREATE TABLE [EXTRA] ([X] INT NOT NULL)", "CREATE TABLE [GLAMF] ([ACCTID] CHAR(10) NOT NULL)");

            string log;
            using (var mail = new SmtpTestServer())
            using (var form = FormFor(new Database { SourceDatabaseName = _source, TargetDatabaseName = target, DatabaseID = "newid", RequireExclusiveAccess = true },
                                      new Database { SourceDatabaseName = _source, TargetDatabaseName = unstamped },
                                      new Database { SourceDatabaseName = _source, TargetDatabaseName = _source + "OFF", Enabled = false }))
            {
                var settings = Private.Get<Settings>(form, "_settings");
                settings.JobName = "Nightly";
                // The subject's [JOB] and [STATUS] placeholders must come out as 'Nightly Success'
                // in the mail.
                settings.Email = new EmailSettings { Notification = true, ServerName = "127.0.0.1", ServerPort = mail.Port, From = "copy@example.test", To = "ops@example.test", Subject = "[JOB] [STATUS]" };
                // Loaded again so the job name and mail settings reach the form before Run unloads
                // it.
                Private.Call(form, "LoadForm");

                log = Run(form);

                var message = Assert.Single(mail.Messages);
                Assert.Contains("Subject: Nightly Success", message.Data);
                Assert.Contains(string.Format(Properties.Resources.MSG_SUCCEEDED, "Creating tables"), message.Data);
                var logFile = Assert.Single(Directory.GetFiles(_folder, "*.log"));
                // The run must leave exactly one .log file, and the mail's base64 attachment of
                // that name must decode to the file's text.
                Assert.Equal(File.ReadAllText(logFile), message.Attachment(Path.GetFileName(logFile)));
            }

            Assert.DoesNotContain(Properties.Resources.STATUS_FAIL + ":", log);
            Assert.Contains("100% complete.", log);
            using (var source = _sql.Open(_source))
            using (var copy = _sql.Open(target))
            {
                var expected = Datadict.GetTableDefinitions(source);
                var actual = Datadict.GetTableDefinitions(copy);
                Assert.Equal(new[] { "CSCOM", "GLAMF", "NOAUDIT" }, actual.Select(t => t.tableName));
                // Each field is flattened to one string of table, name, type, length, precision,
                // scale, nullability and key flag, so a change in any of these or in field order
                // fails.
                Assert.Equal(expected.SelectMany(t => t.fields.Select(f => t.tableName + f.fieldName + f.dataType + f.length + f.precision + f.scale + f.nullable + f.primaryKey)),
                             actual.SelectMany(t => t.fields.Select(f => t.tableName + f.fieldName + f.dataType + f.length + f.precision + f.scale + f.nullable + f.primaryKey)));
            }

            // Every AUDTORG of a table with audit fields, and CSCOM's ORGID, hold the new ID.
            Assert.Equal(Table(_source, "GLAMF", "[ACCTID], [FSCSYR]").Select(r => r.Replace("|SAMLTD|", "|NEWID |")), Table(target, "GLAMF", "[ACCTID], [FSCSYR]"));
            Assert.Equal(300, Table(target, "GLAMF", "[ACCTID]").Count);
            // 'newid' lands as NEWID padded to CHAR(6) in both ORGID and AUDTORG. CONAME is padded
            // to 60 and AUDTUSER to 8.
            Assert.Equal("NEWID |" + "Sample Company Ltd.".PadRight(60) + "|20261214|10300000|ADMIN   |NEWID ", Assert.Single(Table(target, "CSCOM", "[ORGID]")));
            // NOAUDIT has AUDTORG but not the full set of audit fields, and it is expected to copy
            // unchanged.
            Assert.Equal(Table(_source, "NOAUDIT", "[CODE]"), Table(target, "NOAUDIT", "[CODE]"));
            // A blank ID stamps nothing, and a row that is not enabled is passed over.
            Assert.Equal(Table(_source, "GLAMF", "[ACCTID], [FSCSYR]"), Table(unstamped, "GLAMF", "[ACCTID], [FSCSYR]"));
            Assert.Equal(Table(_source, "CSCOM", "[ORGID]"), Table(unstamped, "CSCOM", "[ORGID]"));
            Assert.DoesNotContain(":" + _source + "OFF", log);
        }

        [Fact]
        public void ExclusiveAccessRefusesASourceOrTargetInUseAndTheRunFails()
        {
            var target = _source + "X";
            _sql.Execute("master", "CREATE DATABASE [" + target + "]");
            _sql.Execute(target, "CREATE TABLE [KEEP] ([X] INT NOT NULL)");
            var failed = string.Format(Properties.Resources.MSG_FAILED, Application.ProductName);

            // The first pass holds the source open, the second the target.
            foreach (var inUse in new[] { _source, target })
            {
                // This connection stays open for the whole run, which is what makes the database
                // count as in use.
                using (_sql.Open(inUse))
                using (var form = FormFor(new Database { SourceDatabaseName = _source, TargetDatabaseName = target, RequireExclusiveAccess = true }))
                {
                    var log = Run(form);
                    Assert.Contains("Cannot copy the database. The " + (inUse == target ? "target" : "source") + " database " + inUse + " is in use.", log);
                    Assert.Contains(failed, log);
                }
            }
            // After both refused runs the target still holds only KEEP, so the refusal comes
            // before any table is dropped or created.
            Assert.Equal(new[] { "KEEP" }, _sql.Rows(target, "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES"));
        }

        [Fact]
        public void CancelStopsBetweenTables()
        {
            var target = _source + "C";
            _sql.Execute("master", "CREATE DATABASE [" + target + "]");

            using (var form = FormFor(new Database { SourceDatabaseName = _source, TargetDatabaseName = target }))
            using (var cancel = new Timer { Interval = 1 })
            {
                // Detail level makes the log carry the per-table started lines that the timer
                // waits for.
                Private.Get<Settings>(form, "_settings").Loglevel = Logging.LogLevel.Detail;
                Private.Call(form, "LoadForm");
                // Cancel is pressed while the first table is being copied.
                cancel.Tick += (s, e) =>
                {
                    // Cancel is clicked only once the CSCOM copy is logged as started. The timer
                    // is stopped first, so the click happens just once.
                    if (!form.txtLog.Text.Contains(string.Format(Properties.Resources.MSG_STARTED, "Copying data for CSCOM"))) return;
                    cancel.Stop();
                    Private.Call(form, "btnCancel_Click", null, EventArgs.Empty);
                };
                // This is the Windows Forms timer: Tick runs on the form's thread, so it fires
                // only while the copy lets that thread process messages.
                cancel.Start();

                var log = Run(form);

                Assert.Contains(string.Format(Properties.Resources.MSG_CANCELED_BY_USER, Application.ProductName), log);
            }
            // CSCOM has its single row and GLAMF none: the table in progress was finished and the
            // next was not started.
            Assert.Single(Table(target, "CSCOM", "[ORGID]"));
            Assert.Empty(Table(target, "GLAMF", "[ACCTID]"));
        }

        [Fact]
        public void ServerSignOnTestSaysWhetherTheLoginIsAccepted()
        {
            // No databases are needed; the two OK results answer the message boxes raised by the
            // two clicks.
            using (var form = FormFor())
            using (var dialogs = new Dialogs(DialogResult.OK, DialogResult.OK))
            {
                Private.Get<ComboBox>(form, "cbSourceServerName").Text = _sql.Name;
                Private.Call(form, "btnSourceServerSignOnTest_Click", null, EventArgs.Empty);
                Private.Get<TextBox>(form, "txtSourcePassword").Text = "wrong";
                Private.Call(form, "btnSourceServerSignOnTest_Click", null, EventArgs.Empty);

                Assert.Equal(2, dialogs.Texts.Count);
                Assert.StartsWith(string.Format(Properties.Resources.MSG_SUCCEEDED, form.btnSourceServerSignOnTest.Text), dialogs.Texts[0]);
                Assert.StartsWith(string.Format(Properties.Resources.MSG_FAILED, form.btnSourceServerSignOnTest.Text), dialogs.Texts[1]);
                Assert.Contains("Login failed for user 'sa'.", form.txtLog.Text);
            }
        }

        [Fact]
        public void DatabaseSignOnTestFillsTheCompanyNameOfAccpacDatabasesOnly()
        {
            var plain = _source + "P";
            _sql.Execute("master", "CREATE DATABASE [" + plain + "]");
            // The first row's source has CSCOM; the second row's source is the new empty database,
            // which has no company table.
            using (var form = FormFor(new Database { SourceDatabaseName = _source, TargetDatabaseName = plain }, new Database { SourceDatabaseName = plain, TargetDatabaseName = _source }))
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                Private.Call(form, "btnDatabaseSignonTest_Click", null, EventArgs.Empty);

                var grid = Private.Get<DataGridView>(form, "dgDatabases");
                // CONAME is CHAR(60), so the padded value is trimmed before comparing.
                Assert.Equal("Sample Company Ltd.", grid.Rows[0].Cells["companyName"].FormattedValue.ToString().Trim());
                Assert.Equal(string.Empty, grid.Rows[1].Cells["companyName"].FormattedValue);
                Assert.Contains(string.Format(Properties.Resources.MSG_NOT_ACCPAC_DATABASE, plain), form.txtLog.Text);
                // A single success dialog covers both rows, even though the second source was
                // reported as not an Accpac database.
                Assert.Equal(string.Format(Properties.Resources.MSG_SUCCEEDED, form.btnDatabaseSignonTest.Text), Assert.Single(dialogs.Texts));
            }
        }
    }
}
