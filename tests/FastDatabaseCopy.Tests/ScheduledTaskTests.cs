/*
 * Drives Form1's private CreateTask through reflection, with Dialogs answering each modal dialog
 * in turn, and reads back the task file under the local application data TaskScheduler folder. The
 * same task name is registered twice with different settings files, so the second run meets the
 * existing task and replaces it. A settings file that does not exist must then give one error
 * message. The finally block removes the temp folder and task file even when an assertion fails.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace FastDatabaseCopy.Tests
{
    public class ScheduledTaskTests
    {
        /// <summary>
        /// This file name must match the task name set on txtTaskName below.
        /// </summary>
        private static readonly string TaskFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TaskScheduler", "FDC Test Task.xml");

        [Fact]
        public void CreateTaskRegistersTheSettingsFileRunAndReplacesItWhenAsked()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each run gets its own folder.
            var folder = Path.Combine(Path.GetTempPath(), "fdc-task-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using (var form = new Form1())
                {
                    form.txtTaskName.Text = "FDC Test Task";
                    foreach (var name in new[] { "first.xml", "second.xml" })
                    {
                        form.txtSettingsFile.Text = Path.Combine(folder, name);
                        // The file has to exist, since the missing.xml case below is refused.
                        File.WriteAllText(form.txtSettingsFile.Text, "<SETTINGS />");
                        // A second run finds the task and is answered Yes to replace it; the offer
                        // to start the Task Scheduler is answered No.
                        using (var dialogs = new Dialogs(name == "first.xml" ? new[] { DialogResult.No } : new[] { DialogResult.Yes, DialogResult.No }))
                        {
                            Private.Call(form, "CreateTask");
                            // The first dialog reports creation on the first run and the existing
                            // task on the second.
                            Assert.Contains(name == "first.xml" ? "has been created" : "already exists", dialogs.Texts[0]);
                            Assert.Contains("has been created", dialogs.Texts[dialogs.Texts.Count - 1]);
                        }
                        // This is read after each run, so the second pass checks that the task now
                        // holds second.xml's path.
                        var task = File.ReadAllText(TaskFile);
                        Assert.Contains(Application.ExecutablePath, task);
                        Assert.Contains(form.txtSettingsFile.Text, task);
                    }

                    form.txtSettingsFile.Text = Path.Combine(folder, "missing.xml");
                    using (var dialogs = new Dialogs(DialogResult.OK))
                    {
                        Private.Call(form, "CreateTask");
                        // Assert.Single fails if any further dialog opened, so the missing file
                        // must end the call after its one message.
                        Assert.Contains("must exist", Assert.Single(dialogs.Texts));
                    }
                }
            }
            finally
            {
                File.Delete(TaskFile);
                Directory.Delete(folder, true);
            }
        }
    }
}
