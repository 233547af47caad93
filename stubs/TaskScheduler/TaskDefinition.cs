// Stand-in for the TaskScheduler package's task definition classes, for this project's runs and
// tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    [Flags]
    public enum DaysOfTheWeek : short
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64,
        AllDays = 127
    }

    public enum TaskInstancesPolicy
    {
        Parallel,
        Queue,
        IgnoreNew,
        StopExisting
    }

    public class TaskDefinition
    {
        public RegistrationInfo RegistrationInfo { get; } = new RegistrationInfo();
        public TaskSettings Settings { get; } = new TaskSettings();
        public List<Trigger> Triggers { get; } = new List<Trigger>();
        public ActionCollection Actions { get; } = new ActionCollection();
    }

    public class RegistrationInfo
    {
        public string Description { get; set; }
        public string Author { get; set; }
    }

    /// <summary>
    /// Unlike a definition from the library's NewTask, which starts from Windows' defaults (such as
    /// a 72-hour ExecutionTimeLimit, with demand start and hard terminate allowed), every setting
    /// here but Enabled starts at its type's default: a zero time limit and false.
    /// </summary>
    public class TaskSettings
    {
        public bool Enabled { get; set; } = true;
        public bool Hidden { get; set; }
        public TimeSpan ExecutionTimeLimit { get; set; }
        public TaskInstancesPolicy MultipleInstances { get; set; }
        public bool DisallowStartIfOnBatteries { get; set; }
        public bool AllowHardTerminate { get; set; }
        public bool StartWhenAvailable { get; set; }
        public bool RunOnlyIfNetworkAvailable { get; set; }
        public bool AllowDemandStart { get; set; }
        public bool RunOnlyIfIdle { get; set; }
        public bool WakeToRun { get; set; }
        public ProcessPriorityClass Priority { get; set; }
        public IdleSettings IdleSettings { get; } = new IdleSettings();
    }

    public class IdleSettings
    {
        public bool StopOnIdleEnd { get; set; }
        public bool RestartOnIdle { get; set; }
    }

    public abstract class Trigger
    {
        public bool Enabled { get; set; } = true;
        public DateTime StartBoundary { get; set; }

        internal abstract XElement ToXml();
    }

    public class WeeklyTrigger : Trigger
    {
        public WeeklyTrigger(DaysOfTheWeek daysOfWeek, short weeksInterval)
        {
            DaysOfWeek = daysOfWeek;
            WeeksInterval = weeksInterval;
        }

        public DaysOfTheWeek DaysOfWeek { get; set; }
        public short WeeksInterval { get; set; }

        internal override XElement ToXml()
        {
            return new XElement("WeeklyTrigger",
                new XAttribute("Enabled", Enabled),
                new XAttribute("StartBoundary", StartBoundary.ToString("s")),
                new XAttribute("WeeksInterval", WeeksInterval),
                new XAttribute("DaysOfWeek", DaysOfWeek));
        }
    }

    public class ActionCollection : List<ExecAction>
    {
        public ExecAction Add(string path, string arguments, string workingDirectory)
        {
            var action = new ExecAction { Path = path, Arguments = arguments, WorkingDirectory = workingDirectory };
            Add(action);
            return action;
        }
    }

    public class ExecAction
    {
        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }

        internal XElement ToXml()
        {
            return new XElement("Exec",
                new XAttribute("Path", Path ?? string.Empty),
                new XAttribute("Arguments", Arguments ?? string.Empty),
                new XAttribute("WorkingDirectory", WorkingDirectory ?? string.Empty));
        }
    }
}
