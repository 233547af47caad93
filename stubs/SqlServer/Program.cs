// Part of a stand-in for Microsoft SQL Server, for this project's runs and tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        /// <summary>
        /// Only this one login, set from the command line, is known here, whereas SQL Server checks
        /// a client against all of its logins.
        /// </summary>
        public static string User = "sa", Password = "";

        static void Main(string[] args)
        {
            int port = 1433;
            string data = "data";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": data = args[i + 1]; break;
                    case "--user": User = args[i + 1]; break;
                    case "--password": Password = args[i + 1]; break;
                }
            }
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            SQLitePCL.Batteries_V2.Init();
            Databases.Init(data);
            // Binding to the loopback address takes connections from this machine only, while SQL
            // Server's TCP listener can also accept clients on other hosts.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + port);
            for (int spid = 51; ; spid++)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                new Thread(new Session(client, spid).Run) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>The databases (one SQLite file each in the data folder) and the sessions using them.</summary>
    static class Databases
    {
        private static readonly object Gate = new object();
        private static readonly List<Session> Sessions = new List<Session>();
        private static readonly Dictionary<string, Session> SingleUser = new Dictionary<string, Session>(StringComparer.OrdinalIgnoreCase);
        private static string _dir;

        public static void Init(string dir)
        {
            _dir = Path.GetFullPath(dir);
            Directory.CreateDirectory(_dir);
            if (Find("master") == null) Create("master");
        }

        public static string PathOf(string name) => Path.Combine(_dir, name + ".sqlite");

        /// <summary>The database's name as stored, or null when there is none by that name.</summary>
        public static string Find(string name) =>
            Directory.GetFiles(_dir, "*.sqlite").Select(Path.GetFileNameWithoutExtension)
                .FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));

        public static void Create(string name)
        {
            lock (Gate)
            {
                if (Find(name) != null) throw new SqlError(1801, 16, 3, $"Database '{name}' already exists. Choose a different database name.");
                File.WriteAllBytes(PathOf(name), new byte[0]);
            }
        }

        /// <summary>Makes name the session's database, unless another session holds it in single-user mode.</summary>
        public static void Use(Session s, string name)
        {
            lock (Gate)
            {
                var found = Find(name) ?? throw new SqlError(4060, 11, 1, $"Cannot open database \"{name}\" requested by the login. The login failed.");
                if (SingleUser.TryGetValue(found, out var holder) && holder != s && !holder.Gone)
                {
                    throw new SqlError(924, 14, 1, $"Database '{found}' is already open and can only have one user at a time.");
                }
                s.Database = found;
                if (!Sessions.Contains(s)) Sessions.Add(s);
            }
        }

        public static void SetSingleUser(Session s, string name)
        {
            lock (Gate)
            {
                var found = Existing(name);
                // Any other live session on the database makes this fail at once, whatever WITH
                // clause the statement carried, whereas SQL Server with ROLLBACK IMMEDIATE
                // disconnects those sessions and goes ahead.
                if (Sessions.Any(o => o != s && !o.Gone && string.Equals(o.Database, found, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new SqlError(5070, 16, 2, $"Database state cannot be changed while other users are using the database '{found}'")
                    {
                        Next = AlterFailed()
                    };
                }
                SingleUser[found] = s;
            }
        }

        public static void SetMultiUser(Session s, string name)
        {
            lock (Gate)
            {
                SingleUser.Remove(Existing(name));
            }
        }

        public static void Leave(Session s)
        {
            lock (Gate)
            {
                Sessions.Remove(s);
                foreach (var key in SingleUser.Where(p => p.Value == s).Select(p => p.Key).ToList()) SingleUser.Remove(key);
            }
        }

        private static string Existing(string name) =>
            Find(name) ?? throw new SqlError(5011, 14, 5, $"User does not have permission to alter database '{name}', the database does not exist, or the database is not in a state that allows access checks.")
            {
                Next = AlterFailed()
            };

        private static SqlError AlterFailed() => new SqlError(5069, 16, 1, "ALTER DATABASE statement failed.");
    }
}
