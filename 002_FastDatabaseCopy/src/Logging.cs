/*
 * Collects progress and error messages for a run and sends them to up to three places: an optional
 * TextBox plus an in-memory copy via Screen, a timestamped log file via Append, and the Windows
 * event log or message boxes via the static helpers. Error and warning entries get a status prefix
 * and raise the Errors and Warnings flags that decide ExitCode. Nesting indents each entry by four
 * spaces per level, and callers raise and restore it around nested work. Once LogFilePath is set,
 * the first Append creates a uniquely named file unless LogFileName is already set, and later
 * appends and LogFileContents reuse that file. BinaryExponentialBackoff waits between retries
 * while polling Canceled.
 */
using System.Collections.Generic;

namespace FastDatabaseCopy
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using System.Reflection;

    public class Logging
    {
        [Obfuscation(Exclude = true)]
        public enum LogLevel { Summary, Detail };

        public LogLevel Level { get; set; }

        /// <summary>
        /// LogFilePath is left null, so Append writes nothing until a caller sets it; Delay and
        /// MaximumDelay start at zero, which makes BinaryExponentialBackoff refuse to wait at all.
        /// </summary>
        public Logging()
        {
            LogFileName = null;
            TextBox = null;
            Level = LogLevel.Detail;
            Canceled = false;
            LastWaitTime = 0;
            Nesting = 0;
        }

        /// <summary>
        /// Indent level; each unit adds four spaces before Append and Screen lines.
        /// </summary>
        public int Nesting { get; set; }
        /// <summary>
        /// Full path of the current log file; once set, Append appends to it instead of creating a
        /// new file.
        /// </summary>
        public string LogFileName { get; set; }
        public string LogFilePath { get; set; }
        public bool Canceled { get; set; }
        /// <summary>
        /// Base wait and cap for BinaryExponentialBackoff, both counted in minutes because each
        /// unit is slept as sixty one-second steps.
        /// </summary>
        public int Delay { get; set; }
        public int MaximumDelay { get; set; }

        private TextBox _textBox;

        /// <summary>
        /// Every Screen line is kept here, each preceded by a newline, regardless of how the
        /// TextBox is trimmed.
        /// </summary>
        private readonly StringBuilder _sbScreen = new StringBuilder();

        /// <summary>
        /// Assigning a box clears it so it shows only this log's output; null is accepted.
        /// </summary>
        public TextBox TextBox
        {
            get => _textBox;
            set
            {
                _textBox = value;
                _textBox?.Clear();
            }
        }

        public bool Errors { get; set; }
        public bool Warnings { get; set; }
        
        public enum ExitCodes
        {
            Success = 0,
            Notes = 1,
            Fail = 2
        };

        /// <summary>
        /// Errors win over Warnings: any error gives Fail (2), only warnings give Notes (1), and
        /// neither gives Success (0).
        /// </summary>
        public ExitCodes ExitCode => Errors ? ExitCodes.Fail : Warnings ? ExitCodes.Notes : ExitCodes.Success;

        /// <summary>
        /// Rebuilt on each call from Nesting; Nesting 2 yields eight spaces, and zero or a negative
        /// value yields an empty string.
        /// </summary>
        private string Indent
        {
            get
            {
                string result = string.Empty;
                for (int i = 0; i < Nesting; ++i)
                {
                    result += "    ";
                }
                return result;
            }
        }

        /// <summary>
        /// Prefixes and flags errors and warnings like Append but writes only to the screen, never
        /// to the log file; other entry types pass through unchanged.
        /// </summary>
        public void Screen(string line, EventLogEntryType entryType)
        {
            switch (entryType)
            {
                case EventLogEntryType.Error:
                    line = Properties.Resources.STATUS_FAIL + ": " + MapMessage(line);
                    Errors = true;
                    break;
                case EventLogEntryType.Warning:
                    line = Properties.Resources.STATUS_WARNING + ": " + MapMessage(line);
                    Warnings = true;
                    break;
                // All the other EventLogEntryTypes fall through.
                default:
                    break;
            }
            Screen(line);
        }

        /// <summary>
        /// Writes one line to the log file, opening and closing the file on each call so it never
        /// stays locked; nothing is written while LogFilePath is empty, but the Errors and Warnings
        /// flags are still raised.
        /// </summary>
        public void Append(string line, EventLogEntryType entryType)
        {
            switch (entryType)
            {
                case EventLogEntryType.Error:
                    line = Properties.Resources.STATUS_FAIL + ": " + MapMessage(line);
                    Errors = true;
                    break;
                case EventLogEntryType.Warning:
                    line = Properties.Resources.STATUS_WARNING + ": " + MapMessage(line);
                    Warnings = true;
                    break;
                // All the other EventLogEntryTypes fall through.
                default:
                    break;
            }
            line = Indent + line;

            if (!string.IsNullOrEmpty(LogFilePath))
            {
                using (var fs = CreateFileWithUniqueName())
                {
                    if (fs == null) return;
                    using (var w = new StreamWriter(fs))
                    {
                        w.WriteLine(line);
                        w.Flush();
                    }
                }
            }
        }

        /// <summary>
        /// Walks the exception and all its inner exceptions, and splits multi-line messages so each
        /// line gets its own status prefix and indent.
        /// </summary>
        public void Append(Exception ex)
        {
            while (ex != null)
            {
                foreach (var message in ex.Message.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None))
                {
                    Append(message, EventLogEntryType.Error);
                }
                ex = ex.InnerException;
            }
        }

        public void Append(string line)
        {
            Append(line, EventLogEntryType.Information);
        }

        /// <summary>
        /// Only the outer exception is logged; each message line is wrapped in the ERROR_EXCEPTION
        /// format together with the method name.
        /// </summary>
        public void Append(string method, Exception ex)
        {
            foreach (var message in ex.Message.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None))
            {
                Append(string.Format(Properties.Resources.ERROR_EXCEPTION, method, MapMessage(message)), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Screen counterpart of Append(Exception), with the same walk through inner exceptions.
        /// </summary>
        public void Screen(Exception ex)
        {
            while (ex != null)
            {
                foreach (var message in ex.Message.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None))
                {
                    Screen(message, EventLogEntryType.Error);
                }
                ex = ex.InnerException;
            }
        }

        /// <summary>
        /// The TextBox has a MaxLength limit, so the oldest lines are dropped until the new one
        /// fits. With MaxLength 100, 95 characters shown and a 12-character line including its
        /// newline, the first shown line is removed and the check repeats. If no line break is left
        /// and there is still no room, the box is cleared and the new line is written without its
        /// leading newline, cut to MaxLength.
        /// </summary>
        public void Screen(string line)
        {
            _sbScreen.Append(Environment.NewLine + Indent + line);
            if (TextBox == null) return;
            if (TextBox.TextLength == 0)
            {
                TextBox.Text = Indent + line;
                TextBox.Refresh();
                Application.DoEvents();
                return;
            }
            line = Indent + line;
            var original = line;
            line = Environment.NewLine + line;
            var maxLength = TextBox.MaxLength;

            for (long len = line.Length + TextBox.Text.Length; len > maxLength; len = line.Length + TextBox.Text.Length)
            {
                var lineFeed = TextBox.Text.IndexOf(Environment.NewLine, StringComparison.Ordinal);
                if (lineFeed >= 0)
                {
                    TextBox.Text = TextBox.Text.Substring(lineFeed + Environment.NewLine.Length);
                    continue;
                }

                TextBox.Text = string.Empty;
                line = original.Length > maxLength ? original.Substring(0, maxLength) : original;
            }
            TextBox.AppendText(line);
            TextBox.Refresh();
            Application.DoEvents();
        }

        public void Screen(string method, Exception ex)
        {
            Screen(string.Format(Properties.Resources.ERROR_EXCEPTION, method, MapMessage(ex.Message)));
        }

        /// <summary>
        /// Returns a stream ready for writing: the remembered LogFileName opened for append, or a
        /// new file named from the current time to the millisecond, with " (1)", " (2)" and so on
        /// added when that name is taken. Throws when the path is empty or all maxAttempts names
        /// are in use.
        /// </summary>
        private FileStream CreateFileWithUniqueName(int maxAttempts = 1024)
        {
            if (string.IsNullOrEmpty(LogFilePath))
                throw new Exception("Logfile path cannot be null, or blank.");

            if (LogFileName != null)
            {
                return new FileStream(
                    LogFileName,
                    FileMode.Append,    // We do not want to overwrite/truncate an existing file.
                    FileAccess.Write
                    );
            }

            if (!Directory.Exists(LogFilePath))
                Directory.CreateDirectory(LogFilePath);

            string uniqueName = $"{DateTime.Now:yyyyMMddHHmmssfff}.log";
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(uniqueName);
            string extension = Path.GetExtension(uniqueName);

            // A snapshot of existing full paths lets known names be skipped without a failed open;
            // files created after the snapshot are still caught by CreateNew.
            HashSet<string> filenames = new HashSet<string>(Directory.GetFiles(LogFilePath));
            for (int i = 0; i < maxAttempts; ++i)
            {
                string fileName = i == 0 ? uniqueName : $"{fileNameWithoutExtension} ({i}){extension}";
                string fullPath = Path.Combine(LogFilePath, fileName);

                if (filenames.Contains(fullPath))
                    continue;

                try
                {
                    FileStream fs = new FileStream(fullPath, FileMode.CreateNew, FileAccess.Write);
                    // Remembering the name makes every later Append write to this same file.
                    LogFileName = fullPath;
                    return fs;
                }
                catch (DirectoryNotFoundException)
                {
                    throw;
                }
                catch (DriveNotFoundException)
                {
                    throw;
                }
                catch (IOException)
                {
                    // A file with the same name already exists on disk. Try again...
                    continue;
                }
            }
            throw new Exception($"Could not create unique filename in {maxAttempts} attempts");
        }

        /// <summary>
        /// GetCommandLineArgs includes the program path, so exactly one argument means unattended;
        /// no arguments or more than one count as interactive.
        /// </summary>
        public static bool Interactive
        {
            get
            {
                var args = Environment.GetCommandLineArgs();
                return args.Length != 2;
            }
        }

        public static void DisplayMessage(string message)
        {
            if (Interactive)
                MessageBox.Show(MapMessage(message), Properties.Resources.MSG_TITLE_INFORMATION, MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                WriteToEventLog(message, EventLogEntryType.Information);
        }

        public static void DisplayError(string error)
        {
            if (Interactive)
                MessageBox.Show(MapMessage(error), Properties.Resources.MSG_TITLE_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
                WriteToEventLog(error, EventLogEntryType.Error);
        }

        public static void DisplayException(string method, Exception ex)
        {
            DisplayError(string.Format(Properties.Resources.ERROR_EXCEPTION, method, MapMessage(ex.Message)));
        }

        /// <summary>
        /// Any message containing "protected memory" in any letter case is replaced by a
        /// product-specific resource text; all other messages pass through unchanged.
        /// </summary>
        public static string MapMessage(string sMessage)
        {
            if (sMessage.ToLowerInvariant().Contains("protected memory".ToLowerInvariant()))
                return string.Format(Properties.Resources.MSG_PROTECT_THE_INNOCENT, Application.ProductName);
            return sMessage;
        }

        /// <summary>
        /// In interactive mode entries become message boxes; DisplayMessage and DisplayError only
        /// call back here when not interactive, so the calls cannot loop. Otherwise the event
        /// source named after the product is registered on first use.
        /// </summary>
        public static void WriteToEventLog(string sEntry, EventLogEntryType entryType)
        {
            if (Interactive)
                {
                    if (entryType == EventLogEntryType.Information)
                        DisplayMessage(sEntry);
                    else
                        DisplayError(sEntry);
                    return;
                }
                try
                {
                    if (!EventLog.SourceExists(Application.ProductName))
                        EventLog.CreateEventSource(Application.ProductName, "Application");
                    using (EventLog log = new EventLog { Source = Application.ProductName })
                    {
                        log.WriteEntry(sEntry, entryType);
                    }
                }
                catch
                {  // eat the Exception - there's really nothing we can do to report this error.
                }
        }

        private int LastWaitTime { get; set; }

        /// <summary>
        /// Pumps pending UI messages before reading Canceled, so a cancel click handled on this
        /// thread is seen while a long loop is running.
        /// </summary>
        public bool CancelButtonPressed
        {
            get
            {
                Application.DoEvents();
                return Canceled;
            }
        }

        /// <summary>
        /// Waits Delay times two to the power retries minutes, capped at MaximumDelay, and returns
        /// false on cancel or when the previous wait already reached the cap. With Delay 1 and
        /// MaximumDelay 10, retries 1 to 3 wait 2, 4 and 8 minutes, retry 4 waits the capped 10,
        /// and retry 5 logs an error and returns false without waiting. Retry 1 resets the history
        /// so a new sequence starts fresh.
        /// </summary>
        public bool BinaryExponentialBackoff(int retries)
        {
            int delay = Delay;
            if (retries == 1)
                LastWaitTime = 0;
            for (var r = 1; r <= retries; ++r)
                delay += delay;
            if (LastWaitTime >= MaximumDelay)
            {
                Append(string.Format(Properties.Resources.MSG_MAXIMUM_WAIT_TIME, MaximumDelay), EventLogEntryType.Error);
                return false;
            }
            if (delay > MaximumDelay)
                delay = MaximumDelay;
            LastWaitTime = delay;
            Append(string.Format(Properties.Resources.MSG_WAITING, delay));
            // Sleeping in one-second steps lets a cancel take effect within about a second instead
            // of after the full wait.
            for (var m = 1; m <= (delay); ++m)
            {
                for (var s = 1; s <= 60; ++s)
                {
                    System.Threading.Thread.Sleep(1000);
                    if (CancelButtonPressed) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the whole current log file, or returns empty before the first Append has created
        /// one; AppendLine rewrites line endings to Environment.NewLine.
        /// </summary>
        public string LogFileContents
        {
            get
            {
                if (string.IsNullOrEmpty(LogFileName))
                    return string.Empty;
                var sb = new StringBuilder();
                using (var tr = new StreamReader(LogFileName))
                {
                    while (tr.ReadLine() is string line)
                    {
                        sb.AppendLine(line);
                    }
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Starts with a newline because Screen puts one before every line.
        /// </summary>
        public string LogScreenContents
        {
            get
            {
                return _sbScreen.ToString();
            }
        }
    }
}
