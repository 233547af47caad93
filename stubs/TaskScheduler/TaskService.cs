// Stand-in for the TaskScheduler package's TaskService and TaskFolder, and for Windows' Task
// Scheduler service, for this project's runs and tests. Each registered task is kept as one XML
// file, named after the task, in a folder of its own under the local application data folder.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    public class TaskService
    {
        public static TaskService Instance { get; } = new TaskService();

        // The stand-in's service is a folder, which is always there to be used.
        public bool Connected => true;

        // Only the root folder exists.
        public TaskFolder GetFolder(string folderName)
        {
            return new TaskFolder();
        }

        public TaskDefinition NewTask()
        {
            return new TaskDefinition();
        }
    }

    public class Task
    {
        internal Task(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class TaskFolder
    {
        internal static string StorePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TaskScheduler");

        public Task[] GetTasks(Regex filter)
        {
            return TaskFiles()
                .Select(file => new Task(NameOf(file)))
                .Where(task => filter == null || filter.IsMatch(task.Name))
                .ToArray();
        }

        // Task names are compared ignoring case, as Windows does.
        public void DeleteTask(string name, bool exceptionOnNotExists)
        {
            var file = TaskFiles().FirstOrDefault(f => string.Equals(NameOf(f), name, StringComparison.OrdinalIgnoreCase));
            if (file != null)
                File.Delete(file);
            else if (exceptionOnNotExists)
                throw new FileNotFoundException("The task '" + name + "' does not exist.");
        }

        public Task RegisterTaskDefinition(string path, TaskDefinition definition)
        {
            DeleteTask(path, false);
            Directory.CreateDirectory(StorePath);
            var xml = new XElement("Task",
                new XAttribute("Name", path),
                new XElement("RegistrationInfo",
                    new XAttribute("Description", definition.RegistrationInfo.Description ?? string.Empty),
                    new XAttribute("Author", definition.RegistrationInfo.Author ?? string.Empty)),
                new XElement("Settings", new XAttribute("Enabled", definition.Settings.Enabled)),
                new XElement("Triggers", definition.Triggers.Select(t => t.ToXml())),
                new XElement("Actions", definition.Actions.Select(a => a.ToXml())));
            File.WriteAllText(Path.Combine(StorePath, path + ".xml"), xml.ToString());
            return new Task(path);
        }

        private static string[] TaskFiles()
        {
            return Directory.Exists(StorePath) ? Directory.GetFiles(StorePath, "*.xml") : new string[0];
        }

        private static string NameOf(string file)
        {
            return (string)XElement.Load(file).Attribute("Name");
        }
    }
}
