using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace TaiRox.Helpers
{
    public static class Helper
    {
        public static string AppendPath(string[] parts)
        {
            return Path.Combine(parts);
        }

        public static string ElapsedTime(Stopwatch stopwatch)
        {
            return stopwatch.Elapsed.ToString(@"hh\:mm\:ss\.fff");
        }

        /// <summary>
        /// The build number counts days since 2000-01-01 and the revision two-second units, as
        /// AboutBox.BuildNumber reads them.
        /// </summary>
        public static DateTime BuildDate
        {
            get
            {
                var version = Assembly.GetExecutingAssembly().GetName().Version;
                return new DateTime(2000, 1, 1).AddDays(version.Build).AddSeconds(version.Revision * 2);
            }
        }
    }
}
