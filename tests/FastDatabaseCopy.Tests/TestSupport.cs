using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

// The WinForms jobs share one display and Properties.Settings.Default, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FastDatabaseCopy.Tests
{
    /// <summary>
    /// Answers the modal dialogs that a job opens, in order (Cancel once the answers run out), and
    /// keeps their texts: a message box's message, else the dialog's title and controls' texts.
    /// Fill, when set, is done to each dialog before it is answered.
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        private readonly Timer _timer = new Timer { Interval = 100 };
        private readonly Queue<DialogResult> _answers;
        public readonly List<string> Texts = new List<string>();
        public Action<Form> Fill;

        public Dialogs(params DialogResult[] answers)
        {
            _answers = new Queue<DialogResult>(answers);
            _timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
                    Texts.Add((string)text ?? form.Text + " " + string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)));
                    Fill?.Invoke(form);
                    form.DialogResult = _answers.Count > 0 ? _answers.Dequeue() : DialogResult.Cancel;
                }
            };
            _timer.Start();
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }

    internal static class Repo
    {
        /// <summary>
        /// A path in the repository, from the test's bin/Debug/net48 folder.
        /// </summary>
        public static string Path(params string[] parts)
        {
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(new[] { AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", ".." }.Concat(parts).ToArray()));
        }
    }

    internal static class ProgramSettings
    {
        /// <summary>
        /// Puts the program's own FastDatabaseCopy.exe.config in force for the user settings, with
        /// their store in the tests' folder. Mono's settings provider takes the configuration
        /// beside the entry assembly, which here is the test host. Properties.Settings.Default.Reload()
        /// then reads the values back from the store, as the next start does.
        /// </summary>
        public static void Use()
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var provider = Properties.Settings.Default.Providers["LocalFileSettingsProvider"];
            var store = provider.GetType().GetField("impl", flags).GetValue(provider);
            store.GetType().GetMethod("CreateExeMap", flags).Invoke(store, null);
            var map = (ExeConfigurationFileMap)store.GetType().GetField("exeMapCurrent", flags).GetValue(store);
            map.ExeConfigFilename = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FastDatabaseCopy.exe.config");
            map.LocalUserConfigFilename = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "user.config");
            map.RoamingUserConfigFilename = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "roaming.config");
        }
    }

    /// <summary>
    /// Reaches Form1's private members, as its own event handlers do.
    /// </summary>
    internal static class Private
    {
        private const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

        public static object Call(object target, string method, params object[] args)
        {
            var info = target.GetType().GetMethods(Flags).Single(m => m.Name == method && m.GetParameters().Length == args.Length);
            try
            {
                var result = info.Invoke(target, args);
                return info.GetParameters().Any(p => p.IsOut) ? args : result;
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static T Get<T>(object target, string field)
        {
            var info = target.GetType().GetField(field, Flags);
            return (T)(info != null ? info.GetValue(target) : target.GetType().GetProperty(field, Flags).GetValue(target));
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, Flags).SetValue(target, value);
        }
    }
}
