/*
 * Runs a server process through dotnet on a free port, with its own temp data folder and an sa
 * login, and gives tests helpers to connect and run SQL against it. The constructor blocks until
 * the process prints a line starting with "listening", so connections can be made as soon as it
 * returns. Server() and Open() both use Name and Password. Open makes each connection without
 * pooling. Dispose kills the process, waits for it to exit, then deletes the data folder.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;

namespace FastDatabaseCopy.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in (stubs/SqlServer) on a free port with a data folder of its
    /// own, and stops it at the end.
    /// </summary>
    public sealed class SqlServerStandIn : IDisposable
    {
        public const string Password = "Copy-test-1";
        /// <summary>
        /// The GUID keeps each instance's data apart from other runs.
        /// </summary>
        private readonly string _data = Path.Combine(Path.GetTempPath(), "fdc-sql-" + Guid.NewGuid().ToString("N"));
        private readonly Process _process;
        public readonly string Name;

        public SqlServerStandIn()
        {
            var port = SmtpTestServer.FreePort();
            var dll = Repo.Path("stubs", "SqlServer", "bin", "Debug", "net10.0", "SqlServerStandIn.dll");
            // The DLL and data paths are quoted because the temp path may contain spaces, and
            // standard output is redirected so the loop below can read it.
            _process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + port + " --data \"" + _data + "\" --user sa --password " + Password) { UseShellExecute = false, RedirectStandardOutput = true });
            // The empty body discards startup lines until the ready line appears.
            for (var line = _process.StandardOutput.ReadLine(); !line.StartsWith("listening"); line = _process.StandardOutput.ReadLine())
            {
            }
            Name = "127.0.0.1," + port;
        }

        public ServerSettings Server()
        {
            return new ServerSettings { Name = Name, LoginId = "sa", ClearPassword = Password };
        }

        public SqlConnection Open(string database)
        {
            var conn = new SqlConnection(new SqlConnectionStringBuilder { DataSource = Name, UserID = "sa", Password = Password, InitialCatalog = database, Pooling = false }.ConnectionString);
            conn.Open();
            return conn;
        }

        public void Execute(string database, params string[] batches)
        {
            using (var conn = Open(database))
            {
                // Batches run in order as separate commands, and a failing batch throws before
                // later ones run.
                foreach (var batch in batches) new SqlCommand(batch, conn).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Every row of the query, each value as text.
        /// </summary>
        public List<string> Rows(string database, string query)
        {
            var rows = new List<string>();
            using (var conn = Open(database))
            using (var sdr = new SqlCommand(query, conn).ExecuteReader())
            {
                while (sdr.Read())
                {
                    var values = new object[sdr.FieldCount];
                    sdr.GetValues(values);
                    // string.Join writes DBNull as empty text, so a row (1, 'a', NULL) becomes
                    // "1|a|".
                    rows.Add(string.Join("|", values));
                }
            }
            return rows;
        }

        public void Dispose()
        {
            // The process must have exited before its data folder is deleted, as it may still hold
            // files there.
            _process.Kill();
            _process.WaitForExit();
            Directory.Delete(_data, true);
        }
    }
}
