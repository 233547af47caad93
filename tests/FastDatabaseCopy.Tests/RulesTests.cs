/*
 * Unit tests that need no window. They cover the log files, exit codes, log box trimming and
 * backoff of Logging, the change tracking of Settings and its nested Email, server and Database
 * objects, and the password helpers of TripleDES.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FastDatabaseCopy.Tests
{
    public class RulesTests
    {
        [Fact]
        public void EveryRunGetsALogFileOfItsOwn()
        {
            var folder = Path.Combine(Path.GetTempPath(), "fdc-logs-" + System.Guid.NewGuid().ToString("N"));
            // All five loggers share one new folder, which does not exist until the first Append
            // creates it.
            var logs = Enumerable.Range(0, 5).Select(i => new Logging { LogFilePath = folder }).ToList();
            for (int i = 0; i < logs.Count; i++) logs[i].Append("run " + i);
            logs[0].Append("second line");

            // Each Logging picks its own file name, so five runs leave five files even in the same
            // folder.
            Assert.Equal(5, logs.Select(l => l.LogFileName).Distinct().Count());
            Assert.Equal(5, Directory.GetFiles(folder).Length);
            // Each Append adds its text plus a newline to that logger's own file only.
            Assert.Equal("run 0" + System.Environment.NewLine + "second line" + System.Environment.NewLine, logs[0].LogFileContents);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ExitCodeFollowsTheWorstEntry()
        {
            var log = new Logging();
            Assert.Equal(Logging.ExitCodes.Success, log.ExitCode);
            log.Screen("note", EventLogEntryType.Warning);
            // A warning lifts the exit code from Success to Notes, and the screen line is prefixed
            // with the STATUS_WARNING text and ": ".
            Assert.Equal(Logging.ExitCodes.Notes, log.ExitCode);
            Assert.Contains(Properties.Resources.STATUS_WARNING + ": note", log.LogScreenContents);
            log.Append("broken", EventLogEntryType.Error);
            // An error lifts the code to Fail, so the code follows the worst entry logged so far.
            Assert.Equal(Logging.ExitCodes.Fail, log.ExitCode);
        }

        [Fact]
        public void LogTabDropsTheOldestLinesAndCutsALineLongerThanTheBox()
        {
            string text = null;
            // The TextBox is made and used on a background thread, which lets the process end even
            // if Screen never returns. Join bounds the wait to 10 s.
            var screen = new Thread(() =>
            {
                using (var box = new TextBox { MaxLength = 20 })
                {
                    var log = new Logging { TextBox = box };
                    log.Screen("first");
                    log.Screen("second");
                    log.Screen("a line longer than the box");
                    text = box.Text;
                }
            }) { IsBackground = true };
            screen.Start();

            Assert.True(screen.Join(10000), "Screen did not return");
            // Only the last line is left, cut to the box's MaxLength of 20: "a line longer than
            // t".
            Assert.Equal("a line longer than t", text);
        }

        [Fact]
        public void BackoffDoublesTheWaitUpToTheMaximumThenGivesUp()
        {
            var folder = Path.Combine(Path.GetTempPath(), "fdc-backoff-" + System.Guid.NewGuid().ToString("N"));
            // Canceled is already true, so each wait ends early instead of sleeping its full time.
            var log = new Logging { LogFilePath = folder, Delay = 1, MaximumDelay = 5, Canceled = true };

            // Each wait is cut short by the cancel after its first second.
            for (int retries = 1; retries <= 3; retries++) Assert.False(log.BinaryExponentialBackoff(retries));
            // With Delay 1 and MaximumDelay 5, retries 1 to 3 log waits of 2, 4 and then 5, where
            // 8 is capped at 5. They all return false without setting Errors.
            Assert.False(log.Errors);
            // The fourth retry also returns false, but this time it sets Errors.
            Assert.False(log.BinaryExponentialBackoff(4));

            Assert.Equal(new[] { string.Format(Properties.Resources.MSG_WAITING, 2), string.Format(Properties.Resources.MSG_WAITING, 4), string.Format(Properties.Resources.MSG_WAITING, 5) },
                         File.ReadAllLines(log.LogFileName).Take(3));
            Assert.True(log.Errors);
            // With MaximumDelay 0 the first retry returns false at once.
            Assert.False(new Logging { Delay = 1, MaximumDelay = 0 }.BinaryExponentialBackoff(1));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ChangesAreTrackedOnlyWhenAValueReallyChanges()
        {
            var settings = new Settings();
            settings.Databases.Add(new Database { SourceDatabaseName = "SAMLTD", DatabaseID = "samltd" });
            settings.Changed = false;

            settings.JobName = settings.JobName;
            settings.SourceServer.ClearPassword = settings.SourceServer.ClearPassword;
            // The copied Databases list leaves out DatabaseID and still counts as equal, as does a
            // TransactionSize of -5.
            settings.Databases = settings.Databases.Select(d => new Database { SourceDatabaseName = d.SourceDatabaseName }).ToList();
            settings.TransactionSize = -5;
            Assert.False(settings.Changed);

            settings.Email.Account = "copier";
            Assert.True(settings.Changed);
            settings.Changed = false;
            // Clearing Changed on the Settings also clears it on the nested Email object.
            Assert.False(settings.Email.Changed);

            settings.Databases = new[] { new Database { SourceDatabaseName = "SAMLTD", Enabled = false } }.ToList();
            Assert.True(settings.Changed);
            settings.Changed = false;
            settings.Databases = new List<Database>();
            // Turning Enabled off counts as a change, and so does replacing the list with an empty
            // one.
            Assert.True(settings.Changed);
            settings.Changed = false;
            settings.TargetServer.Name = "TGTSRV";
            Assert.True(settings.Changed);
            settings.Changed = false;
            Assert.False(settings.TargetServer.Changed);

            var database = new Database { DatabaseID = " samltd " };
            // The DatabaseID setter trims the value and upper-cases it.
            Assert.Equal("SAMLTD", database.DatabaseID);
            database.Changed = false;
            database.DatabaseID = "samltd";
            Assert.False(database.Changed);
            database.CompanyName = null;
            // Setting CompanyName to null from unset is no change, while a padded name is trimmed
            // and does count as a change.
            Assert.False(database.Changed);
            database.CompanyName = " Sample Company ";
            Assert.Equal("Sample Company", database.CompanyName);
            Assert.True(database.Changed);
        }

        [Fact]
        public void PasswordsRoundTripAndEncodedPasswordsParse()
        {
            // A string with a non-ASCII letter and a space survives Encrypt followed by Decrypt.
            Assert.Equal("päss word", TripleDES.Decrypt(TripleDES.Encrypt("päss word")));
            // Three bytes that do not form a valid ciphertext decrypt to an empty string rather
            // than throwing.
            Assert.Equal(string.Empty, TripleDES.Decrypt(new byte[] { 1, 2, 3 }));
            // StrToPassword reads space-separated decimal byte values and skips empty gaps, and an
            // empty string gives an empty array.
            Assert.Equal(new byte[] { 1, 2, 255 }, TripleDES.StrToPassword("1 2  255"));
            Assert.Empty(TripleDES.StrToPassword(string.Empty));
        }
    }
}
