/*
 * Copies SQL Server databases table by table from a source server to a target server. It runs
 * either from the tabbed window or unattended, when a single command-line argument names an XML
 * settings file. Settings are read from XML into a Settings object, copied onto the controls by
 * LoadForm, and copied back by UnloadForm before any run or save. A run goes from FastDatabaseCopy
 * to CopyDatabase for each enabled row and then to CopyData, which drops every target table,
 * recreates the source tables and bulk-copies the rows. All of this is logged through the shared
 * _log, whose Nesting indents the output and whose cancel flags are polled between databases and
 * tables. The form also checks the license, unlocks Chilkat, emails the log with retries and can
 * register a Windows scheduled task that reruns the program with the settings file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using TaiRox.AccpacAPI;
using TaiRox.DBToolsLib;
using TaiRox.Helpers;
using Chilkat;


namespace FastDatabaseCopy
{
    /// <summary>
    /// One form holds both the interactive editor and the unattended run. Most members read or
    /// write _settings or the controls, so UnloadForm must run after the user edits and before
    /// anything relies on _settings.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Names of the SQL Server instances found on the network. It stays null until a server
        /// drop-down is first opened and GetServerNames fills it. Both server combo boxes are
        /// filled from this one list.
        /// </summary>
        private List<string> _serversList;
        /// <summary>
        /// Logger for the current run. FastDatabaseCopy creates it at the start and sets it back to
        /// null in its finally block, which is why btnCancel_Click checks for null.
        /// </summary>
        private Logging _log;
        /// <summary>
        /// Form1_Load sets this in unattended mode so that Form1_Shown skips its interactive
        /// license and loading steps. Form1_Shown also sets it, so its steps run only once.
        /// </summary>
        private bool _bDisplayed;
        /// <summary>
        /// True while HeaderCheckBoxClick is setting every Enabled cell. It stops
        /// dgDatabases_CellValueChanged from also counting each of those changes through
        /// RowCheckBoxClick.
        /// </summary>
        private bool _isHeaderCheckBoxClicked;
        /// <summary>
        /// ReadLicense adds all four product codes to every License.LicenseData it builds,
        /// including the fresh one built when the license file cannot be parsed.
        /// </summary>
        private const string PRODUCT_CODE_FAST_DATABASE_BACKUP = "100009";
        private const string PRODUCT_CODE_SOX_BACKUP_EXPRESS = "100007";
        private const string PRODUCT_CODE_FAST_DATABASE_MANAGEMENT = "100008";
        private const string PRODUCT_CODE_FAST_DBTOOLS = "100019";
        /// <summary>
        /// Number of days ahead passed to Expired in ValidateLicense to decide whether to warn the
        /// user that the license is about to run out.
        /// </summary>
        private const int LICENSE_GRACE_PERIOD = 30;
        /// <summary>
        /// Bit tested in a table definition's flgs field. Tables without this bit are skipped by
        /// SetAuditOrgID.
        /// </summary>
        private const int FLAG_HAVE_AUDIT = 1;
        /// <summary>
        /// Offset added to a table definition's firstAuditFld to find the field that SetAuditOrgID
        /// overwrites with the target database ID.
        /// </summary>
        private const int AUDIT_FIELD_ORGREC = 3;

        /// <summary>
        /// License read at start-up. ValidateLicense and the license dialogs change it in place,
        /// and SaveLicense writes it back to LicenseFilePath.
        /// </summary>
        private License.LicenseData _licenseData;
        /// <summary>
        /// Set by UnlockChilkat, which reads its LastErrorText when unlocking fails.
        /// </summary>
        private Global _chilkatGlobal;

        /// <summary>
        /// Settings being edited and run. ReadSettings or ReadStartupSettings replace the whole
        /// object, and UnloadForm overwrites its fields from the controls.
        /// </summary>
        private Settings _settings;

        /// <summary>
        /// IsKeyNonNumeric writes this on KeyDown and the matching KeyPress handler reads it to
        /// drop the character. The pair relies on KeyDown firing before KeyPress for the same
        /// keystroke.
        /// </summary>
        private bool _nonNumberEntered;
        /// <summary>
        /// EmailToYourCompanyDotCom searches a recipient string for this address. A match blocks
        /// both the run notification and the test email.
        /// </summary>
        private const string YOUR_COMPANY_EMAIL = "emailto@yourcompany.com";

        /// <summary>
        /// Builds the controls and fills the log level list. It then chooses between an unattended
        /// start, when exactly one argument follows the executable, and an interactive start from
        /// the last settings file used.
        /// </summary>
        public Form1()
        {
            InitializeComponent();

            // LoadForm later selects an item by (int)_settings.Loglevel. That index lines up with
            // this list only while the enum values run 0, 1, 2 in the same order as their names.
            cboLogLevel.Items.Clear();

            // Both task buttons are shown or hidden by a culture-invariant text comparison of the
            // OS major version with "6", not by a numeric comparison.
            btnCreateScheduledTask.Visible = String.Compare(Environment.OSVersion.Version.Major.ToString(CultureInfo.InvariantCulture),
                                                            "6",
                                                            StringComparison.InvariantCultureIgnoreCase) >= 0;

            btnStartTaskScheduler.Visible = String.Compare(Environment.OSVersion.Version.Major.ToString(CultureInfo.InvariantCulture),
                                                           "6",
                                                           StringComparison.InvariantCultureIgnoreCase) >= 0;

            // Enum.GetNames returns the names in value order. UnloadForm turns the selected text
            // back into a LogLevel with Enum.Parse.
            foreach (var s in Enum.GetNames(typeof (Logging.LogLevel)))
            {
                cboLogLevel.Items.Add(s);
            }

            // GetCommandLineArgs includes the executable path as its first element, so a length of
            // 2 means exactly one user argument, taken as the settings file for an unattended run.
            if (Environment.GetCommandLineArgs().Length == 2) // settings file name only
            {
                // A missing or unreadable file makes ReadStartupSettings write an event log entry
                // and return null. The process then exits with the Fail code before the form is
                // ever shown.
                _settings = ReadStartupSettings();
                if (_settings == null) Environment.Exit((int) Logging.ExitCodes.Fail);
            }
            else
            {
                // When no settings file has been remembered, this defaults to the configured
                // settings file name inside the user's Documents (Personal) folder.
                txtSettingsFile.Text = string.IsNullOrEmpty(Properties.Settings.Default.LAST_XML_FILE)
                                           ? Helper.AppendPath(new [] { Environment.GetFolderPath(Environment.SpecialFolder.Personal), Properties.Settings.Default.DEFAULT_SETTINGS_XML_FILE })
                                           : Properties.Settings.Default.LAST_XML_FILE;
                // ReadSettings returns a new Settings when the file does not exist, so an
                // interactive start never leaves _settings null.
                _settings = ReadSettings();
            }

            lblSmtpServer.Text = Properties.Resources.MAIL_SERVER_LABEL;
        }

        /// <summary>
        /// Reapplies the saved window state, location and size. A zero width or height, or an empty
        /// state, means nothing has been saved yet. Any exception leaves the designer layout
        /// unchanged.
        /// </summary>
        private void RestoreFormState()
        {
            try
            {
                var p = Properties.Settings.Default.Location;
                var s = Properties.Settings.Default.Size;
                var ws = Properties.Settings.Default.WindowState;

                if ((s.Width == 0) || (s.Height == 0) || string.IsNullOrWhiteSpace(ws)) return;

                // Any saved state other than the Maximized name is treated as Normal. That
                // includes a missing or unexpected value.
                var fws = ws.Equals(FormWindowState.Maximized.ToString()) ? FormWindowState.Maximized : FormWindowState.Normal;

                switch (fws)
                {
                    case FormWindowState.Normal:
                        // The whole saved rectangle must fit inside the primary screen's working
                        // area. For example, X 1500 with width 900 on a 1920-wide area ends at
                        // 2400 > 1920, so the window is placed at (0,0).
                        var isPointOnScreen = !((p.X < 0) ||
                                                (p.Y < 0) ||
                                                (p.X + s.Width > Screen.PrimaryScreen.WorkingArea.Width) ||
                                                (p.Y + s.Height > Screen.PrimaryScreen.WorkingArea.Height));

                        // A saved size larger than the working area is dropped and the designer
                        // size is kept. The position check above still uses the saved size.
                        var isSizeOK = (s.Height <= Screen.PrimaryScreen.WorkingArea.Height) &&
                                       (s.Height > 0) &&
                                       (s.Width <= Screen.PrimaryScreen.WorkingArea.Width) &&
                                       (s.Width > 0);

                        WindowState = FormWindowState.Normal;
                        StartPosition = FormStartPosition.Manual;

                        if (isSizeOK) Size = s;
                        Location = isPointOnScreen ? p : new Point(0, 0);
                        break;

                    case FormWindowState.Maximized:
                        // The location and size are set before the window is maximized, so they
                        // become the bounds the window returns to when it is restored.
                        StartPosition = FormStartPosition.Manual;

                        Location = p;
                        Size = s;

                        WindowState = FormWindowState.Maximized;
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// RestoreBounds is used whenever the window is not Normal, so the saved rectangle is
        /// always the normal-window one. A minimized window is saved with the state Normal.
        /// </summary>
        private void SaveFormState()
        {
            var r = WindowState == FormWindowState.Normal ? DesktopBounds : RestoreBounds;

            Properties.Settings.Default.WindowState = (WindowState == FormWindowState.Maximized ? FormWindowState.Maximized : FormWindowState.Normal).ToString();
            Properties.Settings.Default.Location = r.Location;
            Properties.Settings.Default.Size = r.Size;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Fills the configured subject template by replacing the placeholder tokens named in the
        /// application settings. Both the job token and the task token are replaced with JobName.
        /// Any exit code not listed maps to the failure text.
        /// </summary>
        private string Subject(Logging.ExitCodes exitCode)
        {
            string status;
            switch (exitCode)
            {
                case Logging.ExitCodes.Success:
                    status = Properties.Resources.STATUS_SUCCESS;
                    break;
                case Logging.ExitCodes.Notes:
                    status = Properties.Resources.STATUS_NOTES;
                    break;
                case Logging.ExitCodes.Fail:
                    status = Properties.Resources.STATUS_FAIL;
                    break;
                default:
                    status = Properties.Resources.STATUS_FAIL;
                    break;
            }

            // The replacements are applied one after another. A token that appears in the job name
            // could therefore be replaced again by a later step.
            return _settings.Email.Subject.Replace(Properties.Settings.Default.MAIL_SUBJECT_JOB, _settings.JobName)
                                          .Replace(Properties.Settings.Default.MAIL_SUBJECT_TASK, _settings.JobName)
                                          .Replace(Properties.Settings.Default.MAIL_SUBJECT_DATETIME, DateTime.Now.ToString(Properties.Settings.Default.DATE_FORMAT))
                                          .Replace(Properties.Settings.Default.MAIL_SUBJECT_STATUS, status);
        }

        /// <summary>
        /// Returns an empty string instead of throwing when _settings is null or the property
        /// throws.
        /// </summary>
        private string LogFolder
        {
            get
            {
                try
                {
                    return _settings.LogFileFolder;
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Writes to the on-screen log box and appends to the log file through the same _log. It
        /// may only be called while _log is set, which means during FastDatabaseCopy.
        /// </summary>
        private void LogBoth(string sLine)
        {
            _log.Screen(sLine);
            _log.Append(sLine);
        }

        private void LogBoth(Exception ex)
        {
            _log.Screen(ex);
            _log.Append(ex);
        }

        private void LogBoth(string sLine, EventLogEntryType e)
        {
            _log.Screen(sLine, e);
            _log.Append(sLine, e);
        }

        /// <summary>
        /// True when at least one enabled row has a source name. The target name is checked later,
        /// in the loop, so a run may pass this test and still copy nothing.
        /// </summary>
        private bool AnyDatabasesToCopy()
        {
            foreach (var database in _settings.Databases)
            {
                if (!String.IsNullOrEmpty(database.SourceDatabaseName) && database.Enabled) return true;
            }
            return false;
        }

        /// <summary>
        /// Entry point for fast database copy.
        /// </summary>
        private void FastDatabaseCopy()
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // Each run gets a new logger. It takes its folder, text box, level and email retry
            // delays from _settings, which UnloadForm has just filled.
            _log = new Logging { LogFilePath = LogFolder, TextBox = txtLog, Level = _settings.Loglevel, Delay = _settings.Delay, MaximumDelay = _settings.MaximumDelay };

            // Nesting is saved here so the finally block can restore the indentation, however deep
            // an exception left it.
            int nesting = _log.Nesting;
            try
            {
                LogBoth(Application.ProductName + " " + AboutBox.BuildNumber + " " + String.Format(Properties.Resources.LOG_BANNER, Properties.Resources.STARTED, Environment.MachineName));

                LogLicense();
                LogOptions();

                // Returning here still runs the finally block, so the summary line and the email
                // are produced even for an empty run.
                if (!AnyDatabasesToCopy())
                {
                    LogBoth("There are no databases enabled to copy.");
                    return;
                }

                bool firstDatabase = true;
                foreach (var database in _settings.Databases)
                {
                    // Canceled is checked only between databases. A database that has already
                    // started keeps running until CopyData's own cancel checks stop it.
                    if (_log.Canceled) break;

                    if (database.Enabled && !String.IsNullOrEmpty(database.SourceDatabaseName) && !String.IsNullOrEmpty(database.TargetDatabaseName))
                    {
                        // Writes a blank line between databases, but not before the first one.
                        if (!firstDatabase) LogBoth(String.Empty);
                        firstDatabase = false;

                        // CopyDatabase catches and logs its own failures, so one failing database
                        // does not stop the loop.
                        CopyDatabase(database);
                    }
                }
            }
            catch (Exception ex)
            {
                LogBoth(ex);
            }
            finally
            {
                stopwatch.Stop();

                _log.Nesting = nesting;
                // Cancellation is reported after the loop, so the message appears just above the
                // overall status line.
                if (_log.CancelButtonPressed) LogBoth(String.Format(Properties.Resources.MSG_CANCELED_BY_USER, Application.ProductName));

                // _log.Errors selects the failed or succeeded text. The chosen text is a format
                // string that takes the product name.
                string status = _log.Errors ? Properties.Resources.MSG_FAILED : Properties.Resources.MSG_SUCCEEDED;
                status = String.Format(status, Application.ProductName);

                LogBoth(String.Empty);
                LogBoth(status + " " + String.Format(Properties.Resources.MSG_TOTAL_TIME, Helper.ElapsedTime(stopwatch)));

                // Mail is sent only when notification is on, a server name is set and the
                // recipient does not contain YOUR_COMPANY_EMAIL. The log file is the only
                // attachment.
                if (_settings.Email.Notification)
                {
                    if (!string.IsNullOrWhiteSpace(_settings.Email.ServerName))
                    {
                        if (!EmailToYourCompanyDotCom(_settings.Email.To))
                        {
                            // Attachments are cleared first so that a second run in the same
                            // session does not attach the log twice.
                            _settings.Email.Attachments.Clear();
                            _settings.Email.Attachments.Add(_log.LogFileName);

                            int retries = 0;
                            bool succeededInsecure;
                            // Send is retried while BinaryExponentialBackoff returns true, with
                            // retries counting 1, 2, 3 and so on. The first false ends the loop
                            // and puts an error on screen only, not in the log file.
                            while (!_settings.Email.Send(_log, false, out succeededInsecure, Subject(_log.ExitCode)))
                            {
                                retries++;
                                if (!_log.BinaryExponentialBackoff(retries))
                                {
                                    _log.Screen(String.Format(Properties.Resources.ERROR_EMAIL_FAILED, _settings.Email.To), EventLogEntryType.Error);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            LogBoth(_settings.Email.To + " is not a valid email address.", EventLogEntryType.Warning);
                        }
                    }
                    else
                    {
                        LogBoth(String.Format(Properties.Resources.ERROR_CANNOT_BE_BLANK, Properties.Resources.MAIL_SERVER_LABEL), EventLogEntryType.Warning);
                    }
                }

                // With the logger dropped, btnCancel_Click does nothing until the next run.
                _log = null;
            }
        }

        /// <summary>
        /// Opens one connection to each side, optionally locks each database for a single user,
        /// then calls CopyData. The finally block unlocks, closes and clears the pool of every
        /// connection that was opened, target first.
        /// </summary>
        private void CopyDatabase(Database database)
        {
            bool lockedSource = false, lockedTarget = false;


            string sourceConnectionString = BuildConnectionString(_settings.SourceServer, database.SourceDatabaseName);
            // When TargetServerSameAsSource is set, the target connection uses the source server's
            // name and credentials.
            string targetConnectionString = BuildConnectionString(_settings.TargetServerSameAsSource ? _settings.SourceServer : _settings.TargetServer, database.TargetDatabaseName);

            SqlConnection connSource = null, connTarget = null;
            try
            {
                connSource = new SqlConnection(sourceConnectionString);
                connSource.Open();

                // The lock is always attempted. RequireExclusiveAccess only decides whether
                // failing to get it stops this database.
                lockedSource = LockDatabase(connSource);
                if (database.RequireExclusiveAccess && !lockedSource)
                {
                    LogBoth("Cannot copy the database. The source database " + connSource.Database + " is in use.", EventLogEntryType.Error);
                    // Returning here still reaches the finally block, which releases any source
                    // lock taken above.
                    return;
                }

                connTarget = new SqlConnection(targetConnectionString);
                connTarget.Open();

                lockedTarget = LockDatabase(connTarget);
                if (database.RequireExclusiveAccess && !lockedTarget)
                {
                    LogBoth("Cannot copy the database. The target database " + connTarget.Database + " is in use.", EventLogEntryType.Error);
                    return;
                }

                CopyData(connSource, connTarget, database.DatabaseID);
            }
            catch (Exception e)
            {
                // Logs the exception and then each inner exception in turn, outermost first.
                for (var x = e; x != null; x = x.InnerException) LogBoth(x);
            }
            finally
            {
                if (connTarget != null)
                {
                    // The database is set back to MULTI_USER before closing. Otherwise SINGLE_USER
                    // would stay set on the server after this connection ends.
                    if (lockedTarget) UnLockDatabase(connTarget); 
                    connTarget.Close();
                    // ClearPool drops the pooled physical connections for this connection string,
                    // so no pooled session is left on a database that was locked or rebuilt.
                    SqlConnection.ClearPool(connTarget);
                }
                if (connSource != null)
                {
                    if (lockedSource) UnLockDatabase(connSource);
                    connSource.Close();
                    SqlConnection.ClearPool(connSource);
                }
            }
        }

        /// <summary>
        /// Sets the connection's current database to SINGLE_USER WITH NO_WAIT, which fails at once
        /// if other sessions are connected. Any error returns false. Closing brackets in the name
        /// are doubled so it stays inside the [ ] quoting; for example, a]b becomes [a]]b].
        /// </summary>
        private static bool LockDatabase(SqlConnection conn)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "ALTER DATABASE [" + conn.Database.Replace("]", "]]") + "] SET SINGLE_USER WITH NO_WAIT";
            // A 2-second command timeout limits how long the statement can run.
            cmd.CommandTimeout = 2;

            try
            {
                cmd.ExecuteNonQuery();
                return true;
            }
            catch
            {
                // ignored
            }

            return false;
        }

        /// <summary>
        /// Returns the database to MULTI_USER. Errors are swallowed, so the cleanup in CopyDatabase
        /// always goes on to Close.
        /// </summary>
        private static void UnLockDatabase(SqlConnection conn)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "ALTER DATABASE [" + conn.Database.Replace("]", "]]") + "] SET MULTI_USER";
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Raised by SqlBulkCopy every NotifyAfter rows. It logs the running row count one level
        /// deeper, and only at Detail level.
        /// </summary>
        private void OnSqlRowsCopied_Copy(object sender, SqlRowsCopiedEventArgs e)
        {
            if (_log.Level != Logging.LogLevel.Detail) return;

            _log.Nesting++;
            LogBoth(String.Format("{0} rows copied...", e.RowsCopied));
            _log.Nesting--;
        }

        /// <summary>
        /// Streams the rows of a SELECT built from the table definition straight into the shared
        /// SqlBulkCopy. There are no column mappings, so SqlBulkCopy matches columns by position
        /// and the SELECT order must match the table that CreateTables built.
        /// </summary>
        private void CopyTable(SqlConnection connSource, DCTTABLE dctTable, SqlBulkCopy cpy)
        {
            SqlDataReader sdr;

            var cmdSource = connSource.CreateCommand();
            // CommandTimeout 0 means the source query has no time limit, however large the table.
            cmdSource.CommandText = Datadict.BuildSelectSQL(dctTable);
            cmdSource.CommandTimeout = 0;

            sdr = cmdSource.ExecuteReader();

            // The bracket quoting lets table names that contain spaces or reserved words be used.
            cpy.DestinationTableName = "[" + dctTable.tableName + "]";
            cpy.WriteToServer(sdr);

            sdr.Close();
        }

        /// <summary>
        /// After a table is copied, writes the target database ID into the audit field at
        /// firstAuditFld + AUDIT_FIELD_ORGREC. Tables without the audit flag, or a blank ID, leave
        /// the table unchanged.
        /// </summary>
        private static void SetAuditOrgID(SqlConnection conn, DCTTABLE dctTable, string databaseID)
        {
            if ((dctTable.flgs & FLAG_HAVE_AUDIT) == 0) return; // table has no audit fields

            if (string.IsNullOrWhiteSpace(databaseID)) return;

            // The field is taken from the definition's field list by index, so the definition must
            // hold at least that many fields after firstAuditFld.
            var auditOrgIdField = dctTable.fields[dctTable.firstAuditFld + AUDIT_FIELD_ORGREC].fieldName;

            var cmd = conn.CreateCommand();

            cmd.CommandTimeout = 0;
            // The ID is passed as a parameter, while the table and field names are concatenated
            // inside brackets. The != filter skips rows that already hold the ID.
            cmd.CommandText = "UPDATE [" + dctTable.tableName + "] SET [" + auditOrgIdField + "] = @databaseID WHERE [" + auditOrgIdField + "]!=@databaseID";
            cmd.Parameters.AddWithValue("@databaseID", databaseID);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Reads the table definitions from the source, rebuilds the target schema and bulk-copies
        /// each table in definition order, then sets the target database ID. Any exception is
        /// logged and ends this database. The finally block restores Nesting.
        /// </summary>
        private void CopyData(SqlConnection connSource, SqlConnection connTarget, string targetDatabaseID)
        {
            int nesting = _log.Nesting;
            // The definitions are read before the try, so a failure here reaches CopyDatabase's
            // catch, which logs each inner exception.
            var tableDefinitions = Datadict.GetTableDefinitions(connSource);
            try
            {
                var stopwatch = new Stopwatch();
                stopwatch.Start();

                string s = "Copying database " + _settings.SourceServer.Name + ":" + connSource.Database + " to " + (_settings.TargetServerSameAsSource ? _settings.SourceServer : _settings.TargetServer).Name + ":" + connTarget.Database;
                LogBoth(String.Format(Properties.Resources.MSG_STARTED, s));
                _log.Nesting++;

                // Every table in the target is dropped before any table is created. A cancel or an
                // error in either step returns before any rows are copied.
                if (!DropTables(connTarget)) return;

                if (!CreateTables(connTarget, tableDefinitions)) return;

                SqlBulkCopyOptions options;

                // The bulk copy options follow groupTranactionSize.Visible, which LoadForm sets to
                // false. When the group is hidden, each table is copied under a table lock. When
                // it is visible, the default row locking is used with batches sized by
                // TransactionSize.
                if (groupTranactionSize.Visible)
                {
                    options = SqlBulkCopyOptions.Default;
                }
                else
                {
                    options = SqlBulkCopyOptions.TableLock;
                }

                // One SqlBulkCopy on the target connection serves every table; only
                // DestinationTableName and BatchSize change per table. The null transaction means
                // the copy is not part of an external transaction.
                using (var cpy = new SqlBulkCopy(connTarget, options, null))
                {
                    LogBoth(String.Format(Properties.Resources.MSG_STARTED, "Copying data"));
                    _log.Nesting++;

                    // BulkCopyTimeout 0 removes the time limit on each WriteToServer.
                    cpy.BulkCopyTimeout = 0;
                    cpy.SqlRowsCopied += new SqlRowsCopiedEventHandler(OnSqlRowsCopied_Copy);
                    // With NotifyAfter at 1000, OnSqlRowsCopied_Copy fires after every 1000 rows
                    // of each table.
                    cpy.NotifyAfter = 1000;

                    // This is the next percentage to announce at Summary level, in steps of 10.
                    int percentComplete = 10;
                    int tableCounter = 0;

                    foreach (var dctTable in tableDefinitions)
                    {
                        string sCopyData = "Copying data for " + dctTable.tableName;

                        // Cancel is checked only between tables. Returning here skips the ID step
                        // and the success messages, while the finally block still restores
                        // Nesting.
                        if (_log.CancelButtonPressed) return;

                        if (_log.Level == Logging.LogLevel.Detail) LogBoth(String.Format(Properties.Resources.MSG_STARTED, sCopyData));

                        // BatchSize 0 sends each table as a single batch. It is reset for every
                        // table so one table's size never carries over to the next.
                        cpy.BatchSize = 0;

                        if (groupTranactionSize.Visible && _settings.TransactionSize > 0)
                        {
                            // Converts the megabyte setting to bytes and divides by the record
                            // length to get rows per batch. For example, 10 MB with reclen 200
                            // gives 10*1048576/200 = 52428 rows. The long multiplication keeps
                            // large sizes from overflowing int.
                            cpy.BatchSize = (int) ((_settings.TransactionSize*1024L*1024L)/dctTable.reclen);
                        }

                        CopyTable(connSource, dctTable, cpy);
                        SetAuditOrgID(connTarget, dctTable, targetDatabaseID);

                        tableCounter++;

                        // Integer percentage of tables done, and at most one step is logged per
                        // table. With 4 tables, table 1 gives 25 ≥ 10, so 10% is logged and the
                        // target moves to 20. Table 2 gives 50 ≥ 20, so 20% is logged. With few
                        // tables, the logged values trail the real share.
                        if ((_settings.Loglevel == Logging.LogLevel.Summary) && ((tableCounter*100)/tableDefinitions.Count >= percentComplete))
                        {
                            LogBoth(String.Format("{0}% complete.", percentComplete));
                            percentComplete += 10;
                        }

                        if (_log.Level == Logging.LogLevel.Detail) LogBoth(String.Format(Properties.Resources.MSG_SUCCEEDED, sCopyData));
                    }

                    // percentComplete is one step above the last value logged. The closing line is
                    // written only when that is 100 or less, i.e. 100% was not logged yet, e.g. 50
                    // after 4 tables, 100 after 9, or 10 when there were no tables.
                    if ((_settings.Loglevel == Logging.LogLevel.Summary) && (percentComplete <= 100)) LogBoth("100% complete.");
                    _log.Nesting--;
                    LogBoth(String.Format(Properties.Resources.MSG_SUCCEEDED, "Copying data"));
                }

                // Without an ID this step is skipped, just as SetAuditOrgID skipped every table.
                if (!string.IsNullOrWhiteSpace(targetDatabaseID))
                {
                    TaiRox.DBToolsLib.Database.SetDatabaseID(connTarget, targetDatabaseID);
                }

                _log.Nesting--;
                stopwatch.Stop();
                LogBoth(String.Format(Properties.Resources.MSG_SUCCEEDED, s) + " " + String.Format(Properties.Resources.MSG_TOTAL_TIME, Helper.ElapsedTime(stopwatch)));
            }
            catch (Exception e)
            {
                LogBoth(e);
            }
            finally
            {
                _log.Nesting = nesting;
            }
        }

        /// <summary>
        /// Drops every table the target connection currently reports, logging each one only at
        /// Detail level. It returns false on cancel or on the first error, so CopyData stops before
        /// creating any tables.
        /// </summary>
        private bool DropTables(SqlConnection conn)
        {
            int nesting = _log.Nesting;
            try
            {
                var tableNames = Datadict.GetTableNames(conn);

                LogBoth(String.Format(Properties.Resources.MSG_STARTED, "Dropping tables"));
                _log.Nesting++;
                foreach (var table in tableNames)
                {
                    if (_log.CancelButtonPressed) return false;

                    if (_settings.Loglevel == Logging.LogLevel.Detail) LogBoth("Dropping table " + table + "...");
                    Datadict.DropTable(conn, table);
                }
                _log.Nesting--;
                LogBoth(String.Format(Properties.Resources.MSG_SUCCEEDED, "Dropping tables"));
                return true;
            }
            catch (Exception e)
            {
                LogBoth(e);
                return false;
            }
            finally
            {
                _log.Nesting = nesting;
            }
        }

        /// <summary>
        /// Creates each table on the target from the source definitions, in list order. It returns
        /// false on cancel or on the first error.
        /// </summary>
        private bool CreateTables(SqlConnection conn, List<DCTTABLE> tableDefinitions)
        {
            int nesting = _log.Nesting;
            try
            {
                LogBoth(String.Format(Properties.Resources.MSG_STARTED, "Creating tables"));
                _log.Nesting++;
                foreach (var dctTable in tableDefinitions)
                {
                    if (_log.CancelButtonPressed) return false;

                    if (_log.Level == Logging.LogLevel.Detail) LogBoth("Creating table " + dctTable.tableName + "...");
                    Datadict.CreateTable(conn, dctTable);
                }

                _log.Nesting--;
                LogBoth(String.Format(Properties.Resources.MSG_SUCCEEDED, "Creating tables"));

                return true;
            }
            catch (Exception e)
            {
                LogBoth(e);
                return false;
            }
            finally
            {
                _log.Nesting = nesting;
            }
        }

        /// <summary>
        /// Disables all controls at the start of processing.
        /// </summary>
        private void DisableControls()
        {
            // Only the form's direct children are walked. An error from any one control is
            // swallowed so the loop goes on to the rest.
            foreach (Control ctl in Controls)
            {
                try { ctl.Enabled = false; }
                catch (Exception)
                {}
            }

            txtLog.Enabled = true;
            btnProcess.Visible = false;
            btnClose.Visible = false;

            // Cancel takes the Run button's place while Run and Close are hidden.
            btnCancel.Location = btnProcess.Location;
            btnCancel.Enabled = true;
            btnCancel.Visible = true;

            // The copy that follows runs on the UI thread, so DoEvents makes the disabled state
            // paint before it starts.
            Application.DoEvents();
        }

        /// <summary>
        /// Enables all controls after processing.
        /// </summary>
        private void EnableControls()
        {
            // Re-enables every direct child, including the buttons that DisableControls turned
            // off.
            foreach (Control ctl in Controls)
            {
                try { ctl.Enabled = true; }
                catch (Exception)
                {}
            }

            btnCancel.Visible = false;
            btnCancel.Enabled = false;

            btnProcess.Visible = true;
            btnClose.Visible = true;

            // Lets the restored buttons repaint before the click handler returns.
            Application.DoEvents();
        }

        /// <summary>
        /// Asks for confirmation, locks the UI, remembers the settings file, shows the Log tab,
        /// copies the control values into _settings and runs the copy synchronously. EnableControls
        /// runs even if a step throws.
        /// </summary>
        private void btnProcess_Click(object sender, EventArgs e)
        {
            // The default button is the second one (No), so pressing Enter does not start a run
            // that drops target tables.
            if (MessageBox.Show(Properties.Resources.MSG_PROCEED, Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
                != DialogResult.Yes) return; 

            try
            {
                DisableControls();

                Properties.Settings.Default.LAST_XML_FILE = txtSettingsFile.Text;
                Properties.Settings.Default.Save();

                txtLog.Clear();
                TabConfig.SelectTab(tabLog);
                TabConfig.Refresh();
                Application.DoEvents();

                // UnloadForm throws on a numeric box that holds no number. The catch below shows
                // the error, and no copy runs.
                UnloadForm();

                FastDatabaseCopy();
            }
            catch (Exception ex)
            {
                Logging.DisplayException("btnProcess_Click", ex);
            }
            finally
            {
                EnableControls();
            }
        }

        /// <summary>
        /// Copies _settings onto the controls. The databases grid binds to a BindingList over
        /// _settings.Databases, so grid edits land in that list until UnloadForm replaces it.
        /// </summary>
        private void LoadForm()
        {
            txtTaskName.Text = _settings.JobName;
            cbSourceServerName.Text = _settings.SourceServer.Name;
            txtSourceLoginID.Text = _settings.SourceServer.LoginId;
            txtSourcePassword.Text = _settings.SourceServer.ClearPassword;

            chkTargetServerSameAsSource.Checked = _settings.TargetServerSameAsSource;
            cbTargetServerName.Text = _settings.TargetServer.Name;
            txtTargetLoginID.Text = _settings.TargetServer.LoginId;
            txtTargetPassword.Text = _settings.TargetServer.ClearPassword;

            txtTransactionSize.Text = _settings.TransactionSize.ToString();

            txtLogFileFolder.Text = _settings.LogFileFolder;

            dgDatabases.AutoGenerateColumns = false;

            var bindingList = new BindingList<Database>(_settings.Databases) { AllowNew = true, AllowRemove = true };

            dgDatabases.DataSource = bindingList;

            // chkAllDBs.Tag holds the number of enabled rows. The header box is checked only when
            // every row is enabled, and an empty list counts as all enabled (0 == 0).
            chkAllDBs.Tag = 0;
            foreach (var db in _settings.Databases)
            {
                if (db.Enabled) chkAllDBs.Tag = (int)chkAllDBs.Tag + 1;
            }

            chkAllDBs.Checked = ((int)chkAllDBs.Tag == _settings.Databases.Count);

            txtDelay.Text = _settings.Delay.ToString(CultureInfo.InvariantCulture);
            txtMaxDelay.Text = _settings.MaximumDelay.ToString(CultureInfo.InvariantCulture);

            chkSendMailTo.Checked = _settings.Email.Notification;
            txtSmtpServer.Text = _settings.Email.ServerName;
            txtSmtpPort.Text = _settings.Email.ServerPort.ToString(CultureInfo.InvariantCulture);
            chkEnableSSL.Checked = _settings.Email.EnableSsl;
            txtSMTPAccountName.Text = _settings.Email.Account;
            txtSMTPPassword.Text = _settings.Email.ClearPassword;
            txtMailFrom.Text = _settings.Email.From;
            txtMailTo.Text = _settings.Email.To;
            txtMailSubject.Text = _settings.Email.Subject;

            // Called directly because assigning Checked its current value raises no
            // CheckedChanged, so the email group could otherwise keep a stale Enabled state.
            chkSendMailTo_CheckedChanged();
            
            // Casting the enum to an index relies on the list order built in the constructor.
            cboLogLevel.SelectedIndex = (int)_settings.Loglevel;

            // The transaction group is hidden on every load, so the block below always runs and
            // gives the group's space to the log folder row.
            groupTranactionSize.Visible = false;

            if (!groupTranactionSize.Visible)
            {
                // Moves the three log folder controls up by the gap between them and the hidden
                // group: 561 - 348 = 213 pixels at the designer positions. A later LoadForm finds
                // a gap of 0, so the row moves only once.
                int shiftUp = lblLogFileFolder.Top - groupTranactionSize.Top;

                lblLogFileFolder.Top -= shiftUp;
                txtLogFileFolder.Top -= shiftUp;
                btnExportFolder.Top -= shiftUp;
            }
        }

        /// <summary>
        /// Copies the controls back into _settings. Convert.ToInt32 throws on empty or non-numeric
        /// text, so every caller catches the error and stops. The database list is rebuilt from the
        /// grid cells rather than from the bound list.
        /// </summary>
        private void UnloadForm()
        {
            _settings.JobName = txtTaskName.Text;
            _settings.SourceServer.Name = cbSourceServerName.Text;
            _settings.SourceServer.LoginId = txtSourceLoginID.Text;
            _settings.SourceServer.ClearPassword = txtSourcePassword.Text;

            _settings.TargetServerSameAsSource = chkTargetServerSameAsSource.Checked;
            _settings.TargetServer.Name = cbTargetServerName.Text;
            _settings.TargetServer.LoginId = txtTargetLoginID.Text;
            _settings.TargetServer.ClearPassword = txtTargetPassword.Text;

            _settings.TransactionSize = Convert.ToInt32(txtTransactionSize.Text);

            _settings.LogFileFolder = txtLogFileFolder.Text;

            var databases = new List<Database>();

            foreach (DataGridViewRow gridRow in dgDatabases.Rows)
            {
                // The grid's placeholder row for new entries holds no data and is skipped.
                if (gridRow.IsNewRow) continue;

                // Check box cells format as "True" or "False", which Convert.ToBoolean parses.
                // Each rebuilt row starts with Changed cleared.
                var database = new Database
                {
                    SourceDatabaseName = gridRow.Cells[sourceDatabaseName.Index].FormattedValue.ToString(),
                    TargetDatabaseName = gridRow.Cells[targetDatabaseName.Index].FormattedValue.ToString(),
                    CompanyName = gridRow.Cells[companyName.Index].FormattedValue.ToString(),
                    DatabaseID = gridRow.Cells[databaseID.Index].FormattedValue.ToString(),
                    RequireExclusiveAccess = Convert.ToBoolean(gridRow.Cells[requireExclusiveAccess.Index].FormattedValue.ToString()),
                    Enabled = Convert.ToBoolean(gridRow.Cells[enabled.Index].FormattedValue.ToString()),
                    Changed = false
                };

                databases.Add(database);
            }

            // Replacing the list means the grid's BindingList still points at the old list until
            // LoadForm runs again.
            _settings.Databases = databases;

            _settings.Email.Notification = chkSendMailTo.Checked;
            _settings.Email.ServerName = txtSmtpServer.Text;
            _settings.Email.ServerPort = Convert.ToInt32(txtSmtpPort.Text);
            _settings.Email.EnableSsl = chkEnableSSL.Checked;
            _settings.Email.Account = txtSMTPAccountName.Text;
            _settings.Email.ClearPassword = txtSMTPPassword.Text;
            _settings.Email.From = txtMailFrom.Text;
            _settings.Email.To = txtMailTo.Text;
            _settings.Email.Subject = txtMailSubject.Text;

            _settings.Delay = Convert.ToInt32(txtDelay.Text);
            _settings.MaximumDelay = Convert.ToInt32(txtMaxDelay.Text);

            // Parses the selected text back into a LogLevel. With nothing selected, the empty text
            // makes Enum.Parse throw.
            _settings.Loglevel = (Logging.LogLevel)Enum.Parse(typeof(Logging.LogLevel), cboLogLevel.Text);
        }

        /// <summary>
        /// Serializes the whole Settings object over the file named in txtSettingsFile. On success
        /// it clears Changed and remembers the path. Any error is shown in a dialog and the path is
        /// not remembered.
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                using (var sw = new StreamWriter(txtSettingsFile.Text))
                {
                    var serializer = new XmlSerializer(_settings.GetType());
                    serializer.Serialize(sw, _settings);
                    _settings.Changed = false;

                    Properties.Settings.Default.LAST_XML_FILE = txtSettingsFile.Text;
                    Properties.Settings.Default.Save();
                }
            }
            catch (Exception e)
            {
                Logging.DisplayError(String.Format(Properties.Resources.ERROR_SAVE_SETTINGS, txtSettingsFile.Text, e.Message));
            }
        }

        /// <summary>
        /// Copies the controls into _settings first, so a bad number stops the save before the file
        /// dialog opens.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                UnloadForm();
            }
            catch (Exception ex)
            {
                Logging.DisplayException("btnSave_Click", ex);
                return;
            }

            SaveFileDialog1.FileName = txtSettingsFile.Text;
            SaveFileDialog1.Filter = Properties.Resources.XML_FILE_FILTER;
            SaveFileDialog1.DefaultExt = "xml";

            if (SaveFileDialog1.ShowDialog() != DialogResult.OK) return;

            txtSettingsFile.Text = SaveFileDialog1.FileName;
            SaveSettings();
        }

        /// <summary>
        /// Loads the chosen settings file and refills the form. Unsaved edits in the controls are
        /// replaced without a prompt.
        /// </summary>
        private void btnSettingsFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog1.FileName = txtSettingsFile.Text;
            OpenFileDialog1.Filter = Properties.Resources.XML_FILE_FILTER;
            OpenFileDialog1.DefaultExt = "xml";
            OpenFileDialog1.CheckFileExists = true;

            if (OpenFileDialog1.ShowDialog() != DialogResult.OK) return; 

            txtSettingsFile.Text = OpenFileDialog1.FileName;
            _settings = ReadSettings();
            LoadForm();
        }

        /// <summary>
        /// Returns the deserialized settings, or a new Settings when the file is missing. A parse
        /// error shows a message and returns the default object created at the top.
        /// </summary>
        private Settings ReadSettings()
        {
            Settings settings = new Settings();
            if (File.Exists(txtSettingsFile.Text))
            {
                using (StreamReader sr = new StreamReader(txtSettingsFile.Text))
                {
                    try
                    {
                        var x = new XmlSerializer(settings.GetType());
                        settings = x.Deserialize(sr) as Settings ?? new Settings();
                    }
                    catch (Exception)
                    {
                        Logging.DisplayError(String.Format(Properties.Resources.ERROR_READ_SETTINGS, txtSettingsFile.Text, lblSettingsFile.Text));
                    }
                }
                settings.Changed = false;
                return settings;
            }
            return new Settings();
        }

        /// <summary>
        /// Unattended counterpart of ReadSettings. Errors go to the event log instead of a dialog,
        /// and any failure returns null, which makes the constructor exit.
        /// </summary>
        private Settings ReadStartupSettings()
        {
            // Index 1 is the first user argument; the constructor calls this only when there is
            // exactly one.
            var settingsFileName = Environment.GetCommandLineArgs()[1];
            txtSettingsFile.Text = settingsFileName;

            if (File.Exists(settingsFileName))
            {
                using (var sr = new StreamReader(settingsFileName))
                {
                    try
                    {
                        Settings settings = new Settings();
                        var x = new XmlSerializer(settings.GetType());
                        var sets = x.Deserialize(sr) as Settings;
                        if (sets == null)
                        {
                            Logging.WriteToEventLog(String.Format(Properties.Resources.ERROR_READ_SETTINGS, txtSettingsFile.Text, lblSettingsFile.Text), EventLogEntryType.Error);
                        }
                        return sets;
                    }
                    catch (Exception)
                    {
                        Logging.WriteToEventLog(String.Format(Properties.Resources.ERROR_READ_SETTINGS, txtSettingsFile.Text, lblSettingsFile.Text), EventLogEntryType.Error);
                        return null;
                    }
                }
            }
            Logging.WriteToEventLog(String.Format(Properties.Resources.ERROR_READ_SETTINGS, txtSettingsFile.Text, lblSettingsFile.Text), EventLogEntryType.Error);
            return null;
        }

        /// <summary>
        /// The license file lives in the common application data folder named after the company and
        /// product.
        /// </summary>
        private string LicenseFilePath
        {
            get
            {
                var cad = new CommonApplicationData(Application.CompanyName, Application.ProductName);
                return Helper.AppendPath(new [] { cad.ApplicationFolderPath, Properties.Settings.Default.LICENSE_FILE });
            }
        }

        /// <summary>
        /// Builds license data with the four product codes, then fills the licensee, client ID and
        /// key from the XML license file if it exists. A missing file leaves those unset.
        /// </summary>
        private License.LicenseData ReadLicense()
        {
            License.LicenseData licenseData = new License.LicenseData();
            licenseData.AddProductCode(PRODUCT_CODE_FAST_DATABASE_BACKUP);
            licenseData.AddProductCode(PRODUCT_CODE_SOX_BACKUP_EXPRESS);
            licenseData.AddProductCode(PRODUCT_CODE_FAST_DATABASE_MANAGEMENT);
            licenseData.AddProductCode(PRODUCT_CODE_FAST_DBTOOLS);

            if (File.Exists(LicenseFilePath))
            {
                using (StreamReader sr = new StreamReader(LicenseFilePath))
                {
                    LicenseFile licenseFile = new LicenseFile();
                    try
                    {
                        var x = new XmlSerializer(licenseFile.GetType());
                        licenseFile = x.Deserialize(sr) as LicenseFile;
                        if (licenseFile != null)
                        {
                            licenseData.Licensee = licenseFile.Licensee;
                            licenseData.ClientID = licenseFile.ClientID;
                            licenseData.LicenseKey = licenseFile.LicenseKey;
                        }
                    }
                    catch (Exception)
                    {
                        // On a corrupt file, the partly filled data is replaced with a fresh
                        // object holding the same product codes, as if no file existed.
                        licenseData = new License.LicenseData();
                        licenseData.AddProductCode(PRODUCT_CODE_FAST_DATABASE_BACKUP);
                        licenseData.AddProductCode(PRODUCT_CODE_SOX_BACKUP_EXPRESS);
                        licenseData.AddProductCode(PRODUCT_CODE_FAST_DATABASE_MANAGEMENT);
                        licenseData.AddProductCode(PRODUCT_CODE_FAST_DBTOOLS);
                    }
                }
            }
            return licenseData;
        }

        /// <summary>
        /// Writes only the licensee, client ID and key back to LicenseFilePath. Returns false after
        /// showing the error when the file cannot be written.
        /// </summary>
        private bool SaveLicense()
        {
            try
            {
                using (var sw = new StreamWriter(LicenseFilePath))
                {
                    var lf = new LicenseFile();
                    var x = new XmlSerializer(lf.GetType());
                    lf.Licensee = _licenseData.Licensee;
                    lf.ClientID = _licenseData.ClientID;
                    lf.LicenseKey = _licenseData.LicenseKey;
                    x.Serialize(sw, lf);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logging.DisplayError(String.Format(Properties.Resources.ERROR_SAVE_LICENSE, Application.ProductName, e.Message));
            }
            return false;
        }

        /// <summary>
        /// The window geometry is saved once the form has closed, whichever path closed it.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            SaveFormState();
        }

        /// <summary>
        /// Blocks a user close while a run is in progress, which is when Cancel is visible. It then
        /// pulls the controls into _settings and offers to save when Changed is set.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if ((e.CloseReason == CloseReason.UserClosing) && (btnCancel.Visible))
            {
                e.Cancel = true;
                return;
            }

            // A box that doesn't hold a number is said, and the form stays open to mend it.
            try
            {
                UnloadForm();
            }
            catch (Exception ex)
            {
                Logging.DisplayException("Form1_FormClosing", ex);
                e.Cancel = true;
                return;
            }

            // Without changes the form closes quietly. Yes saves, No closes without saving, and
            // Cancel keeps the form open.
            if (!_settings.Changed) return;

            switch (MessageBox.Show(String.Format(Properties.Resources.MSG_SAVE_XML, txtSettingsFile.Text), Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
            {
                case DialogResult.Yes:
                    SaveSettings();
                    break;

                case DialogResult.Cancel:
                    e.Cancel = true;
                    break;
            }
        }

        /// <summary>
        /// Carries user settings over from a previous install once. In unattended mode it then runs
        /// the whole copy from Load and exits without showing the form.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            // The size the designer produced becomes the smallest size the user can shrink the
            // window to.
            MinimumSize = Size;

            if (Properties.Settings.Default.UpgradeRequired)
            {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.UpgradeRequired = false;
                Properties.Settings.Default.Save();
            }

            Text = Application.ProductName;

            // chkAllDBs is moved into the grid's own controls so it can sit over the Enabled
            // column header, where dgDatabases_CellPainting positions it.
            dgDatabases.Controls.Add(chkAllDBs);

            // In unattended mode no dialog can be answered, so each license or Chilkat problem
            // writes to the event log and exits with the Fail code.
            if (!Logging.Interactive)
            {
                _bDisplayed = true;

                _licenseData = ReadLicense();
                if (!_licenseData.Activated())
                {
                    Logging.WriteToEventLog(String.Format(Properties.Resources.ERROR_LICENSE_INVALID, Application.ProductName), EventLogEntryType.Error);
                    Environment.Exit((int) Logging.ExitCodes.Fail);
                }

                if (_licenseData.Expired(0))
                {
                    Logging.WriteToEventLog(String.Format(Properties.Resources.ERROR_LICENSE_EXPIRED, Application.ProductName), EventLogEntryType.Error);
                    Environment.Exit((int) Logging.ExitCodes.Fail);
                }

                if (!UnlockChilkat()) Environment.Exit((int) Logging.ExitCodes.Fail);

                // LoadForm then UnloadForm makes _settings go through the same control round trip
                // as an interactive run, so LogOptions can read the controls.
                LoadForm();
                Enabled = false;
                UnloadForm();

                FastDatabaseCopy();

                Enabled = true;
                Environment.Exit((int)Logging.ExitCodes.Success);
            }
        }

        /// <summary>
        /// Runs once for an interactive start. It restores the window geometry, exits the process
        /// if the license or Chilkat check fails, and then fills the controls.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            if (_bDisplayed) return;
            _bDisplayed = true;

            RestoreFormState();

            if (!ValidateLicense()) Environment.Exit((int)Logging.ExitCodes.Fail);

            if (!UnlockChilkat()) Environment.Exit((int)Logging.ExitCodes.Fail);

            LoadForm();

        }

        /// <summary>
        /// Shows the license dialog repeatedly until the data is activated or the user cancels. It
        /// then deals with an expired license by looping until it is renewed, or with a
        /// soon-to-expire one by prompting once. Each accepted dialog is saved at once, and false
        /// makes the caller exit.
        /// </summary>
        private bool ValidateLicense()
        {
            _licenseData = ReadLicense();
            while (!_licenseData.Activated())
            {
                License license = new License(_licenseData, Properties.Settings.Default.URLLatestFeatures);

                if (license.ShowDialog(Owner) == DialogResult.Cancel) return false;
                // A failed save also ends validation with false, even though the dialog was
                // accepted.
                if (!SaveLicense()) return false;
            }

            if (_licenseData.Expired(0))
            {
                while (_licenseData.Expired(0))
                {
                    if (ExpiredLicensePrompt() != DialogResult.Yes) return false;
                    if (!SaveLicense()) return false;
                }
            }
            else
            {
                int iDaysToExpire;
                // A true result from the grace-period check leads to a prompt that uses
                // iDaysToExpire.
                if (_licenseData.Expired(LICENSE_GRACE_PERIOD, out iDaysToExpire))
                {
                    var r = _licenseData.Expired(0) ? ExpiredLicensePrompt() : ExpiringLicensePrompt(iDaysToExpire);

                    // A No answer keeps the current license. Yes saves whatever the dialog left in
                    // _licenseData.
                    if (r == DialogResult.Yes && !SaveLicense()) return false;

                    // If the license just entered is already expired, the loop insists on a valid
                    // one before going on.
                    if (_licenseData.Expired(0))
                    {
                        while (_licenseData.Expired(0))
                        {
                            if (ExpiredLicensePrompt() != DialogResult.Yes) return false;
                            if (!SaveLicense()) return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns Yes only when the user agrees and then accepts the license dialog. A cancelled
        /// dialog counts as No.
        /// </summary>
        private DialogResult ExpiredLicensePrompt()
        {
            var dr = MessageBox.Show(String.Format("Your license for {0} has expired. Do you want to enter a new license.", Application.ProductName),
                                    Application.ProductName,
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question);

            if (dr == DialogResult.No) return dr;

            License license = new License(_licenseData, Properties.Settings.Default.URLLatestFeatures);

            return (license.ShowDialog(Owner) == DialogResult.Cancel) ? DialogResult.No : DialogResult.Yes;
        }

        /// <summary>
        /// Builds the wording from the days left: 0 gives "today", 1 gives the singular "day", and
        /// any other number the plural. Then it follows the same Yes/No and dialog flow as
        /// ExpiredLicensePrompt.
        /// </summary>
        private DialogResult ExpiringLicensePrompt(int iDaysToExpire)
        {
            string s;
            switch (iDaysToExpire)
            {
                case 0:
                    s = String.Format("Your license for {0} is going to expire today. Do you want to enter a new license.", Application.ProductName);
                    break;
                case 1:
                    s = String.Format("Your license for {0} is going to expire in {1} day. Do you want to enter a new license.", Application.ProductName, iDaysToExpire);
                    break;
                default:
                    s = String.Format("Your license for {0} is going to expire in {1} days. Do you want to enter a new license.", Application.ProductName, iDaysToExpire);
                    break;
            }

            var dr = MessageBox.Show(s, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (dr == DialogResult.No) return dr;

            License license = new License(_licenseData, Properties.Settings.Default.URLLatestFeatures);

            return (license.ShowDialog(Owner) == DialogResult.Cancel) ? DialogResult.No : DialogResult.Yes;
        }

        /// <summary>
        /// Case-insensitive substring search, so the address matches anywhere in a list of
        /// recipients.
        /// </summary>
        private bool EmailToYourCompanyDotCom(string sEmail)
        {
            return (sEmail.IndexOf(YOUR_COMPANY_EMAIL, 0, StringComparison.CurrentCultureIgnoreCase) != -1);
        }

        /// <summary>
        /// Sends a test email built from the current box values without touching _settings. On
        /// failure it offers to open the protocol log file when one exists.
        /// </summary>
        private void btnMailTest_Click(object sender, EventArgs e)
        {
            var log = new Logging {TextBox = txtLog};

            try
            {
                Enabled = false;
                Cursor = Cursors.WaitCursor;

                log.Screen(String.Format(Properties.Resources.MSG_STARTED, btnMailTest.Text));

                // These checks throw so that the catch below reports them in the same way as a
                // send failure.
                if (string.IsNullOrWhiteSpace(txtSmtpServer.Text))
                    throw new Exception(String.Format(Properties.Resources.ERROR_CANNOT_BE_BLANK, Properties.Resources.MAIL_SERVER_LABEL));

                if (EmailToYourCompanyDotCom(txtMailTo.Text))
                    throw new Exception(YOUR_COMPANY_EMAIL + " is not a valid email address.");

                // Convert.ToInt32 on an empty or non-numeric port box throws, and the catch
                // reports it as a failed test.
                EmailSettings emailSettings = new EmailSettings
                    {
                        ServerName = txtSmtpServer.Text,
                        ServerPort = Convert.ToInt32(txtSmtpPort.Text),
                        EnableSsl = chkEnableSSL.Checked,
                        Account = txtSMTPAccountName.Text,
                        ClearPassword = txtSMTPPassword.Text,
                        From = txtMailFrom.Text,
                        To = txtMailTo.Text,
                        Body = String.Format(Properties.Resources.TEST_EMAIL_BODY, Application.ProductName)
                    };

                bool succeededInsecure;
                if (emailSettings.Send(log, true, out succeededInsecure, Application.ProductName))
                {
                    // succeededInsecure means the test only went through with SSL unchecked, and
                    // the message tells the user so.
                    string msg = !succeededInsecure ? String.Format(Properties.Resources.MSG_SUCCEEDED, btnMailTest.Text) :
                                 String.Format("{0} failed with '{1}' checked. However, {0} succeeded with '{1}' unchecked. {2} {3} does not support '{1}' so it should be unchecked.", btnMailTest.Text, chkEnableSSL.Text, lblSmtpServer.Text, txtSmtpServer.Text);

                    log.Screen(msg);
                    Logging.DisplayMessage(msg);
                }
                else
                {
                    string msg = String.Format(Properties.Resources.MSG_FAILED, btnMailTest.Text);
                    log.Screen(msg);
                    msg = btnMailTest.Text + " failed. See Log tab for a failure summary.";

                    // The protocol log is offered only if EmailSettings.EmailLogFile exists. Yes
                    // opens it with the shell's default program.
                    if (!File.Exists(EmailSettings.EmailLogFile))
                        Logging.DisplayError(msg);
                    else
                    {
                        msg += "\r\n\r\nThere is also a communication protocol log that provides technical details of the failure. Do you want to see this log now?";
                        if (MessageBox.Show(msg, Properties.Resources.MSG_TITLE_ERROR, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                            Process.Start(EmailSettings.EmailLogFile);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Screen(ex.Message);
                log.Screen(String.Format(Properties.Resources.MSG_FAILED, btnMailTest.Text));
                Logging.DisplayError(String.Format(Properties.Resources.MSG_FAILED, btnMailTest.Text) + " " + Properties.Resources.MSG_SEE_LOG_TAB);
            }
            finally
            {
                Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        private void txtSmtpPort_KeyDown(object sender, KeyEventArgs e)
        {
            IsKeyNonNumeric(e.KeyCode);
        }

        /// <summary>
        /// Flags every key except top-row digits, keypad digits and Backspace. Delete and the arrow
        /// keys are flagged as well, but they raise no KeyPress, so editing with them still works.
        /// </summary>
        private void IsKeyNonNumeric(Keys keyCode)
        {
            _nonNumberEntered = false;

            // Determine whether the keystroke is a number from the top of the keyboard.
            if (keyCode < Keys.D0 || keyCode > Keys.D9)
            {
                // Determine whether the keystroke is a number from the keypad.
                if (keyCode < Keys.NumPad0 || keyCode > Keys.NumPad9)
                {
                    // Determine whether the keystroke is a backspace.
                    if (keyCode != Keys.Back)
                    {
                        _nonNumberEntered = true;
                    }
                }
            }
        }

        private void txtSmtpPort_KeyPress(object sender, KeyPressEventArgs e)
        {
            // If a non-number was entered, don't allow it to be displayed.
            if (_nonNumberEntered)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Copies the defaults of a new EmailSettings onto the boxes. The subject and the
        /// notification check box are left unchanged.
        /// </summary>
        private void btnDefaultEmail_Click(object sender, EventArgs e)
        {
            var emailSettings = new EmailSettings();

            txtSmtpServer.Text = emailSettings.ServerName;
            txtSmtpPort.Text = emailSettings.ServerPort.ToString(CultureInfo.InvariantCulture);
            chkEnableSSL.Checked = emailSettings.EnableSsl;
            txtSMTPAccountName.Text = emailSettings.Account;
            txtSMTPPassword.Text = emailSettings.ClearPassword;
            txtMailFrom.Text = emailSettings.From;
            txtMailTo.Text = emailSettings.To;
        }

        private void txtDelay_KeyDown(object sender, KeyEventArgs e)
        {
            IsKeyNonNumeric(e.KeyCode);
        }

        private void txtDelay_KeyPress(object sender, KeyPressEventArgs e)
        {
            // If a non-number was entered, don't allow it to be displayed.
            if (_nonNumberEntered)
            {
                e.Handled = true;
            }
        }

        private void txtMaxDelay_KeyDown(object sender, KeyEventArgs e)
        {
            IsKeyNonNumeric(e.KeyCode);
        }

        private void txtMaxDelay_KeyPress(object sender, KeyPressEventArgs e)
        {
            // If a non-number was entered, don't allow it to be displayed.
            if (_nonNumberEntered)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only sets the flag that the run polls. Nothing stops until the run's next cancel check.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (_log != null) _log.Canceled = true;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region  Help menu events

        private void AboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var about = new AboutBox();
            about.ShowDialog();
        }

        private void CloseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            btnClose_Click(sender, e);
        }

        /// <summary>
        /// The dialog edits _licenseData in place, and OK writes it to the license file.
        /// </summary>
        private void LicenseInformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var license = new License(_licenseData, Properties.Settings.Default.URLLatestFeatures);

            if (license.ShowDialog(Owner) == DialogResult.OK) SaveLicense();
        }

        /// <summary>
        /// The user guide path is relative to the executable's folder and is opened with the
        /// shell's default program.
        /// </summary>
        private void UserGuideToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string sUserGuideFileName = Path.Combine(Application.StartupPath, Properties.Settings.Default.PathUserGuide);
            if (File.Exists(sUserGuideFileName))
            {
                Process.Start(sUserGuideFileName);
            }
            else
            {
                Logging.DisplayError(String.Format(Properties.Resources.ERROR_NOT_EXIST, sUserGuideFileName));
            }
        }

        private void TaiRoxSoftwareIncHomePageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start(Properties.Settings.Default.URLTaiRox);
        }
        
        #endregion

        /// <summary>
        /// Reads the grid cells rather than _settings, so it sees edits that have not yet been
        /// unloaded.
        /// </summary>
        private bool AnythingToCheck
        {
            get
            {
                foreach (DataGridViewRow gridRow in dgDatabases.Rows)
                {
                    if (gridRow.IsNewRow) continue;
                    if (Convert.ToBoolean(gridRow.Cells[enabled.Index].FormattedValue.ToString()))
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Reads CONAME from the first row of CSCOM. Any error, or an empty table, gives an empty
        /// string, and the reader is closed either way.
        /// </summary>
        private string GetCompanyName(SqlConnection conn)
        {
            SqlDataReader sdr = null;
            try
            {
                var cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT TOP 1 [CONAME] FROM [CSCOM]";
                cmd.CommandTimeout = 0;
                sdr = cmd.ExecuteReader();
                return (sdr.Read()) ? sdr.GetString(0) : string.Empty;
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                if (sdr != null) sdr.Close();
            }
        }

        /// <summary>
        /// For each enabled row, signs on to the source database and fills in the company name
        /// cell, then signs on to the target database. The target uses the target box credentials
        /// unless the same-server box is checked.
        /// </summary>
        private void btnDatabaseSignonTest_Click(object sender, EventArgs e)
        {
            if (!AnythingToCheck)
            {
                Logging.DisplayError(Properties.Resources.MSG_NO_DATABASES_ENABLED);
                return;
            }

            var log = new Logging {TextBox = txtLog};
            int nesting = log.Nesting;
            Enabled = false;
            Cursor = Cursors.WaitCursor;

            foreach (DataGridViewRow gridRow in dgDatabases.Rows)
            {
                if (gridRow.IsNewRow) continue;
                if (Convert.ToBoolean(gridRow.Cells[enabled.Index].FormattedValue.ToString()))
                {
                    try
                    {
                        // The inner catch records a failure for this row only. The continue moves
                        // to the next row, and the finally resets Nesting either way.
                        try
                        {
                            var sngsSource = new ServerSettings {Name = cbSourceServerName.Text, LoginId = txtSourceLoginID.Text, ClearPassword = txtSourcePassword.Text};
                            string sSourceCompanyName;
                            if (TestLogon(log, sngsSource, gridRow.Cells[sourceDatabaseName.Index].FormattedValue.ToString(), out sSourceCompanyName))
                            {
                                // Only the cell is written here. The name reaches _settings when
                                // UnloadForm reads the cells.
                                gridRow.Cells[companyName.Index].Value = sSourceCompanyName;
                            }
                            log.Screen(String.Empty);

                            // When the same-server box is checked, the source ServerSettings is
                            // reused for the target database sign-on.
                            if (!chkTargetServerSameAsSource.Checked)
                            {
                                sngsSource = new ServerSettings {Name = cbTargetServerName.Text, LoginId = txtTargetLoginID.Text, ClearPassword = txtTargetPassword.Text};
                            }

                            string sTargetCompanyName;
                            TestLogon(log, sngsSource, gridRow.Cells[targetDatabaseName.Index].FormattedValue.ToString(), out sTargetCompanyName);
                            log.Screen(String.Empty);
                        }
                        catch (Exception ex)
                        {
                            log.Nesting++;
                            log.Screen(ex.Message, EventLogEntryType.Error);
                            log.Nesting--;
                        }
                        continue;
                    }
                    catch (Exception ex)
                    {
                        log.Screen("btnSourceSignonTest_Click", ex);
                        continue;
                    }
                    finally
                    {
                        log.Nesting = nesting;
                    }
                }
            }
            Enabled = true;
            Cursor = Cursors.Default;

            if (!log.Errors)
                Logging.DisplayMessage(String.Format(Properties.Resources.MSG_SUCCEEDED, btnDatabaseSignonTest.Text));
            else
                Logging.DisplayError(String.Format(Properties.Resources.MSG_FAILED, btnDatabaseSignonTest.Text) + Properties.Resources.MSG_SEE_LOG_TAB);
        }

        /// <summary>
        /// Opens a connection and asks Datadict whether it is a database the tool recognises.
        /// Success is true only in that case. An unrecognised database is still logged as signed on
        /// but returns false, and an exception returns false.
        /// </summary>
        private bool TestLogon(Logging log, ServerSettings server, string sDatabaseName, out string sCompanyName)
        {
            int nesting = log.Nesting;
            bool success = false;
            sCompanyName = string.Empty;

            try
            {
                log.Screen(String.Format(Properties.Resources.MSG_STARTED, String.Format(Properties.Resources.MSG_SIGNING_ON_TO, sDatabaseName)));

                string msg;
                try
                {
                    SqlConnection conn = new SqlConnection(BuildConnectionString(server, sDatabaseName));
                    conn.Open();
                    if (Datadict.IsAccpacDatabase(conn))
                    {
                        sCompanyName = GetCompanyName(conn);
                        success = true;
                    }
                    else
                    {
                        log.Nesting++;
                        log.Screen(String.Format(Properties.Resources.MSG_NOT_ACCPAC_DATABASE, sDatabaseName));
                        log.Nesting--;
                    }
                    conn.Close();
                    // The pool is cleared so the test leaves no pooled session on the database.
                    SqlConnection.ClearPool(conn);
                    msg = String.Format(Properties.Resources.MSG_SUCCEEDED, String.Format(Properties.Resources.MSG_SIGNING_ON_TO, sDatabaseName));
                }
                catch (Exception ex)
                {
                    log.Nesting++;
                    log.Screen(ex);
                    log.Nesting--;
                    msg = String.Format(Properties.Resources.MSG_FAILED, String.Format(Properties.Resources.MSG_SIGNING_ON_TO, sDatabaseName), EventLogEntryType.Error);
                    success = false;
                }
                log.Screen(msg);
            }
            catch
            {
            }
            finally
            {
                log.Nesting = nesting;
            }
            return success;
        }

        private void btnLogFiles_Click(object sender, EventArgs e)
        {
            string s = LogFolder;
            // Opens the folder in Explorer only if it exists, which also covers an empty
            // LogFolder.
            if (Directory.Exists(s)) Process.Start("explorer.exe", s);
            else Logging.DisplayError(String.Format(Properties.Resources.ERROR_NO_LOG_FILES, Application.ProductName));
        }

        //The PrintPage event is raised for each page to be printed.
        private void PrintTextFileHandler(object sender, PrintPageEventArgs ppeArgs)
        {
            // Called once for each page. It reads on from _readerLog where the previous page
            // stopped, so the reader's position is the only state carried between pages.
            var g = ppeArgs.Graphics;
            int count = 0;
            int leftMargin = ppeArgs.MarginBounds.Left;
            int topMargin = ppeArgs.MarginBounds.Top;
            string line = null;
            
            //Calculate the number of lines per page.
            float linesPerPage = ppeArgs.MarginBounds.Height / txtLog.Font.GetHeight(g);

            // Print each line of the file.
            while (count < linesPerPage && ((line = _readerLog.ReadLine()) != null))
            {
                // Lines are spaced by the font height from the top margin. For example, a 12-pixel
                // font in a 900-pixel margin height gives 75 lines per page.
                float yPos = topMargin + (count * txtLog.Font.GetHeight(g));
                g.DrawString(line, txtLog.Font, Brushes.Black, leftMargin, yPos, new StringFormat());
                count++;
            }

            // line keeps the last value read. It is non-null when the page filled up and null when
            // the text ran out.
            ppeArgs.HasMorePages = (line != null);
        }

        /// <summary>
        /// Set by btnPrint_Click for the length of one Print call and read by PrintTextFileHandler.
        /// </summary>
        private StreamReader _readerLog;
        private void btnPrint_Click(object sender, EventArgs e)
        {
            if (txtLog.Text.Length == 0)
            {
                Logging.DisplayError(String.Format(Properties.Resources.ERROR_NOTHING_TO_PRINT, Application.ProductName));
                return;
            }

            // ASCII encoding turns every non-ASCII character into '?' in the printout.
            _readerLog = new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(txtLog.Text))); 
            var docLog = new PrintDocument();
            docLog.PrintPage += PrintTextFileHandler;
            // Print raises every PrintPage event before it returns, so the reader is closed only
            // after the last page.
            docLog.Print();
            _readerLog?.Close();
        }

        /// <summary>
        /// Writes a grid as a fixed-width text table. Header names come from the column Tag when
        /// set, widths from the longest header or cell, then an underscore rule and one line per
        /// data row follow. Any error stops the output silently.
        /// </summary>
        private void LogGrid(DataGridView dg)
        {
            try
            {
                var s = new string[dg.ColumnCount];
                var w = new int[dg.ColumnCount];
                for (int c = 0; c < dg.ColumnCount; c++)
                {
                    // SetDataGridViewCheckBoxLocation moves the Enabled header text into Tag, so
                    // Tag is read first.
                    if (dg.Columns[c].Tag != null) s[c] = dg.Columns[c].Tag.ToString();
                    else s[c] = dg.Columns[c].HeaderText;
                }

                for (int c = 0; c < dg.ColumnCount; c++)
                {
                    // Each width starts at the header length. For example, a header "Enabled" (7)
                    // with cells "True" and "False" keeps width 7.
                    w[c] = s[c].Length;
                }

                foreach (DataGridViewRow gridRow in dg.Rows)
                {
                    if (gridRow.IsNewRow) continue;
                    for (int c = 0; c < dg.ColumnCount; c++)
                    {
                        if ((gridRow.Cells[c] != null) &&
                            (gridRow.Cells[c].FormattedValue != null) &&
                            (gridRow.Cells[c].FormattedValue.ToString().Length > w[c]))
                        {
                            w[c] = gridRow.Cells[c].FormattedValue.ToString().Length;
                        }
                    }
                }

                string s1 = string.Empty;
                string s2 = string.Empty;
                for (int c = 0; c < dg.ColumnCount; c++)
                {
                    if (c > 0)
                    {
                        s1 += " ";
                        s2 += " ";
                    }
                    s1 += s[c].PadRight(w[c]);
                    s2 += string.Empty.PadRight(w[c], '_');
                }
                LogBoth(s1);
                LogBoth(s2);
                foreach (DataGridViewRow gridRow in dg.Rows)
                {
                    if (gridRow.IsNewRow) continue;
                    string s3 = string.Empty;
                    for (int c = 0; c < dg.ColumnCount; c++)
                    {
                        if (c > 0) s3 += " ";
                        if ((gridRow.Cells[c] != null) &&
                            (gridRow.Cells[c].FormattedValue != null))
                        {
                            s3 += gridRow.Cells[c].FormattedValue.ToString().PadRight(w[c]);
                        }
                        else
                        {
                            s3 += string.Empty.PadRight(w[c]);
                        }
                    }
                    LogBoth(s3);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Writes the job name, both servers' names and login IDs, the transaction size when shown,
        /// and the database grid into the run log. The values come from the controls, which
        /// UnloadForm has just copied into _settings.
        /// </summary>
        private void LogOptions()
        {
            int nesting = _log.Nesting;
            try
            {
                LogBoth(String.Empty);

                LogBoth(lblTaskName.Text + ": " + txtTaskName.Text);

                LogBoth(String.Empty);

                LogBoth(groupSourceDatabaseServerSettings.Text + ":");
                _log.Nesting++;
                LogBoth(lblSourceServer.Text + ": " + cbSourceServerName.Text);
                LogBoth(lblSourcelLoginID.Text + ": " + txtSourceLoginID.Text);
                LogBoth(String.Empty);
                _log.Nesting--;

                LogBoth(groupTargetDatabaseServerSettings.Text + ":");
                _log.Nesting++;
                LogBoth(lblTargetServer.Text + ": " + cbTargetServerName.Text);
                LogBoth(lblTargetlLoginID.Text + ": " + txtTargetLoginID.Text);
                LogBoth(String.Empty);
                _log.Nesting--;

                if (groupTranactionSize.Visible)
                {
                    LogBoth(lblTransactionSize.Text + ": " + txtTransactionSize.Text);
                    LogBoth(String.Empty);
                }

                LogGrid(dgDatabases);

                LogBoth(String.Empty);
            }
            catch
            { }
            finally
            {
                _log.Nesting = nesting;
            }
        }

        private void cbSourceServerName_DropDown(object sender, EventArgs e)
        {
            InitializeServerNameDropDown(cbSourceServerName);
        }

        private void cbTargetServerName_DropDown(object sender, EventArgs e)
        {
            InitializeServerNameDropDown(cbTargetServerName);
        }

        /// <summary>
        /// Enumerates the network's SQL Server instances once per form. A combo box is filled only
        /// while it is empty, so reopening it never adds duplicates.
        /// </summary>
        private void InitializeServerNameDropDown(ComboBox cb)
        {
            if (_serversList == null)
            {
                // DoEvents lets the opening drop-down paint before the blocking enumeration
                // starts.
                Application.DoEvents();
                GetServerNames();
            }

            if (cb.Items.Count != 0) return;

            foreach (var t in _serversList)
            {
                cb.Items.Add(t);
            }
        }

        /// <summary>
        /// Uses SQL Server authentication with the stored login and password. A null databaseName
        /// leaves the server's default database, as in the server sign-on tests.
        /// MultipleActiveResultSets allows more than one open reader on a connection.
        /// </summary>
        private static string BuildConnectionString(ServerSettings server, string databaseName = null)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();

            builder.DataSource = server.Name;
            builder.UserID = server.LoginId;
            builder.Password = server.ClearPassword;

            if (databaseName != null) builder.InitialCatalog = databaseName;

            builder.MultipleActiveResultSets = true;

            return builder.ConnectionString;
        }

        /// <summary>
        /// Names come back as ServerName\InstanceName, or as the bare server name for a default
        /// instance. For example, HOST with instance INST becomes HOST\INST.
        /// </summary>
        private void GetServerNames()
        {
            Cursor.Current = Cursors.WaitCursor;

            DataTable serverTable = SqlDataSourceEnumerator.Instance.GetDataSources();

            Cursor.Current = Cursors.Default;
            _serversList = new List<string>();

            foreach (DataRow row in serverTable.Rows)
            {
                _serversList.Add(!string.IsNullOrEmpty(row["InstanceName"].ToString())
                                     ? string.Format(@"{0}\{1}", row["ServerName"], row["InstanceName"])
                                     : row["ServerName"].ToString());
            }
        }

        /// <summary>
        /// In the new row, the source name must be typed first. Every other cell refuses edits
        /// until the source name is set.
        /// </summary>
        private void dgDatabases_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (!dgDatabases.Rows[e.RowIndex].IsNewRow) return;
            if (e.ColumnIndex == sourceDatabaseName.Index) return;
            if (!CellIsBlank(e.RowIndex, sourceDatabaseName.Index)) return;
            e.Cancel = true;
        }

        /// <summary>
        /// An Enabled cell with no value shows the default of a new Database, so a new row displays
        /// the state it will be created with.
        /// </summary>
        private void dgDatabases_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.ColumnIndex != enabled.Index) return;
            if (e.Value != null) return;
            var database = new Database();
            e.Value = database.Enabled;
        }

        /// <summary>
        /// An empty handler stops the grid from showing its default error dialog on conversion
        /// errors.
        /// </summary>
        private void dgDatabases_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        /// <summary>
        /// Stores the enabled-row count in Tag and checks the header box only when the count
        /// reaches the number of data rows, not counting the new-row placeholder. A count above the
        /// row count leaves Checked as it was.
        /// </summary>
        private static void SetDataGridCheckBox(DataGridView dg, CheckBox checkBox, int boxesChecked)
        {
            checkBox.Tag = boxesChecked;

            int rowCount = dg.RowCount;
            if (rowCount > 0 && dg.Rows[rowCount - 1].IsNewRow) rowCount--;

            if (boxesChecked < rowCount)
            {
                checkBox.Checked = false;
            }
            else if (boxesChecked == rowCount)
            {
                checkBox.Checked = true;
            }
            checkBox.Enabled = dg.RowCount > 0;
        }

        /// <summary>
        /// Adjusts the stored count by one when an Enabled cell changes. It goes up when the cell
        /// became true and the count is below the row count, and otherwise down, but never below
        /// zero.
        /// </summary>
        private static void RowCheckBoxClick(DataGridView dg, int columnIndex, int rowIndex, CheckBox chk, int enabledIndex)
        {
            if (columnIndex != enabledIndex) return;

            var cell = (DataGridViewCheckBoxCell)dg[columnIndex, rowIndex];
            if (cell == null) return;

            int boxesChecked = Convert.ToInt32(chk.Tag);

            int rowCount = dg.RowCount;
            if (rowCount > 0 && dg.Rows[rowCount - 1].IsNewRow) rowCount--;

            if ((bool)cell.Value && (boxesChecked < rowCount))
            {
                boxesChecked++;
            }
            else
            {
                if (boxesChecked > 0) boxesChecked--;
            }
            SetDataGridCheckBox(dg, chk, boxesChecked);
        }

        /// <summary>
        /// Centers the box in the Enabled header cell. A 50x20 header and a 15x14 box give offsets
        /// (50-15)/2+1 = 18 and (20-14)/2+1 = 4. The header text moves into the column Tag once, so
        /// only the box shows and LogGrid still finds the name.
        /// </summary>
        private static void SetDataGridViewCheckBoxLocation(DataGridView dg, int columnIndex, int rowIndex, CheckBox checkBox)
        {
            Rectangle rect = dg.GetCellDisplayRectangle(columnIndex, rowIndex, true);
            Point loc = new Point
                {
                    X = rect.Location.X + (rect.Width - checkBox.Width) / 2 + 1,
                    Y = rect.Location.Y + (rect.Height - checkBox.Height) / 2 + 1
                };
            checkBox.Location = loc;

            if (!String.IsNullOrEmpty(dg.Columns[columnIndex].HeaderText))
            {
                dg.Columns[columnIndex].Tag = dg.Columns[columnIndex].HeaderText;
                dg.Columns[columnIndex].HeaderText = string.Empty;
            }

            checkBox.ForeColor = dg.ColumnHeadersDefaultCellStyle.ForeColor;
            checkBox.BackColor = dg.ColumnHeadersDefaultCellStyle.BackColor;
            checkBox.Enabled = dg.RowCount > 0;
            checkBox.Visible = true;
        }

        /// <summary>
        /// Sets every data row's Enabled cell to the header box state, committing each with
        /// EndEdit. It then resets the count to all rows or to zero.
        /// </summary>
        private void HeaderCheckBoxClick(DataGridView dg, int columnIndex, CheckBox checkBox, bool bChecked)
        {
            _isHeaderCheckBoxClicked = true;

            int count = 0;

            foreach (DataGridViewRow gridRow in dg.Rows)
            {
                if (!gridRow.IsNewRow)
                {
                    ((DataGridViewCheckBoxCell) gridRow.Cells[columnIndex]).Value = bChecked;
                    dg.EndEdit();
                    count++;
                }
            }

            checkBox.Tag = bChecked ? count : 0;

            dg.RefreshEdit();
            _isHeaderCheckBoxClicked = false;
        }

        private void btnExportFolder_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.Description = lblLogFileFolder.Text;
            folderBrowserDialog1.SelectedPath = txtLogFileFolder.Text;
            folderBrowserDialog1.ShowNewFolderButton = true;

            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                txtLogFileFolder.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        /// <summary>
        /// Runs each time the Enabled header paints, so the box follows column resizing and
        /// scrolling.
        /// </summary>
        private void dgDatabases_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if ((e.RowIndex == -1) && (e.ColumnIndex == enabled.Index))
            {
                SetDataGridViewCheckBoxLocation(dgDatabases, e.ColumnIndex, e.RowIndex, chkAllDBs);
            }
        }

        /// <summary>
        /// Changes in the header row (-1) are ignored. Row changes update the count unless a header
        /// click is driving them.
        /// </summary>
        private void dgDatabases_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            if (!_isHeaderCheckBoxClicked)
            {
                RowCheckBoxClick(dgDatabases, e.ColumnIndex, e.RowIndex, chkAllDBs, enabled.Index);
            }
        }

        private void chkAllDBs_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Space) return;
            CheckBox headerCheckBox = (CheckBox)sender;
            HeaderCheckBoxClick(dgDatabases, enabled.Index, chkAllDBs, headerCheckBox.Checked);
        }

        private void chkAllDBs_MouseClick(object sender, MouseEventArgs e)
        {
            CheckBox headerCheckBox = (CheckBox)sender;
            HeaderCheckBoxClick(dgDatabases, enabled.Index, chkAllDBs, headerCheckBox.Checked);
        }

        /// <summary>
        /// Refuses to leave an empty source or target name cell in an existing row. The new row is
        /// exempt so the user can still move out of it.
        /// </summary>
        private void dgDatabases_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (dgDatabases.Rows[e.RowIndex].IsNewRow)
                return;

            if ((e.ColumnIndex != sourceDatabaseName.Index) && (e.ColumnIndex != targetDatabaseName.Index))
                return;

            if ((e.FormattedValue != null) && !string.IsNullOrWhiteSpace(e.FormattedValue.ToString()))
                return;

            DisplayError(dgDatabases.Columns[e.ColumnIndex].HeaderText + " cannot be blank.");
            e.Cancel = true;
        }

        /// <summary>
        /// Commits a check box click at once instead of when the cell loses focus, so
        /// CellValueChanged fires and the bound Database updates straight away.
        /// </summary>
        private void dgDatabases_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (!(dgDatabases.CurrentCell is DataGridViewCheckBoxCell)) return;
            if (!dgDatabases.IsCurrentCellDirty) return;

            dgDatabases.EndEdit();
            BindingContext[dgDatabases.DataSource].EndCurrentEdit();
        }

        /// <summary>
        /// Checks the current token's membership in the built-in Administrators role. Any error
        /// reads as false. Under UAC, an unelevated token is not in the role.
        /// </summary>
        private static bool IsAdministrator
        {
            get
            {
                try
                {
                    bool isAdmin;
                    using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                    {
                        isAdmin = new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                    }
                    return isAdmin;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Requires admin rights, an existing settings file and a task name. It replaces any
        /// same-named task in the root folder after confirmation, then registers a task that runs
        /// this executable with the settings file as its only argument, the form the constructor
        /// treats as an unattended run.
        /// </summary>
        private void CreateTask()
        {
            if (!IsAdministrator)
            {
                Logging.DisplayError("You must have Administrative privileges in order to create Scheduled Task '" + txtTaskName.Text + "'");
                return;
            }

            if (string.IsNullOrEmpty(txtSettingsFile.Text))
            {
                Logging.DisplayError("In order to create a Scheduled Task the '" + lblSettingsFile.Text + "' cannot be blank.");
                return;
            }

            if (!File.Exists(txtSettingsFile.Text))
            {
                Logging.DisplayError("In order to create a Scheduled Task the '" + lblSettingsFile.Text + "' must exist.");
                return;
            }

            if (string.IsNullOrEmpty(txtTaskName.Text))
            {
                Logging.DisplayError("In order to create a Scheduled Task the '" + lblTaskName.Text + "' cannot be blank.");
                return;
            }

            try
            {
                var taskFolder = Microsoft.Win32.TaskScheduler.TaskService.Instance.GetFolder("\\");
                // Task names are compared without regard to case. The first match is deleted and
                // the search stops.
                foreach (var task in taskFolder.GetTasks(null))
                {
                    if (task.Name.Equals(txtTaskName.Text, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (MessageBox.Show("Scheduled Task '" + txtTaskName.Text + "' already exists. Do you want to replace it?", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                        {
                            return;
                        }

                        try
                        {
                            taskFolder.DeleteTask(txtTaskName.Text, true);
                        }
                        catch (Exception)
                        {
                            Logging.DisplayError("Cannot delete Scheduled Task '" + txtTaskName.Text + "' in order to replace it. You may need to run " + Application.ProductName + " as 'Run as administrator in order to create a Scheduled Task.");
                            return;
                        }
                        break;
                    }
                }


                var newTask = Microsoft.Win32.TaskScheduler.TaskService.Instance.NewTask();

                // General
                newTask.RegistrationInfo.Description = Application.ProductName;
                // Records who created the task as domain/user.
                newTask.RegistrationInfo.Author = Environment.UserDomainName + "/" + Environment.UserName;

                // Settings
                newTask.Settings.Enabled = true;
                newTask.Settings.Hidden = false;
                // A 23-hour limit caps each run, and IgnoreNew stops a second trigger from
                // starting while a run is still active.
                newTask.Settings.ExecutionTimeLimit = new TimeSpan(23, 00, 00);
                newTask.Settings.MultipleInstances = Microsoft.Win32.TaskScheduler.TaskInstancesPolicy.IgnoreNew;
                newTask.Settings.DisallowStartIfOnBatteries = true;
                newTask.Settings.AllowHardTerminate = true;
                newTask.Settings.StartWhenAvailable = false;
                newTask.Settings.RunOnlyIfNetworkAvailable = false;
                newTask.Settings.AllowDemandStart = true;
                newTask.Settings.RunOnlyIfIdle = false;
                newTask.Settings.WakeToRun = true;
                newTask.Settings.Priority = ProcessPriorityClass.High;
                newTask.Settings.IdleSettings.StopOnIdleEnd = true;
                newTask.Settings.IdleSettings.RestartOnIdle = false;

                // Triggers
                var trigWeekly = new Microsoft.Win32.TaskScheduler.WeeklyTrigger(Microsoft.Win32.TaskScheduler.DaysOfTheWeek.Sunday, 1)
                    {
                        Enabled = true,
                        StartBoundary = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 22, 00, 00),
                        WeeksInterval = 1,
                        DaysOfWeek = Microsoft.Win32.TaskScheduler.DaysOfTheWeek.AllDays
                    };
                // With all days selected and a one-week interval, the trigger fires every day at
                // 22:00, starting today.
                newTask.Triggers.Add(trigWeekly);

                // Action
                newTask.Actions.Add("\"" + Application.ExecutablePath + "\"", "\"" + txtSettingsFile.Text + "\"", null);

                // Register task
                taskFolder.RegisterTaskDefinition(txtTaskName.Text, newTask);

                // Give the user a chance to complete the Task information using the Task Scheduler
                if (MessageBox.Show("Scheduled Task '" + txtTaskName.Text + "' has been created. You must use Task Scheduler to provide credentials and to complete configuration information. Do you want to start the Task Scheduler now?", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    // Reuses the Task Scheduler button handler, including its own administrator
                    // check.
                    btnStartTaskScheduler_Click(null, null);
                }
            }
            catch (Exception error)
            {
                // Connected tells a failure to reach the task service apart from a rights failure,
                // and a different message is shown for each.
                if (!Microsoft.Win32.TaskScheduler.TaskService.Instance.Connected)
                {
                    Logging.DisplayException("Cannot connect to Scheduled Task Service.", error);
                }
                else
                {
                    Logging.DisplayError("Cannot create Scheduled Task '" + txtTaskName.Text + "'. You may need to run " + Application.ProductName + " as 'Run as administrator' in order to create a Scheduled Task.");
                }
            }
        }

        private void btnCreateScheduledTask_Click(object sender, EventArgs e)
        {
            CreateTask();
        }

        private void btnStartTaskScheduler_Click(object sender, EventArgs e)
        {
            if (!IsAdministrator)
            {
                Logging.DisplayError("You must have Administrative privileges in order to start the Task Scheduler.");
                return;
            }
            // Opens the Task Scheduler console through the shell.
            Process.Start("taskschd.msc", "/s");
        }

        /// <summary>
        /// A null licensee or key is logged as an empty line.
        /// </summary>
        private void LogLicense()
        {
            LogBoth(String.Empty);
            LogBoth(_licenseData.Licensee ?? "");
            LogBoth(_licenseData.FormattedLicenseKey ?? "");
        }

        /// <summary>
        /// This parameterless overload lets LoadForm set the email group's state without raising an
        /// event.
        /// </summary>
        private void chkSendMailTo_CheckedChanged()
        {
            gpbEmail.Enabled = (chkSendMailTo.Checked);
        }

        private void chkSendMailTo_CheckedChanged(object sender, EventArgs e)
        {
            chkSendMailTo_CheckedChanged();
        }

        /// <summary>
        /// Replaces any message that mentions "protected memory", in any case, with a resource
        /// text. All other messages pass through unchanged.
        /// </summary>
        public static string MapMessage(string sMessage)
        {
            if (sMessage.ToLowerInvariant().Contains("protected memory".ToLowerInvariant()))
            {
                return Properties.Resources.MSG_PROTECT_THE_INNOCENT;
            }
            return sMessage;
        }

        /// <summary>
        /// Shows a dialog when interactive and writes an event log entry otherwise, both through
        /// MapMessage. The grid validation handlers in this form call it.
        /// </summary>
        public static void DisplayError(string error)
        {
            if (Logging.Interactive)
                MessageBox.Show(MapMessage(error), Properties.Resources.MSG_TITLE_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
                Logging.WriteToEventLog(MapMessage(error), EventLogEntryType.Error);
        }

        /// <summary>
        /// Opens and closes a connection to the source server without naming a database. The result
        /// goes both to the Log tab and to a message box.
        /// </summary>
        private void btnSourceServerSignOnTest_Click(object sender, EventArgs e)
        {
            var log = new Logging {TextBox = txtLog};

            try
            {
                log.Screen(String.Format(Properties.Resources.MSG_STARTED, btnSourceServerSignOnTest.Text));

                Enabled = false;
                Cursor = Cursors.WaitCursor;

                var server = new ServerSettings { Name = cbSourceServerName.Text, LoginId = txtSourceLoginID.Text, ClearPassword = txtSourcePassword.Text };

                var conn = new SqlConnection(BuildConnectionString(server));

                conn.Open();
                conn.Close();

                log.Screen(String.Format(Properties.Resources.MSG_SUCCEEDED, btnSourceServerSignOnTest.Text));
                Logging.DisplayMessage(String.Format(Properties.Resources.MSG_SUCCEEDED, btnSourceServerSignOnTest.Text));
            }
            catch (Exception err)
            {
                log.Screen(err.Message);
                log.Screen(String.Format(Properties.Resources.MSG_FAILED, btnSourceServerSignOnTest.Text));
                Logging.DisplayError(String.Format(Properties.Resources.MSG_FAILED, btnSourceServerSignOnTest.Text) + " " + Properties.Resources.MSG_SEE_LOG_TAB);
            }
            finally
            {
                Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Uses the target boxes even when the same-server box is checked.
        /// </summary>
        private void btnTargetServerSignOnTest_Click(object sender, EventArgs e)
        {
            var log = new Logging {TextBox = txtLog};

            try
            {
                log.Screen(String.Format(Properties.Resources.MSG_STARTED, btnTargetServerSignOnTest.Text));

                Enabled = false;
                Cursor = Cursors.WaitCursor;

                var server = new ServerSettings { Name = cbTargetServerName.Text, LoginId = txtTargetLoginID.Text, ClearPassword = txtTargetPassword.Text };

                var conn = new SqlConnection(BuildConnectionString(server));

                conn.Open();
                conn.Close();

                log.Screen(String.Format(Properties.Resources.MSG_SUCCEEDED, btnTargetServerSignOnTest.Text));
                Logging.DisplayMessage(String.Format(Properties.Resources.MSG_SUCCEEDED, btnTargetServerSignOnTest.Text));
            }
            catch (Exception err)
            {
                log.Screen(err.Message);
                log.Screen(String.Format(Properties.Resources.MSG_FAILED, btnTargetServerSignOnTest.Text));
                Logging.DisplayError(String.Format(Properties.Resources.MSG_FAILED, btnTargetServerSignOnTest.Text) + " " + Properties.Resources.MSG_SEE_LOG_TAB);
            }
            finally
            {
                Enabled = true;
                Cursor = Cursors.Default;
            }
        }


        /// <summary>
        /// The grid reuses one text box for editing, so its casing and length limit are reset each
        /// time it appears. The ID column gets upper case and at most 6 characters; other columns
        /// get normal case and the task name box's limit. The text is reloaded from the cell so the
        /// casing also applies to the existing value.
        /// </summary>
        private void dgDatabases_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            var textBox = e.Control as TextBox;
            if (textBox == null) return;
            if (dgDatabases.CurrentCell.ColumnIndex == databaseID.Index)
            {
                textBox.CharacterCasing = CharacterCasing.Upper;
                textBox.MaxLength = 6;
                textBox.Text = dgDatabases.CurrentCell.Value != null ? dgDatabases.CurrentCell.Value.ToString().ToUpper() : string.Empty;
                return;
            }
            textBox.CharacterCasing = CharacterCasing.Normal;
            textBox.MaxLength = txtTaskName.MaxLength;
            textBox.Text = dgDatabases.CurrentCell.Value != null ? dgDatabases.CurrentCell.Value.ToString() : string.Empty;
        }

        /// <summary>
        /// Null and empty formatted values both count as blank. Whitespace does not.
        /// </summary>
        private bool CellIsBlank(int iRow, int iColumn)
        {
            return ((dgDatabases.Rows[iRow].Cells[iColumn].FormattedValue == null) ||
                    string.IsNullOrEmpty(dgDatabases.Rows[iRow].Cells[iColumn].FormattedValue.ToString()));
        }

        private void dgDatabases_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            // sometimes a blank row is left at the bottom of the grid after a row has been deleted.
            if (!dgDatabases.Rows[e.RowIndex].IsNewRow && CellIsBlank(e.RowIndex, sourceDatabaseName.Index))
            {
                DisplayError(dgDatabases.Columns[sourceDatabaseName.Index].HeaderText + " cannot be blank.");
                e.Cancel = true;
                return;
            }

            // A row with no source name needs nothing more. A row with a source name must also
            // have a target name.
            if (CellIsBlank(e.RowIndex, sourceDatabaseName.Index)) return;

            if (!CellIsBlank(e.RowIndex, targetDatabaseName.Index)) return;

            DisplayError(dgDatabases.Columns[targetDatabaseName.Index].HeaderText + " cannot be blank.");
            e.Cancel = true;
        }

        private void txtTransactionSize_KeyDown(object sender, KeyEventArgs e)
        {
            IsKeyNonNumeric(e.KeyCode);
        }

        private void txtTransactionSize_KeyPress(object sender, KeyPressEventArgs e)
        {
            // If a non-number was entered, don't allow it to be displayed.
            if (this._nonNumberEntered)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Checking the box greys out the target group, and CopyDatabase then uses the source
        /// server for the target.
        /// </summary>
        private void chkTargetServerSameAsSource_CheckedChanged(object sender, EventArgs e)
        {
            groupTargetDatabaseServerSettings.Enabled = (!chkTargetServerSameAsSource.Checked);
        }

        private void checkForProductUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Helper.BuildDate is passed so the dialog can compare it against what is available.
            var checkForUpdates = new TaiRox.AccpacAPI.CheckForUpdates(Helper.BuildDate);
            checkForUpdates.ShowDialog();
        }

        /// <summary>
        /// Unlocks the Chilkat bundle with the code from the application settings. On failure it
        /// shows LastErrorText or the exception message and returns false, and the callers then
        /// exit.
        /// </summary>
        private bool UnlockChilkat()
        {
            try
            {
                _chilkatGlobal = new Global();
                if (_chilkatGlobal.UnlockBundle(Properties.Settings.Default.CHILKAT_UNLOCKING_CODE)) return true;

                Logging.DisplayError("Cannot unlock ChilkatDotNet.dll for API access. Error=" + _chilkatGlobal.LastErrorText);
                return false;
            }
            catch (Exception e)
            {
                Logging.DisplayError("Cannot unlock ChilkatDotNet.dll for API access. Error=" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Disposes the component container if there is one, then the base form and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Nothing in this form assigns it, so Dispose only reaches the base.
        /// </summary>
        private IContainer components;
        internal TabPage tabServer;
        internal Button btnSave;
        internal Label lblSettingsFile;
        internal Button btnSettingsFile;
        internal TextBox txtSettingsFile;
        internal ComboBox cboLogLevel;
        internal Label lblLogLevel;
        internal TabPage tabLog;
        internal TextBox txtLog;
        internal MenuStrip MenuStrip1;
        internal ToolStripMenuItem FileToolStripMenuItem;
        internal ToolStripMenuItem CloseToolStripMenuItem;
        internal ToolStripMenuItem HelpToolStripMenuItem;
        internal ToolStripMenuItem UserGuideToolStripMenuItem;
        internal ToolStripMenuItem AboutToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        internal ToolStripMenuItem LicenseInformationToolStripMenuItem;
        internal ToolStripMenuItem TaiRoxSoftwareIncHomePageToolStripMenuItem;
        internal Button btnProcess;
        internal SaveFileDialog SaveFileDialog1;
        internal OpenFileDialog OpenFileDialog1;
        internal TabControl TabConfig;
        internal Button btnClose;
        internal Button btnCancel;
        private TabPage tabDatabases;
        private DataGridView dgDatabases;
        internal TabPage Tabemail;
        internal CheckBox chkSendMailTo;
        internal GroupBox gpbEmail;
        internal TextBox txtMailSubject;
        internal Label lblMailSubject;
        internal Button btnDefaultEmail;
        internal Label lblSMTPPassword;
        internal TextBox txtSMTPPassword;
        internal TextBox txtSMTPAccountName;
        internal Label lblSMTPAccountName;
        internal CheckBox chkEnableSSL;
        internal Button btnMailTest;
        internal TextBox txtSmtpPort;
        internal TextBox txtMailTo;
        internal TextBox txtMailFrom;
        internal TextBox txtSmtpServer;
        internal Label lblSmtpPort;
        internal Label lblMailFrom;
        internal Label lblMailTo;
        internal Label lblSmtpServer;
        internal TextBox txtTaskName;
        internal Label lblTaskName;
        private FolderBrowserDialog folderBrowserDialog1;
        internal Label lblDelayRange;
        internal Label lblMaxDelayRange;
        internal TextBox txtDelay;
        internal TextBox txtMaxDelay;
        internal Label lblDelay;
        internal Label lblMaxDelay;
        private GroupBox groupSourceDatabaseServerSettings;
        internal Button btnSourceServerSignOnTest;
        private Button btnLogFiles;
        private Button btnPrint;
        private ComboBox cbSourceServerName;
        private TextBox txtSourcePassword;
        private TextBox txtSourceLoginID;
        private Label lbSourcePassword;
        private Label lblSourcelLoginID;
        private Label lblSourceServer;
        internal Label lblLogFileFolder;
        internal Button btnExportFolder;
        internal TextBox txtLogFileFolder;
        private CheckBox chkAllDBs;
        internal Button btnStartTaskScheduler;
        internal Button btnCreateScheduledTask;
        internal Button btnDatabaseSignonTest;
        private GroupBox groupTargetDatabaseServerSettings;
        private ComboBox cbTargetServerName;
        private TextBox txtTargetPassword;
        private TextBox txtTargetLoginID;
        private Label lbTargetPassword;
        private Label lblTargetlLoginID;
        private Label lblTargetServer;
        internal Button btnTargetServerSignOnTest;
        private GroupBox groupTranactionSize;
        private Label lblTransactionSize;
        private TextBox txtTransactionSize;
        private Label lblTranactionSizeNote;
        private CheckBox chkTargetServerSameAsSource;
        private DataGridViewTextBoxColumn sourceDatabaseName;
        private DataGridViewTextBoxColumn targetDatabaseName;
        private DataGridViewTextBoxColumn databaseID;
        private DataGridViewCheckBoxColumn requireExclusiveAccess;
        private DataGridViewTextBoxColumn companyName;
        private DataGridViewCheckBoxColumn enabled;
        private ToolStripMenuItem checkForProductUpdatesToolStripMenuItem;

        /// <summary>
        /// Creates and lays out every control and wires each event handler used above. Layout is
        /// suspended while the properties are set and resumed at the end. btnLogFiles and btnCancel
        /// share the point (96, 659); DisableControls moves Cancel over to Run's place.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(Form1));
            tabServer = new TabPage();
            chkTargetServerSameAsSource = new CheckBox();
            groupTranactionSize = new GroupBox();
            lblTransactionSize = new Label();
            txtTransactionSize = new TextBox();
            lblTranactionSizeNote = new Label();
            groupTargetDatabaseServerSettings = new GroupBox();
            cbTargetServerName = new ComboBox();
            txtTargetPassword = new TextBox();
            txtTargetLoginID = new TextBox();
            lbTargetPassword = new Label();
            lblTargetlLoginID = new Label();
            lblTargetServer = new Label();
            btnTargetServerSignOnTest = new Button();
            lblLogFileFolder = new Label();
            btnExportFolder = new Button();
            txtLogFileFolder = new TextBox();
            groupSourceDatabaseServerSettings = new GroupBox();
            cbSourceServerName = new ComboBox();
            txtSourcePassword = new TextBox();
            txtSourceLoginID = new TextBox();
            lbSourcePassword = new Label();
            lblSourcelLoginID = new Label();
            lblSourceServer = new Label();
            btnSourceServerSignOnTest = new Button();
            txtTaskName = new TextBox();
            lblTaskName = new Label();
            btnSave = new Button();
            lblSettingsFile = new Label();
            btnSettingsFile = new Button();
            txtSettingsFile = new TextBox();
            cboLogLevel = new ComboBox();
            lblLogLevel = new Label();
            tabLog = new TabPage();
            btnPrint = new Button();
            txtLog = new TextBox();
            MenuStrip1 = new MenuStrip();
            FileToolStripMenuItem = new ToolStripMenuItem();
            CloseToolStripMenuItem = new ToolStripMenuItem();
            HelpToolStripMenuItem = new ToolStripMenuItem();
            UserGuideToolStripMenuItem = new ToolStripMenuItem();
            LicenseInformationToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            TaiRoxSoftwareIncHomePageToolStripMenuItem = new ToolStripMenuItem();
            AboutToolStripMenuItem = new ToolStripMenuItem();
            btnProcess = new Button();
            SaveFileDialog1 = new SaveFileDialog();
            OpenFileDialog1 = new OpenFileDialog();
            TabConfig = new TabControl();
            tabDatabases = new TabPage();
            chkAllDBs = new CheckBox();
            btnDatabaseSignonTest = new Button();
            dgDatabases = new DataGridView();
            sourceDatabaseName = new DataGridViewTextBoxColumn();
            targetDatabaseName = new DataGridViewTextBoxColumn();
            databaseID = new DataGridViewTextBoxColumn();
            requireExclusiveAccess = new DataGridViewCheckBoxColumn();
            companyName = new DataGridViewTextBoxColumn();
            enabled = new DataGridViewCheckBoxColumn();
            Tabemail = new TabPage();
            lblDelayRange = new Label();
            lblMaxDelayRange = new Label();
            txtDelay = new TextBox();
            txtMaxDelay = new TextBox();
            lblDelay = new Label();
            lblMaxDelay = new Label();
            chkSendMailTo = new CheckBox();
            gpbEmail = new GroupBox();
            txtMailSubject = new TextBox();
            lblMailSubject = new Label();
            btnDefaultEmail = new Button();
            lblSMTPPassword = new Label();
            txtSMTPPassword = new TextBox();
            txtSMTPAccountName = new TextBox();
            lblSMTPAccountName = new Label();
            chkEnableSSL = new CheckBox();
            btnMailTest = new Button();
            txtSmtpPort = new TextBox();
            txtMailTo = new TextBox();
            txtMailFrom = new TextBox();
            txtSmtpServer = new TextBox();
            lblSmtpPort = new Label();
            lblMailFrom = new Label();
            lblMailTo = new Label();
            lblSmtpServer = new Label();
            btnClose = new Button();
            btnCancel = new Button();
            folderBrowserDialog1 = new FolderBrowserDialog();
            btnLogFiles = new Button();
            btnStartTaskScheduler = new Button();
            btnCreateScheduledTask = new Button();
            checkForProductUpdatesToolStripMenuItem = new ToolStripMenuItem();
            tabServer.SuspendLayout();
            groupTranactionSize.SuspendLayout();
            groupTargetDatabaseServerSettings.SuspendLayout();
            groupSourceDatabaseServerSettings.SuspendLayout();
            tabLog.SuspendLayout();
            MenuStrip1.SuspendLayout();
            TabConfig.SuspendLayout();
            tabDatabases.SuspendLayout();
            ((ISupportInitialize)dgDatabases).BeginInit();
            Tabemail.SuspendLayout();
            gpbEmail.SuspendLayout();
            SuspendLayout();

            // tabServer
            tabServer.Controls.Add(chkTargetServerSameAsSource);
            tabServer.Controls.Add(groupTranactionSize);
            tabServer.Controls.Add(groupTargetDatabaseServerSettings);
            tabServer.Controls.Add(lblLogFileFolder);
            tabServer.Controls.Add(btnExportFolder);
            tabServer.Controls.Add(txtLogFileFolder);
            tabServer.Controls.Add(groupSourceDatabaseServerSettings);
            tabServer.Controls.Add(txtTaskName);
            tabServer.Controls.Add(lblTaskName);
            tabServer.Controls.Add(btnSave);
            tabServer.Controls.Add(lblSettingsFile);
            tabServer.Controls.Add(btnSettingsFile);
            tabServer.Controls.Add(txtSettingsFile);
            tabServer.Location = new Point(4, 22);
            tabServer.Name = "tabServer";
            tabServer.Size = new Size(910, 590);
            tabServer.TabIndex = 8;
            tabServer.Text = "Server";
            tabServer.UseVisualStyleBackColor = true;

            // chkTargetServerSameAsSource
            chkTargetServerSameAsSource.AutoSize = true;
            chkTargetServerSameAsSource.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            chkTargetServerSameAsSource.Location = new Point(8, 209);
            chkTargetServerSameAsSource.Name = "chkTargetServerSameAsSource";
            chkTargetServerSameAsSource.Size = new Size(446, 20);
            chkTargetServerSameAsSource.TabIndex = 7;
            chkTargetServerSameAsSource.Text = "The target database server is the same as the source database server";
            chkTargetServerSameAsSource.UseVisualStyleBackColor = true;
            chkTargetServerSameAsSource.CheckedChanged += new EventHandler(chkTargetServerSameAsSource_CheckedChanged);

            // groupTranactionSize
            groupTranactionSize.Controls.Add(lblTransactionSize);
            groupTranactionSize.Controls.Add(txtTransactionSize);
            groupTranactionSize.Controls.Add(lblTranactionSizeNote);
            groupTranactionSize.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            groupTranactionSize.Location = new Point(8, 348);
            groupTranactionSize.Name = "groupTranactionSize";
            groupTranactionSize.Size = new Size(898, 204);
            groupTranactionSize.TabIndex = 9;
            groupTranactionSize.TabStop = false;
            groupTranactionSize.Text = "Transaction Size";

            // lblTransactionSize
            lblTransactionSize.AutoSize = true;
            lblTransactionSize.Location = new Point(6, 176);
            lblTransactionSize.Name = "lblTransactionSize";
            lblTransactionSize.Size = new Size(152, 16);
            lblTransactionSize.TabIndex = 1;
            lblTransactionSize.Text = "Transaction Size (in MB)";
            lblTransactionSize.TextAlign = ContentAlignment.MiddleLeft;

            // txtTransactionSize
            txtTransactionSize.Location = new Point(166, 173);
            txtTransactionSize.MaxLength = 10;
            txtTransactionSize.Name = "txtTransactionSize";
            txtTransactionSize.Size = new Size(77, 22);
            txtTransactionSize.TabIndex = 2;
            txtTransactionSize.KeyDown += new KeyEventHandler(txtTransactionSize_KeyDown);
            txtTransactionSize.KeyPress += new KeyPressEventHandler(txtTransactionSize_KeyPress);

            // lblTranactionSizeNote
            lblTranactionSizeNote.Location = new Point(7, 25);
            lblTranactionSizeNote.Name = "lblTranactionSizeNote";
            lblTranactionSizeNote.Size = new Size(886, 131);
            lblTranactionSizeNote.TabIndex = 0;
            lblTranactionSizeNote.Text = resources.GetString("lblTranactionSizeNote.Text");

            // groupTargetDatabaseServerSettings
            groupTargetDatabaseServerSettings.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupTargetDatabaseServerSettings.Controls.Add(cbTargetServerName);
            groupTargetDatabaseServerSettings.Controls.Add(txtTargetPassword);
            groupTargetDatabaseServerSettings.Controls.Add(txtTargetLoginID);
            groupTargetDatabaseServerSettings.Controls.Add(lbTargetPassword);
            groupTargetDatabaseServerSettings.Controls.Add(lblTargetlLoginID);
            groupTargetDatabaseServerSettings.Controls.Add(lblTargetServer);
            groupTargetDatabaseServerSettings.Controls.Add(btnTargetServerSignOnTest);
            groupTargetDatabaseServerSettings.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            groupTargetDatabaseServerSettings.Location = new Point(7, 232);
            groupTargetDatabaseServerSettings.Name = "groupTargetDatabaseServerSettings";
            groupTargetDatabaseServerSettings.Size = new Size(899, 108);
            groupTargetDatabaseServerSettings.TabIndex = 8;
            groupTargetDatabaseServerSettings.TabStop = false;
            groupTargetDatabaseServerSettings.Text = "Target Database Server Settings";

            // cbTargetServerName
            cbTargetServerName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cbTargetServerName.AutoCompleteMode = AutoCompleteMode.Suggest;
            cbTargetServerName.FormattingEnabled = true;
            cbTargetServerName.Location = new Point(127, 21);
            cbTargetServerName.Name = "cbTargetServerName";
            cbTargetServerName.Size = new Size(679, 24);
            cbTargetServerName.Sorted = true;
            cbTargetServerName.TabIndex = 1;
            cbTargetServerName.DropDown += new EventHandler(cbTargetServerName_DropDown);

            // txtTargetPassword
            txtTargetPassword.Location = new Point(127, 79);
            txtTargetPassword.Name = "txtTargetPassword";
            txtTargetPassword.PasswordChar = '*';
            txtTargetPassword.Size = new Size(146, 22);
            txtTargetPassword.TabIndex = 6;

            // txtTargetLoginID
            txtTargetLoginID.Location = new Point(127, 51);
            txtTargetLoginID.Name = "txtTargetLoginID";
            txtTargetLoginID.Size = new Size(146, 22);
            txtTargetLoginID.TabIndex = 4;

            // lbTargetPassword
            lbTargetPassword.AutoSize = true;
            lbTargetPassword.Location = new Point(8, 82);
            lbTargetPassword.Name = "lbTargetPassword";
            lbTargetPassword.Size = new Size(68, 16);
            lbTargetPassword.TabIndex = 5;
            lbTargetPassword.Text = "Password";
            lbTargetPassword.TextAlign = ContentAlignment.MiddleLeft;

            // lblTargetlLoginID
            lblTargetlLoginID.AutoSize = true;
            lblTargetlLoginID.Location = new Point(8, 54);
            lblTargetlLoginID.Name = "lblTargetlLoginID";
            lblTargetlLoginID.Size = new Size(57, 16);
            lblTargetlLoginID.TabIndex = 3;
            lblTargetlLoginID.Text = "Login ID";
            lblTargetlLoginID.TextAlign = ContentAlignment.MiddleLeft;

            // lblTargetServer
            lblTargetServer.AutoSize = true;
            lblTargetServer.Location = new Point(8, 24);
            lblTargetServer.Name = "lblTargetServer";
            lblTargetServer.Size = new Size(113, 16);
            lblTargetServer.TabIndex = 0;
            lblTargetServer.Text = "Server [\\Instance]";
            lblTargetServer.TextAlign = ContentAlignment.MiddleLeft;

            // btnTargetServerSignOnTest
            btnTargetServerSignOnTest.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnTargetServerSignOnTest.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnTargetServerSignOnTest.Location = new Point(813, 21);
            btnTargetServerSignOnTest.Name = "btnTargetServerSignOnTest";
            btnTargetServerSignOnTest.Size = new Size(87, 23);
            btnTargetServerSignOnTest.TabIndex = 2;
            btnTargetServerSignOnTest.Text = "Test Sign-on";
            btnTargetServerSignOnTest.UseVisualStyleBackColor = true;
            btnTargetServerSignOnTest.Click += new EventHandler(btnTargetServerSignOnTest_Click);

            // lblLogFileFolder
            lblLogFileFolder.AutoSize = true;
            lblLogFileFolder.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblLogFileFolder.Location = new Point(9, 561);
            lblLogFileFolder.Name = "lblLogFileFolder";
            lblLogFileFolder.Size = new Size(98, 16);
            lblLogFileFolder.TabIndex = 10;
            lblLogFileFolder.Text = "Log File Folder";

            // btnExportFolder
            btnExportFolder.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnExportFolder.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnExportFolder.Location = new Point(820, 558);
            btnExportFolder.Name = "btnExportFolder";
            btnExportFolder.Size = new Size(87, 23);
            btnExportFolder.TabIndex = 12;
            btnExportFolder.Text = "Browse...";
            btnExportFolder.UseVisualStyleBackColor = true;
            btnExportFolder.Click += new EventHandler(btnExportFolder_Click);

            // txtLogFileFolder
            txtLogFileFolder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtLogFileFolder.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtLogFileFolder.Location = new Point(134, 558);
            txtLogFileFolder.Name = "txtLogFileFolder";
            txtLogFileFolder.Size = new Size(679, 22);
            txtLogFileFolder.TabIndex = 11;

            // groupSourceDatabaseServerSettings
            groupSourceDatabaseServerSettings.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupSourceDatabaseServerSettings.Controls.Add(cbSourceServerName);
            groupSourceDatabaseServerSettings.Controls.Add(txtSourcePassword);
            groupSourceDatabaseServerSettings.Controls.Add(txtSourceLoginID);
            groupSourceDatabaseServerSettings.Controls.Add(lbSourcePassword);
            groupSourceDatabaseServerSettings.Controls.Add(lblSourcelLoginID);
            groupSourceDatabaseServerSettings.Controls.Add(lblSourceServer);
            groupSourceDatabaseServerSettings.Controls.Add(btnSourceServerSignOnTest);
            groupSourceDatabaseServerSettings.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            groupSourceDatabaseServerSettings.Location = new Point(7, 93);
            groupSourceDatabaseServerSettings.Name = "groupSourceDatabaseServerSettings";
            groupSourceDatabaseServerSettings.Size = new Size(899, 110);
            groupSourceDatabaseServerSettings.TabIndex = 6;
            groupSourceDatabaseServerSettings.TabStop = false;
            groupSourceDatabaseServerSettings.Text = "Source Database Server Settings";

            // cbSourceServerName
            cbSourceServerName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cbSourceServerName.AutoCompleteMode = AutoCompleteMode.Suggest;
            cbSourceServerName.FormattingEnabled = true;
            cbSourceServerName.Location = new Point(127, 21);
            cbSourceServerName.Name = "cbSourceServerName";
            cbSourceServerName.Size = new Size(679, 24);
            cbSourceServerName.Sorted = true;
            cbSourceServerName.TabIndex = 1;
            cbSourceServerName.DropDown += new EventHandler(cbSourceServerName_DropDown);

            // txtSourcePassword
            txtSourcePassword.Location = new Point(127, 79);
            txtSourcePassword.Name = "txtSourcePassword";
            txtSourcePassword.PasswordChar = '*';
            txtSourcePassword.Size = new Size(146, 22);
            txtSourcePassword.TabIndex = 6;

            // txtSourceLoginID
            txtSourceLoginID.Location = new Point(127, 51);
            txtSourceLoginID.Name = "txtSourceLoginID";
            txtSourceLoginID.Size = new Size(146, 22);
            txtSourceLoginID.TabIndex = 4;

            // lbSourcePassword
            lbSourcePassword.AutoSize = true;
            lbSourcePassword.Location = new Point(8, 82);
            lbSourcePassword.Name = "lbSourcePassword";
            lbSourcePassword.Size = new Size(68, 16);
            lbSourcePassword.TabIndex = 5;
            lbSourcePassword.Text = "Password";
            lbSourcePassword.TextAlign = ContentAlignment.MiddleLeft;

            // lblSourcelLoginID
            lblSourcelLoginID.AutoSize = true;
            lblSourcelLoginID.Location = new Point(8, 54);
            lblSourcelLoginID.Name = "lblSourcelLoginID";
            lblSourcelLoginID.Size = new Size(57, 16);
            lblSourcelLoginID.TabIndex = 3;
            lblSourcelLoginID.Text = "Login ID";
            lblSourcelLoginID.TextAlign = ContentAlignment.MiddleLeft;

            // lblSourceServer
            lblSourceServer.AutoSize = true;
            lblSourceServer.Location = new Point(8, 24);
            lblSourceServer.Name = "lblSourceServer";
            lblSourceServer.Size = new Size(113, 16);
            lblSourceServer.TabIndex = 0;
            lblSourceServer.Text = "Server [\\Instance]";
            lblSourceServer.TextAlign = ContentAlignment.MiddleLeft;

            // btnSourceServerSignOnTest
            btnSourceServerSignOnTest.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnSourceServerSignOnTest.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnSourceServerSignOnTest.Location = new Point(813, 21);
            btnSourceServerSignOnTest.Name = "btnSourceServerSignOnTest";
            btnSourceServerSignOnTest.Size = new Size(87, 23);
            btnSourceServerSignOnTest.TabIndex = 2;
            btnSourceServerSignOnTest.Text = "Test Sign-on";
            btnSourceServerSignOnTest.UseVisualStyleBackColor = true;
            btnSourceServerSignOnTest.Click += new EventHandler(btnSourceServerSignOnTest_Click);

            // txtTaskName
            txtTaskName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtTaskName.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtTaskName.Location = new Point(134, 65);
            txtTaskName.Name = "txtTaskName";
            txtTaskName.Size = new Size(679, 22);
            txtTaskName.TabIndex = 5;

            // lblTaskName
            lblTaskName.AutoSize = true;
            lblTaskName.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblTaskName.Location = new Point(4, 68);
            lblTaskName.Name = "lblTaskName";
            lblTaskName.Size = new Size(79, 16);
            lblTaskName.TabIndex = 4;
            lblTaskName.Text = "Task Name";

            // btnSave
            btnSave.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnSave.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnSave.Location = new Point(819, 36);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(87, 23);
            btnSave.TabIndex = 3;
            btnSave.Text = "&Save...";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += new EventHandler(btnSave_Click);

            // lblSettingsFile
            lblSettingsFile.AutoSize = true;
            lblSettingsFile.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblSettingsFile.Location = new Point(4, 10);
            lblSettingsFile.Name = "lblSettingsFile";
            lblSettingsFile.Size = new Size(81, 16);
            lblSettingsFile.TabIndex = 0;
            lblSettingsFile.Text = "Settings File";

            // btnSettingsFile
            btnSettingsFile.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnSettingsFile.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnSettingsFile.Location = new Point(820, 7);
            btnSettingsFile.Name = "btnSettingsFile";
            btnSettingsFile.Size = new Size(87, 23);
            btnSettingsFile.TabIndex = 2;
            btnSettingsFile.Text = "Open...";
            btnSettingsFile.UseVisualStyleBackColor = true;
            btnSettingsFile.Click += new EventHandler(btnSettingsFile_Click);

            // txtSettingsFile
            txtSettingsFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtSettingsFile.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtSettingsFile.Location = new Point(134, 7);
            txtSettingsFile.Name = "txtSettingsFile";
            txtSettingsFile.Size = new Size(679, 22);
            txtSettingsFile.TabIndex = 1;

            // cboLogLevel
            cboLogLevel.DropDownStyle = ComboBoxStyle.DropDownList;
            cboLogLevel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            cboLogLevel.FormattingEnabled = true;
            cboLogLevel.Location = new Point(80, 6);
            cboLogLevel.Name = "cboLogLevel";
            cboLogLevel.Size = new Size(88, 24);
            cboLogLevel.TabIndex = 1;

            // lblLogLevel
            lblLogLevel.AutoSize = true;
            lblLogLevel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblLogLevel.Location = new Point(4, 9);
            lblLogLevel.Name = "lblLogLevel";
            lblLogLevel.Size = new Size(67, 16);
            lblLogLevel.TabIndex = 0;
            lblLogLevel.Text = "Log Level";

            // tabLog
            tabLog.Controls.Add(btnPrint);
            tabLog.Controls.Add(cboLogLevel);
            tabLog.Controls.Add(lblLogLevel);
            tabLog.Controls.Add(txtLog);
            tabLog.Location = new Point(4, 22);
            tabLog.Name = "tabLog";
            tabLog.Padding = new Padding(3);
            tabLog.Size = new Size(910, 590);
            tabLog.TabIndex = 7;
            tabLog.Text = "Log";
            tabLog.UseVisualStyleBackColor = true;

            // btnPrint
            btnPrint.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnPrint.Location = new Point(826, 535);
            btnPrint.Name = "btnPrint";
            btnPrint.Size = new Size(78, 23);
            btnPrint.TabIndex = 3;
            btnPrint.Text = "&Print";
            btnPrint.UseVisualStyleBackColor = true;
            btnPrint.Click += new EventHandler(btnPrint_Click);

            // txtLog
            txtLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtLog.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtLog.Location = new Point(4, 36);
            txtLog.Multiline = true;
            txtLog.Name = "txtLog";
            txtLog.ScrollBars = ScrollBars.Both;
            txtLog.Size = new Size(900, 493);
            txtLog.TabIndex = 2;
            txtLog.WordWrap = false;

            // MenuStrip1
            MenuStrip1.Items.AddRange(new ToolStripItem[] { FileToolStripMenuItem, HelpToolStripMenuItem });
            MenuStrip1.Location = new Point(0, 0);
            MenuStrip1.Name = "MenuStrip1";
            MenuStrip1.Size = new Size(944, 24);
            MenuStrip1.TabIndex = 0;
            MenuStrip1.Text = "MenuStrip1";

            // FileToolStripMenuItem
            FileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { CloseToolStripMenuItem });
            FileToolStripMenuItem.Name = "FileToolStripMenuItem";
            FileToolStripMenuItem.Size = new Size(37, 20);
            FileToolStripMenuItem.Text = "File";

            // CloseToolStripMenuItem
            CloseToolStripMenuItem.Name = "CloseToolStripMenuItem";
            CloseToolStripMenuItem.Size = new Size(103, 22);
            CloseToolStripMenuItem.Text = "Close";
            CloseToolStripMenuItem.Click += new EventHandler(CloseToolStripMenuItem_Click);

            // HelpToolStripMenuItem
            HelpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { UserGuideToolStripMenuItem, LicenseInformationToolStripMenuItem, toolStripSeparator1, TaiRoxSoftwareIncHomePageToolStripMenuItem, AboutToolStripMenuItem, checkForProductUpdatesToolStripMenuItem });
            HelpToolStripMenuItem.Name = "HelpToolStripMenuItem";
            HelpToolStripMenuItem.Size = new Size(44, 20);
            HelpToolStripMenuItem.Text = "&Help";

            // UserGuideToolStripMenuItem
            UserGuideToolStripMenuItem.Name = "UserGuideToolStripMenuItem";
            UserGuideToolStripMenuItem.Size = new Size(225, 22);
            UserGuideToolStripMenuItem.Text = "User Guide";
            UserGuideToolStripMenuItem.Click += new EventHandler(UserGuideToolStripMenuItem_Click);

            // LicenseInformationToolStripMenuItem
            LicenseInformationToolStripMenuItem.Name = "LicenseInformationToolStripMenuItem";
            LicenseInformationToolStripMenuItem.Size = new Size(225, 22);
            LicenseInformationToolStripMenuItem.Text = "License Information...";
            LicenseInformationToolStripMenuItem.Click += new EventHandler(LicenseInformationToolStripMenuItem_Click);

            // toolStripSeparator1
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(222, 6);

            // TaiRoxSoftwareIncHomePageToolStripMenuItem
            TaiRoxSoftwareIncHomePageToolStripMenuItem.Name = "TaiRoxSoftwareIncHomePageToolStripMenuItem";
            TaiRoxSoftwareIncHomePageToolStripMenuItem.Size = new Size(225, 22);
            TaiRoxSoftwareIncHomePageToolStripMenuItem.Text = "Contoso Home Page";
            TaiRoxSoftwareIncHomePageToolStripMenuItem.Click += new EventHandler(TaiRoxSoftwareIncHomePageToolStripMenuItem_Click);

            // AboutToolStripMenuItem
            AboutToolStripMenuItem.Name = "AboutToolStripMenuItem";
            AboutToolStripMenuItem.Size = new Size(225, 22);
            AboutToolStripMenuItem.Text = "&About...";
            AboutToolStripMenuItem.Click += new EventHandler(AboutToolStripMenuItem_Click);

            // btnProcess
            btnProcess.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnProcess.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnProcess.Location = new Point(12, 659);
            btnProcess.Name = "btnProcess";
            btnProcess.Size = new Size(78, 23);
            btnProcess.TabIndex = 2;
            btnProcess.Text = "&Run";
            btnProcess.UseVisualStyleBackColor = true;
            btnProcess.Click += new EventHandler(btnProcess_Click);

            // SaveFileDialog1
            SaveFileDialog1.DefaultExt = "xml";
            SaveFileDialog1.Filter = "XML files|*.xml|All files|*.*";

            // OpenFileDialog1
            OpenFileDialog1.DefaultExt = "xml";
            OpenFileDialog1.FileName = "OpenFileDialog1";
            OpenFileDialog1.Filter = "XML files|*.xml|All files|*.*";

            // TabConfig
            TabConfig.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            TabConfig.Controls.Add(tabServer);
            TabConfig.Controls.Add(tabDatabases);
            TabConfig.Controls.Add(Tabemail);
            TabConfig.Controls.Add(tabLog);
            TabConfig.Location = new Point(12, 37);
            TabConfig.Name = "TabConfig";
            TabConfig.SelectedIndex = 0;
            TabConfig.Size = new Size(918, 616);
            TabConfig.TabIndex = 1;

            // tabDatabases
            tabDatabases.Controls.Add(chkAllDBs);
            tabDatabases.Controls.Add(btnDatabaseSignonTest);
            tabDatabases.Controls.Add(dgDatabases);
            tabDatabases.Location = new Point(4, 22);
            tabDatabases.Name = "tabDatabases";
            tabDatabases.Size = new Size(910, 590);
            tabDatabases.TabIndex = 9;
            tabDatabases.Text = "Databases";
            tabDatabases.UseVisualStyleBackColor = true;

            // chkAllDBs
            chkAllDBs.AutoSize = true;
            chkAllDBs.Location = new Point(595, 333);
            chkAllDBs.Name = "chkAllDBs";
            chkAllDBs.Size = new Size(15, 14);
            chkAllDBs.TabIndex = 1;
            chkAllDBs.TabStop = false;
            chkAllDBs.Tag = "";
            chkAllDBs.UseVisualStyleBackColor = true;
            chkAllDBs.KeyUp += new KeyEventHandler(chkAllDBs_KeyUp);
            chkAllDBs.MouseClick += new MouseEventHandler(chkAllDBs_MouseClick);

            // btnDatabaseSignonTest
            btnDatabaseSignonTest.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnDatabaseSignonTest.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnDatabaseSignonTest.Location = new Point(823, 564);
            btnDatabaseSignonTest.Name = "btnDatabaseSignonTest";
            btnDatabaseSignonTest.Size = new Size(81, 23);
            btnDatabaseSignonTest.TabIndex = 2;
            btnDatabaseSignonTest.Text = "Test Sign-on";
            btnDatabaseSignonTest.UseVisualStyleBackColor = true;
            btnDatabaseSignonTest.Click += new EventHandler(btnDatabaseSignonTest_Click);

            // dgDatabases
            dgDatabases.AllowDrop = true;
            dgDatabases.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dgDatabases.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgDatabases.Columns.AddRange(new DataGridViewColumn[] { sourceDatabaseName, targetDatabaseName, databaseID, requireExclusiveAccess, companyName, enabled });
            dgDatabases.Location = new Point(3, 7);
            dgDatabases.MultiSelect = false;
            dgDatabases.Name = "dgDatabases";
            dgDatabases.Size = new Size(901, 551);
            dgDatabases.TabIndex = 1;
            dgDatabases.CellBeginEdit += new DataGridViewCellCancelEventHandler(dgDatabases_CellBeginEdit);
            dgDatabases.CellFormatting += new DataGridViewCellFormattingEventHandler(dgDatabases_CellFormatting);
            dgDatabases.CellPainting += new DataGridViewCellPaintingEventHandler(dgDatabases_CellPainting);
            dgDatabases.CellValidating += new DataGridViewCellValidatingEventHandler(dgDatabases_CellValidating);
            dgDatabases.CellValueChanged += new DataGridViewCellEventHandler(dgDatabases_CellValueChanged);
            dgDatabases.CurrentCellDirtyStateChanged += new EventHandler(dgDatabases_CurrentCellDirtyStateChanged);
            dgDatabases.DataError += new DataGridViewDataErrorEventHandler(dgDatabases_DataError);
            dgDatabases.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(dgDatabases_EditingControlShowing);
            dgDatabases.RowValidating += new DataGridViewCellCancelEventHandler(dgDatabases_RowValidating);

            // sourceDatabaseName
            sourceDatabaseName.DataPropertyName = "SourceDatabaseName";
            sourceDatabaseName.HeaderText = "Source Database Name";
            sourceDatabaseName.Name = "sourceDatabaseName";
            sourceDatabaseName.Resizable = DataGridViewTriState.True;
            sourceDatabaseName.Width = 148;

            // targetDatabaseName
            targetDatabaseName.DataPropertyName = "TargetDatabaseName";
            targetDatabaseName.HeaderText = "Target Database Name";
            targetDatabaseName.Name = "targetDatabaseName";
            targetDatabaseName.Width = 148;

            // databaseID
            databaseID.DataPropertyName = "DatabaseID";
            databaseID.HeaderText = "Target Database ID";
            databaseID.Name = "databaseID";
            databaseID.Width = 124;

            // requireExclusiveAccess
            requireExclusiveAccess.DataPropertyName = "RequireExclusiveAccess";
            requireExclusiveAccess.HeaderText = "Require Exclusive Access";
            requireExclusiveAccess.Name = "requireExclusiveAccess";
            requireExclusiveAccess.Width = 140;

            // companyName
            companyName.DataPropertyName = "CompanyName";
            companyName.HeaderText = "Source Company Name";
            companyName.Name = "companyName";
            companyName.ReadOnly = true;
            companyName.Width = 248;

            // enabled
            enabled.DataPropertyName = "Enabled";
            enabled.HeaderText = "Enabled";
            enabled.Name = "enabled";
            enabled.Width = 50;

            // Tabemail
            Tabemail.Controls.Add(lblDelayRange);
            Tabemail.Controls.Add(lblMaxDelayRange);
            Tabemail.Controls.Add(txtDelay);
            Tabemail.Controls.Add(txtMaxDelay);
            Tabemail.Controls.Add(lblDelay);
            Tabemail.Controls.Add(lblMaxDelay);
            Tabemail.Controls.Add(chkSendMailTo);
            Tabemail.Controls.Add(gpbEmail);
            Tabemail.Location = new Point(4, 22);
            Tabemail.Name = "Tabemail";
            Tabemail.Padding = new Padding(3);
            Tabemail.Size = new Size(910, 590);
            Tabemail.TabIndex = 11;
            Tabemail.Text = "Email Notification";
            Tabemail.UseVisualStyleBackColor = true;

            // lblDelayRange
            lblDelayRange.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            lblDelayRange.AutoSize = true;
            lblDelayRange.Location = new Point(266, 515);
            lblDelayRange.Name = "lblDelayRange";
            lblDelayRange.Size = new Size(80, 13);
            lblDelayRange.TabIndex = 7;
            lblDelayRange.Text = "(0 - 99 Minutes)";

            // lblMaxDelayRange
            lblMaxDelayRange.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            lblMaxDelayRange.AutoSize = true;
            lblMaxDelayRange.Location = new Point(266, 483);
            lblMaxDelayRange.Name = "lblMaxDelayRange";
            lblMaxDelayRange.Size = new Size(86, 13);
            lblMaxDelayRange.TabIndex = 4;
            lblMaxDelayRange.Text = "(0 - 999 Minutes)";

            // txtDelay
            txtDelay.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            txtDelay.Location = new Point(205, 511);
            txtDelay.MaxLength = 2;
            txtDelay.Name = "txtDelay";
            txtDelay.Size = new Size(55, 20);
            txtDelay.TabIndex = 6;
            txtDelay.KeyDown += new KeyEventHandler(txtDelay_KeyDown);
            txtDelay.KeyPress += new KeyPressEventHandler(txtDelay_KeyPress);

            // txtMaxDelay
            txtMaxDelay.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            txtMaxDelay.Location = new Point(205, 480);
            txtMaxDelay.MaxLength = 3;
            txtMaxDelay.Name = "txtMaxDelay";
            txtMaxDelay.Size = new Size(55, 20);
            txtMaxDelay.TabIndex = 3;
            txtMaxDelay.KeyDown += new KeyEventHandler(txtMaxDelay_KeyDown);
            txtMaxDelay.KeyPress += new KeyPressEventHandler(txtMaxDelay_KeyPress);

            // lblDelay
            lblDelay.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            lblDelay.AutoSize = true;
            lblDelay.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblDelay.Location = new Point(1, 516);
            lblDelay.Name = "lblDelay";
            lblDelay.Size = new Size(189, 16);
            lblDelay.TabIndex = 5;
            lblDelay.Text = "Delay Between Retry Attempts";

            // lblMaxDelay
            lblMaxDelay.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            lblMaxDelay.AutoSize = true;
            lblMaxDelay.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblMaxDelay.Location = new Point(1, 483);
            lblMaxDelay.Name = "lblMaxDelay";
            lblMaxDelay.Size = new Size(138, 16);
            lblMaxDelay.TabIndex = 2;
            lblMaxDelay.Text = "Maximum Delay Time";

            // chkSendMailTo
            chkSendMailTo.AutoSize = true;
            chkSendMailTo.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            chkSendMailTo.Location = new Point(4, 7);
            chkSendMailTo.Name = "chkSendMailTo";
            chkSendMailTo.Size = new Size(130, 20);
            chkSendMailTo.TabIndex = 0;
            chkSendMailTo.Text = "Email Notification";
            chkSendMailTo.UseVisualStyleBackColor = true;
            chkSendMailTo.CheckedChanged += new EventHandler(chkSendMailTo_CheckedChanged);

            // gpbEmail
            gpbEmail.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            gpbEmail.Controls.Add(txtMailSubject);
            gpbEmail.Controls.Add(lblMailSubject);
            gpbEmail.Controls.Add(btnDefaultEmail);
            gpbEmail.Controls.Add(lblSMTPPassword);
            gpbEmail.Controls.Add(txtSMTPPassword);
            gpbEmail.Controls.Add(txtSMTPAccountName);
            gpbEmail.Controls.Add(lblSMTPAccountName);
            gpbEmail.Controls.Add(chkEnableSSL);
            gpbEmail.Controls.Add(btnMailTest);
            gpbEmail.Controls.Add(txtSmtpPort);
            gpbEmail.Controls.Add(txtMailTo);
            gpbEmail.Controls.Add(txtMailFrom);
            gpbEmail.Controls.Add(txtSmtpServer);
            gpbEmail.Controls.Add(lblSmtpPort);
            gpbEmail.Controls.Add(lblMailFrom);
            gpbEmail.Controls.Add(lblMailTo);
            gpbEmail.Controls.Add(lblSmtpServer);
            gpbEmail.Location = new Point(4, 33);
            gpbEmail.Name = "gpbEmail";
            gpbEmail.Size = new Size(901, 433);
            gpbEmail.TabIndex = 1;
            gpbEmail.TabStop = false;

            // txtMailSubject
            txtMailSubject.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtMailSubject.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtMailSubject.Location = new Point(142, 181);
            txtMailSubject.Name = "txtMailSubject";
            txtMailSubject.Size = new Size(753, 22);
            txtMailSubject.TabIndex = 14;

            // lblMailSubject
            lblMailSubject.AutoSize = true;
            lblMailSubject.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblMailSubject.Location = new Point(15, 181);
            lblMailSubject.Name = "lblMailSubject";
            lblMailSubject.Size = new Size(53, 16);
            lblMailSubject.TabIndex = 13;
            lblMailSubject.Text = "Subject";

            // btnDefaultEmail
            btnDefaultEmail.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnDefaultEmail.Location = new Point(18, 209);
            btnDefaultEmail.Name = "btnDefaultEmail";
            btnDefaultEmail.Size = new Size(117, 23);
            btnDefaultEmail.TabIndex = 15;
            btnDefaultEmail.Text = "Reset Email Settings";
            btnDefaultEmail.UseVisualStyleBackColor = true;
            btnDefaultEmail.Click += new EventHandler(btnDefaultEmail_Click);

            // lblSMTPPassword
            lblSMTPPassword.AutoSize = true;
            lblSMTPPassword.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblSMTPPassword.Location = new Point(15, 100);
            lblSMTPPassword.Name = "lblSMTPPassword";
            lblSMTPPassword.Size = new Size(68, 16);
            lblSMTPPassword.TabIndex = 7;
            lblSMTPPassword.Text = "Password";

            // txtSMTPPassword
            txtSMTPPassword.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtSMTPPassword.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtSMTPPassword.Location = new Point(142, 97);
            txtSMTPPassword.Name = "txtSMTPPassword";
            txtSMTPPassword.PasswordChar = '*';
            txtSMTPPassword.Size = new Size(753, 22);
            txtSMTPPassword.TabIndex = 8;

            // txtSMTPAccountName
            txtSMTPAccountName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtSMTPAccountName.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtSMTPAccountName.Location = new Point(142, 71);
            txtSMTPAccountName.Name = "txtSMTPAccountName";
            txtSMTPAccountName.Size = new Size(753, 22);
            txtSMTPAccountName.TabIndex = 6;

            // lblSMTPAccountName
            lblSMTPAccountName.AutoSize = true;
            lblSMTPAccountName.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblSMTPAccountName.Location = new Point(15, 74);
            lblSMTPAccountName.Name = "lblSMTPAccountName";
            lblSMTPAccountName.Size = new Size(96, 16);
            lblSMTPAccountName.TabIndex = 5;
            lblSMTPAccountName.Text = "Account Name";

            // chkEnableSSL
            chkEnableSSL.AutoSize = true;
            chkEnableSSL.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            chkEnableSSL.Location = new Point(18, 44);
            chkEnableSSL.Name = "chkEnableSSL";
            chkEnableSSL.Size = new Size(98, 20);
            chkEnableSSL.TabIndex = 4;
            chkEnableSSL.Text = "Enable SSL";
            chkEnableSSL.UseVisualStyleBackColor = true;

            // btnMailTest
            btnMailTest.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnMailTest.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnMailTest.Location = new Point(799, 209);
            btnMailTest.Name = "btnMailTest";
            btnMailTest.Size = new Size(96, 23);
            btnMailTest.TabIndex = 16;
            btnMailTest.Text = "Send Test Email";
            btnMailTest.UseVisualStyleBackColor = true;
            btnMailTest.Click += new EventHandler(btnMailTest_Click);

            // txtSmtpPort
            txtSmtpPort.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            txtSmtpPort.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtSmtpPort.Location = new Point(852, 16);
            txtSmtpPort.MaxLength = 5;
            txtSmtpPort.Name = "txtSmtpPort";
            txtSmtpPort.Size = new Size(43, 22);
            txtSmtpPort.TabIndex = 3;
            txtSmtpPort.KeyDown += new KeyEventHandler(txtSmtpPort_KeyDown);
            txtSmtpPort.KeyPress += new KeyPressEventHandler(txtSmtpPort_KeyPress);

            // txtMailTo
            txtMailTo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtMailTo.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtMailTo.Location = new Point(142, 125);
            txtMailTo.Name = "txtMailTo";
            txtMailTo.Size = new Size(753, 22);
            txtMailTo.TabIndex = 10;

            // txtMailFrom
            txtMailFrom.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtMailFrom.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtMailFrom.Location = new Point(142, 153);
            txtMailFrom.Name = "txtMailFrom";
            txtMailFrom.Size = new Size(753, 22);
            txtMailFrom.TabIndex = 12;

            // txtSmtpServer
            txtSmtpServer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtSmtpServer.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtSmtpServer.Location = new Point(142, 16);
            txtSmtpServer.Name = "txtSmtpServer";
            txtSmtpServer.Size = new Size(566, 22);
            txtSmtpServer.TabIndex = 1;

            // lblSmtpPort
            lblSmtpPort.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblSmtpPort.AutoSize = true;
            lblSmtpPort.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblSmtpPort.Location = new Point(714, 19);
            lblSmtpPort.Name = "lblSmtpPort";
            lblSmtpPort.Size = new Size(132, 16);
            lblSmtpPort.TabIndex = 2;
            lblSmtpPort.Text = "Port Number (SMTP)";

            // lblMailFrom
            lblMailFrom.AutoSize = true;
            lblMailFrom.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblMailFrom.Location = new Point(15, 153);
            lblMailFrom.Name = "lblMailFrom";
            lblMailFrom.Size = new Size(67, 16);
            lblMailFrom.TabIndex = 11;
            lblMailFrom.Text = "Mail From";

            // lblMailTo
            lblMailTo.AutoSize = true;
            lblMailTo.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblMailTo.Location = new Point(15, 127);
            lblMailTo.Name = "lblMailTo";
            lblMailTo.Size = new Size(56, 16);
            lblMailTo.TabIndex = 9;
            lblMailTo.Text = "Mail To ";

            // lblSmtpServer
            lblSmtpServer.AutoSize = true;
            lblSmtpServer.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblSmtpServer.Location = new Point(15, 19);
            lblSmtpServer.Name = "lblSmtpServer";
            lblSmtpServer.Size = new Size(125, 16);
            lblSmtpServer.TabIndex = 0;
            lblSmtpServer.Text = "Mail Server (SMTP)";

            // btnClose
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnClose.Location = new Point(852, 659);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(78, 23);
            btnClose.TabIndex = 6;
            btnClose.Text = "&Close";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += new EventHandler(btnClose_Click);

            // btnCancel
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnCancel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnCancel.Location = new Point(96, 659);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(78, 23);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Visible = false;
            btnCancel.Click += new EventHandler(btnCancel_Click);

            // btnLogFiles
            btnLogFiles.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnLogFiles.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnLogFiles.Location = new Point(96, 659);
            btnLogFiles.Name = "btnLogFiles";
            btnLogFiles.Size = new Size(78, 23);
            btnLogFiles.TabIndex = 3;
            btnLogFiles.Text = "&Log Files";
            btnLogFiles.UseVisualStyleBackColor = true;
            btnLogFiles.Click += new EventHandler(btnLogFiles_Click);

            // btnStartTaskScheduler
            btnStartTaskScheduler.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnStartTaskScheduler.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnStartTaskScheduler.Location = new Point(346, 659);
            btnStartTaskScheduler.Name = "btnStartTaskScheduler";
            btnStartTaskScheduler.Size = new Size(160, 23);
            btnStartTaskScheduler.TabIndex = 5;
            btnStartTaskScheduler.Text = "S&tart Task Scheduler";
            btnStartTaskScheduler.UseVisualStyleBackColor = true;
            btnStartTaskScheduler.Click += new EventHandler(btnStartTaskScheduler_Click);

            // btnCreateScheduledTask
            btnCreateScheduledTask.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnCreateScheduledTask.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnCreateScheduledTask.Location = new Point(180, 659);
            btnCreateScheduledTask.Name = "btnCreateScheduledTask";
            btnCreateScheduledTask.Size = new Size(160, 23);
            btnCreateScheduledTask.TabIndex = 4;
            btnCreateScheduledTask.Text = "C&reate Scheduled Task";
            btnCreateScheduledTask.UseVisualStyleBackColor = true;
            btnCreateScheduledTask.Click += new EventHandler(btnCreateScheduledTask_Click);

            // checkForProductUpdatesToolStripMenuItem
            checkForProductUpdatesToolStripMenuItem.Name = "checkForProductUpdatesToolStripMenuItem";
            checkForProductUpdatesToolStripMenuItem.Size = new Size(225, 22);
            checkForProductUpdatesToolStripMenuItem.Text = "Check for Updates...";
            checkForProductUpdatesToolStripMenuItem.Click += new EventHandler(checkForProductUpdatesToolStripMenuItem_Click);

            // Form1
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(944, 687);
            Controls.Add(btnStartTaskScheduler);
            Controls.Add(btnCreateScheduledTask);
            Controls.Add(btnLogFiles);
            Controls.Add(MenuStrip1);
            Controls.Add(btnProcess);
            Controls.Add(TabConfig);
            Controls.Add(btnClose);
            Controls.Add(btnCancel);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MinimumSize = new Size(818, 662);
            Name = "Form1";
            Text = "Form1";
            FormClosing += new FormClosingEventHandler(Form1_FormClosing);
            FormClosed += new FormClosedEventHandler(Form1_FormClosed);
            Load += new EventHandler(Form1_Load);
            Shown += new EventHandler(Form1_Shown);
            tabServer.ResumeLayout(false);
            tabServer.PerformLayout();
            groupTranactionSize.ResumeLayout(false);
            groupTranactionSize.PerformLayout();
            groupTargetDatabaseServerSettings.ResumeLayout(false);
            groupTargetDatabaseServerSettings.PerformLayout();
            groupSourceDatabaseServerSettings.ResumeLayout(false);
            groupSourceDatabaseServerSettings.PerformLayout();
            tabLog.ResumeLayout(false);
            tabLog.PerformLayout();
            MenuStrip1.ResumeLayout(false);
            MenuStrip1.PerformLayout();
            TabConfig.ResumeLayout(false);
            tabDatabases.ResumeLayout(false);
            tabDatabases.PerformLayout();
            ((ISupportInitialize)dgDatabases).EndInit();
            Tabemail.ResumeLayout(false);
            Tabemail.PerformLayout();
            gpbEmail.ResumeLayout(false);
            gpbEmail.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
