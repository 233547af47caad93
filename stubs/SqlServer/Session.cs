// Part of a stand-in for Microsoft SQL Server, for this project's runs and tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn
{
    /// <summary>One client connection: sign-on, then requests on its database until the client closes.</summary>
    sealed class Session
    {
        private const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        private const int DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;

        private static readonly string[] InformationSchema =
        {
            "TABLES (TABLE_NAME NVARCHAR(128) COLLATE NOCASE, TABLE_TYPE VARCHAR(10))",
            "COLUMNS (TABLE_NAME NVARCHAR(128) COLLATE NOCASE, COLUMN_NAME NVARCHAR(128) COLLATE NOCASE, ORDINAL_POSITION INT, IS_NULLABLE VARCHAR(3), "
                + "DATA_TYPE NVARCHAR(128), CHARACTER_MAXIMUM_LENGTH INT, NUMERIC_PRECISION TINYINT, NUMERIC_SCALE INT)",
            "TABLE_CONSTRAINTS (CONSTRAINT_NAME NVARCHAR(128) COLLATE NOCASE, TABLE_NAME NVARCHAR(128) COLLATE NOCASE, CONSTRAINT_TYPE VARCHAR(11))",
            "KEY_COLUMN_USAGE (CONSTRAINT_NAME NVARCHAR(128) COLLATE NOCASE, TABLE_NAME NVARCHAR(128) COLLATE NOCASE, COLUMN_NAME NVARCHAR(128) COLLATE NOCASE, ORDINAL_POSITION INT)"
        };

        private readonly TcpClient _client;
        private readonly Tds _tds;
        private SqliteConnection _db;
        private bool _fmtOnly, _proc, _hasPending;
        private int _pendingStatus, _pendingCmd;
        private long _pendingCount;
        private string _bulkTable;
        public string Database;

        public Session(TcpClient client, int spid)
        {
            _client = client;
            _tds = new Tds(client.GetStream(), spid);
        }

        /// <summary>Whether the client has closed the connection before this session's thread noticed.</summary>
        public bool Gone
        {
            get
            {
                try
                {
                    return _client.Client.Poll(0, SelectMode.SelectRead) && _client.Available == 0;
                }
                catch (ObjectDisposedException)
                {
                    return true;
                }
            }
        }

        public void Run()
        {
            try
            {
                if (SignOn())
                {
                    while (Serve()) { }
                }
            }
            catch (IOException)
            {
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
            finally
            {
                Databases.Leave(this);
                _db?.Dispose();
                _client.Close();
            }
        }

        private bool SignOn()
        {
            var msg = _tds.Read(out byte type, out _);
            if (msg != null && type == 0x12)
            {
                SendPrelogin();
                msg = _tds.Read(out type, out _);
            }
            if (msg == null || type != 0x10) return false;

            int packetSize = (int)BitConverter.ToUInt32(msg, 8);
            string user = Field(msg, 40), database = Field(msg, 68);
            var pw = new byte[BitConverter.ToUInt16(msg, 46) * 2];
            for (int i = 0; i < pw.Length; i++)
            {
                int b = msg[BitConverter.ToUInt16(msg, 44) + i] ^ 0xA5;
                pw[i] = (byte)((b << 4) | (b >> 4));
            }
            try
            {
                if (!string.Equals(user, Program.User, StringComparison.OrdinalIgnoreCase) || Encoding.Unicode.GetString(pw) != Program.Password)
                {
                    throw LoginFailed(user);
                }
                try
                {
                    Databases.Use(this, database.Length == 0 ? "master" : database);
                }
                catch (SqlError e) when (e.Number == 4060)
                {
                    e.Next = LoginFailed(user);
                    throw;
                }
            }
            catch (SqlError e)
            {
                WriteError(e);
                DoneToken(Done, DoneError, 0, 0);
                _tds.Flush(true);
                return false;
            }

            _db = new SqliteConnection("Data Source=" + Databases.PathOf(Database) + ";Pooling=False");
            _db.CreateCollation("DECIMAL", Sql.CompareDecimal);
            _db.Open();
            raw.sqlite3_busy_timeout(_db.Handle, 30000);
            raw.sqlite3_exec(_db.Handle, "PRAGMA synchronous = OFF");

            EnvChange(1, Database, "master");
            _tds.Byte(0xE3);
            int m = _tds.Mark();
            _tds.Byte(7);
            _tds.Byte(SqlType.Collation.Length);
            _tds.Bytes(SqlType.Collation);
            _tds.Byte(0);
            _tds.Patch(m);
            EnvChange(2, "us_english", "");
            _tds.Byte(0xAD);
            m = _tds.Mark();
            _tds.Byte(1);
            _tds.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            _tds.BVarChar("SqlServerStandIn");
            _tds.Bytes(new byte[] { 16, 0, 0x10, 0x27 });
            _tds.Patch(m);
            if (packetSize < 512) packetSize = 4096;
            EnvChange(4, packetSize.ToString(), "4096");
            DoneToken(Done, 0, 0, 0);
            _tds.Flush(true);
            _tds.PacketSize = packetSize;
            return true;
        }

        private static string Field(byte[] msg, int at) =>
            Encoding.Unicode.GetString(msg, BitConverter.ToUInt16(msg, at), BitConverter.ToUInt16(msg, at + 2) * 2);

        private static SqlError LoginFailed(string user) => new SqlError(18456, 14, 1, $"Login failed for user '{user}'.");

        /// <summary>PRELOGIN answer: version, encryption not supported, no instance, no thread id, no MARS.</summary>
        private void SendPrelogin()
        {
            var options = new[]
            {
                (Token: 0, Data: new byte[] { 16, 0, 0x10, 0x27, 0, 0 }),
                (Token: 1, Data: new byte[] { 2 }),
                (Token: 2, Data: new byte[] { 0 }),
                (Token: 3, Data: new byte[0]),
                (Token: 4, Data: new byte[] { 0 })
            };
            int offset = options.Length * 5 + 1;
            foreach (var o in options)
            {
                _tds.Byte(o.Token);
                _tds.Byte(offset >> 8);
                _tds.Byte(offset);
                _tds.Byte(0);
                _tds.Byte(o.Data.Length);
                offset += o.Data.Length;
            }
            _tds.Byte(0xFF);
            foreach (var o in options) _tds.Bytes(o.Data);
            _tds.Flush(true);
        }

        private bool Serve()
        {
            var msg = _tds.Read(out byte type, out byte status);
            if (msg == null) return false;
            // On a reset-connection request only FMTONLY is cleared here, whereas SQL Server's
            // reset also drops the session's temp tables and returns it to the login's database.
            if ((status & 0x18) != 0)
            {
                _fmtOnly = false;
                _tds.Byte(0xE3);
                int m = _tds.Mark();
                _tds.Bytes(new byte[] { 18, 0, 0 });
                _tds.Patch(m);
            }
            _proc = _hasPending = false;
            try
            {
                switch (type)
                {
                    case 1:
                        int headers = (int)BitConverter.ToUInt32(msg, 0);
                        Statements(Encoding.Unicode.GetString(msg, headers, msg.Length - headers), new Dictionary<string, object>());
                        break;
                    case 3:
                        Rpc(msg);
                        break;
                    case 7:
                        DoneToken(Done, DoneCount, 0, BulkLoad(msg));
                        break;
                    case 6:
                        DoneToken(Done, DoneAttn, 0, 0);
                        break;
                    default:
                        // Transaction manager requests and every other message type end in this
                        // error, whereas SQL Server carries them out.
                        throw new SqlError(50000, 16, 1, $"TDS message type {type} is not supported.");
                }
            }
            catch (Exception e) when (!(e is IOException))
            {
                // Any error here rolls back the whole open transaction, whereas SQL Server, with
                // XACT_ABORT off, undoes only the failing statement for most errors.
                if (raw.sqlite3_get_autocommit(_db.Handle) == 0) raw.sqlite3_exec(_db.Handle, "ROLLBACK");
                FlushPending(true);
                WriteError(e as SqlError ?? new SqlError(50000, 16, 1, e.Message));
                DoneToken(_proc ? DoneProc : Done, DoneError, 0, 0);
            }
            _tds.Flush(true);
            return true;
        }

        /// <summary>An RPC request; only sp_executesql is known.</summary>
        private void Rpc(byte[] msg)
        {
            var r = new TdsReader(msg, (int)BitConverter.ToUInt32(msg, 0));
            int nameLen = r.U16();
            string proc = nameLen == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "") : r.Ucs(nameLen);
            r.U16();
            var values = new List<object>();
            var pars = new Dictionary<string, object>();
            while (!r.End)
            {
                string name = r.Ucs(r.Byte());
                // The parameter status flags are skipped, so an output parameter's value is never
                // sent back, unlike SQL Server, which returns it after the call.
                r.Byte();
                var v = SqlType.Read(r).ReadValue(r);
                values.Add(v);
                if (name.Length > 0) pars[name.ToLowerInvariant()] = v;
            }
            _proc = true;
            if (!proc.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                throw new SqlError(2812, 16, 62, $"Could not find stored procedure '{proc}'.");
            }
            Statements((string)values[0], pars);
        }

        /// <summary>Runs a batch's statements, each answered by its tokens and a DONE (DONEINPROC in an RPC).</summary>
        private void Statements(string sql, Dictionary<string, object> pars)
        {
            foreach (var st in Sql.Split(Sql.Tokenize(sql))) Statement(st, pars);
            if (_proc)
            {
                FlushPending(true);
                _tds.Byte(0x79);
                _tds.U32(0);
                DoneToken(DoneProc, 0, 0, 0);
            }
            else if (_hasPending)
            {
                FlushPending(false);
            }
            else
            {
                DoneToken(Done, 0, 0, 0);
            }
        }

        private void Statement(List<Tok> st, Dictionary<string, object> pars)
        {
            string verb = st[0].Text.ToUpperInvariant();
            switch (verb)
            {
                // Every SET option other than FMTONLY is accepted and ignored here, whereas SQL
                // Server applies it to the session.
                case "SET":
                    if (st.Count > 2 && st[1].Is("FMTONLY")) _fmtOnly = st[2].Is("ON");
                    return;
                // Only the sp_tablecollations procedures are served here; any other EXEC gets
                // error 2812, where SQL Server would run the procedure.
                case "EXEC": case "EXECUTE":
                    TableCollations(st);
                    return;
                // Options other than SINGLE_USER and MULTI_USER still report success here but
                // change nothing, whereas SQL Server applies them.
                case "ALTER" when st.Count > 2 && st[1].Is("DATABASE"):
                    if (st.Any(t => t.Is("SINGLE_USER"))) Databases.SetSingleUser(this, st[2].Name);
                    if (st.Any(t => t.Is("MULTI_USER"))) Databases.SetMultiUser(this, st[2].Name);
                    StatementDone(0, 0, 0);
                    return;
                case "CREATE" when st.Count > 2 && st[1].Is("DATABASE"):
                    Databases.Create(st[2].Name);
                    StatementDone(0, 0, 0);
                    return;
                // Only the table name is kept; the column list and WITH options of INSERT BULK are
                // ignored here, whereas SQL Server uses them for the load that follows.
                case "INSERT" when st.Count > 2 && st[1].Is("BULK"):
                    _bulkTable = ObjectName(st.Skip(2));
                    StatementDone(0, 0, 0);
                    return;
            }

            string sql = Sql.Translate(st, out bool infoSchema);
            if (infoSchema) BuildInformationSchema();
            if (raw.sqlite3_prepare_v2(_db.Handle, sql, out sqlite3_stmt stmt) != raw.SQLITE_OK) throw SqliteError();
            using (stmt)
            {
                foreach (var t in st.Where(t => t.Kind == TokKind.Variable && !t.Text.StartsWith("@@")))
                {
                    string name = t.Text.ToLowerInvariant();
                    if (!pars.TryGetValue(name, out var v)) throw new SqlError(137, 15, 2, $"Must declare the scalar variable \"{t.Text}\".");
                    Bind(stmt, raw.sqlite3_bind_parameter_index(stmt, name), v);
                }
                int n = raw.sqlite3_column_count(stmt);
                if (n == 0)
                {
                    if (_fmtOnly) return;
                    Step(stmt);
                    int cmd = verb == "INSERT" ? 0xC3 : verb == "DELETE" ? 0xC4 : verb == "UPDATE" ? 0xC5 : 0;
                    StatementDone(cmd != 0 ? DoneCount : 0, cmd, cmd != 0 ? raw.sqlite3_changes(_db.Handle) : 0);
                    return;
                }
                int rc = _fmtOnly ? raw.SQLITE_DONE : Step(stmt);
                var types = new SqlType[n];
                var names = new string[n];
                for (int i = 0; i < n; i++)
                {
                    types[i] = SqlType.FromDecl(raw.sqlite3_column_decltype(stmt, i).utf8_to_string()) ?? SqlType.Infer(rc == raw.SQLITE_ROW ? Value(stmt, i) : null);
                    types[i].Nullable = !NotNull(stmt, i);
                    names[i] = raw.sqlite3_column_name(stmt, i).utf8_to_string();
                    if (raw.sqlite3_column_origin_name(stmt, i).utf8_to_string() == null && !Regex.IsMatch(names[i], @"^[A-Za-z_#][\w@#$]*$")) names[i] = "";
                }
                ColMetadata(types, names);
                long count = 0;
                for (; rc == raw.SQLITE_ROW; rc = Step(stmt), count++)
                {
                    _tds.Byte(0xD1);
                    for (int i = 0; i < n; i++) types[i].WriteValue(_tds, Value(stmt, i));
                    _tds.Flush(false);
                }
                StatementDone(_fmtOnly ? 0 : DoneCount, 0xC1, count);
            }
        }

        /// <summary>The collation of each column of a table, as the bulk copy asks for it.</summary>
        private void TableCollations(List<Tok> st)
        {
            string proc = ObjectName(st.Skip(1).TakeWhile(t => t.Kind != TokKind.String));
            if (!proc.StartsWith("sp_tablecollations", StringComparison.OrdinalIgnoreCase))
            {
                throw new SqlError(2812, 16, 62, $"Could not find stored procedure '{proc}'.");
            }
            string suffix = proc.Substring("sp_tablecollations".Length);
            var table = ObjectName(Sql.Tokenize(st.Last(t => t.Kind == TokKind.String).Value));
            ColMetadata(
                new[] { SqlType.FromDecl("INT"), SqlType.NVarCharOf(128), SqlType.Binary(5), SqlType.NVarCharOf(128) },
                new[] { "colid", "name", "tds_collation" + suffix, "collation" + suffix });
            var columns = Columns(table);
            foreach (var c in columns)
            {
                // Every text column reports the same fixed collation, whereas SQL Server reports
                // each column's own collation.
                bool text = SqlType.FromDecl(c.Decl)?.IsString == true;
                _tds.Byte(0xD1);
                SqlType.FromDecl("INT").WriteValue(_tds, c.Ordinal);
                SqlType.NVarCharOf(128).WriteValue(_tds, c.Name);
                SqlType.Binary(5).WriteValue(_tds, text ? SqlType.Collation : null);
                SqlType.NVarCharOf(128).WriteValue(_tds, text ? SqlType.CollationName : null);
            }
            StatementDone(DoneCount, 0xC1, columns.Count);
        }

        /// <summary>A BULK LOAD message (COLMETADATA, ROWs, DONE) for the table of the last INSERT BULK.</summary>
        private long BulkLoad(byte[] msg)
        {
            var r = new TdsReader(msg);
            if (_bulkTable == null || r.Byte() != 0x81) throw new SqlError(4804, 16, 1, "While reading current row from host, a premature end-of-message was encountered.");
            int n = r.U16();
            var types = new SqlType[n];
            var names = new string[n];
            for (int i = 0; i < n; i++)
            {
                r.U32();
                r.U16();
                types[i] = SqlType.Read(r);
                types[i].WideDecimal = true;
                names[i] = Sql.Quote(r.Ucs(r.Byte()));
            }
            string sql = $"INSERT INTO {Sql.Quote(_bulkTable)} ({string.Join(", ", names)}) VALUES ({string.Join(", ", names.Select((_, i) => "?" + (i + 1)))})";
            _bulkTable = null;
            raw.sqlite3_exec(_db.Handle, "BEGIN");
            if (raw.sqlite3_prepare_v2(_db.Handle, sql, out sqlite3_stmt stmt) != raw.SQLITE_OK) throw SqliteError();
            long count = 0;
            using (stmt)
            {
                while (!r.End && r.Byte() == 0xD1)
                {
                    for (int i = 0; i < n; i++) Bind(stmt, i + 1, types[i].ReadValue(r));
                    Step(stmt);
                    raw.sqlite3_reset(stmt);
                    count++;
                }
            }
            if (raw.sqlite3_exec(_db.Handle, "COMMIT") != raw.SQLITE_OK) throw SqliteError();
            return count;
        }

        /// <summary>Fills temp tables INFORMATION_SCHEMA_X from what the database holds.</summary>
        private void BuildInformationSchema()
        {
            Exec("BEGIN");
            foreach (var view in InformationSchema)
            {
                Exec($"DROP TABLE IF EXISTS temp.INFORMATION_SCHEMA_{view.Substring(0, view.IndexOf(' '))}; CREATE TEMP TABLE INFORMATION_SCHEMA_{view}");
            }
            var tables = new List<string>();
            using (var cmd = _db.CreateCommand())
            {
                // Only tables are listed, never views, whereas SQL Server's
                // INFORMATION_SCHEMA.TABLES also lists views, with TABLE_TYPE VIEW.
                cmd.CommandText = "SELECT name FROM main.sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!'";
                using (var r = cmd.ExecuteReader())
                {
                    while (r.Read()) tables.Add(r.GetString(0));
                }
            }
            foreach (var table in tables)
            {
                Exec("INSERT INTO INFORMATION_SCHEMA_TABLES VALUES ($1, 'BASE TABLE')", table);
                var columns = Columns(table);
                foreach (var c in columns)
                {
                    var t = SqlType.FromDecl(c.Decl) ?? new SqlType { Name = c.Decl.ToLowerInvariant() };
                    Exec("INSERT INTO INFORMATION_SCHEMA_COLUMNS VALUES ($1, $2, $3, $4, $5, $6, $7, $8)",
                        table, c.Name, c.Ordinal, c.NotNull || c.Key > 0 ? "NO" : "YES", t.Name, t.IsString ? t.Chars : (int?)null, t.NumericPrecision, t.NumericScale);
                    if (c.Key > 0) Exec("INSERT INTO INFORMATION_SCHEMA_KEY_COLUMN_USAGE VALUES ($1, $2, $3, $4)", "PK_" + table, table, c.Name, c.Key);
                }
                // Only primary keys appear, each named PK_ plus the table name, whereas SQL Server
                // also lists foreign key, unique and check constraints under their own names.
                if (columns.Any(c => c.Key > 0)) Exec("INSERT INTO INFORMATION_SCHEMA_TABLE_CONSTRAINTS VALUES ($1, $2, 'PRIMARY KEY')", "PK_" + table, table);
            }
            Exec("COMMIT");
        }

        private List<(string Name, string Decl, bool NotNull, int Key, int Ordinal)> Columns(string table)
        {
            var list = new List<(string, string, bool, int, int)>();
            using (var cmd = _db.CreateCommand())
            {
                cmd.CommandText = "SELECT name, type, \"notnull\", pk FROM pragma_table_info($t, 'main') ORDER BY cid";
                cmd.Parameters.AddWithValue("$t", table);
                using (var r = cmd.ExecuteReader())
                {
                    while (r.Read()) list.Add((r.GetString(0), r.GetString(1), r.GetInt64(2) != 0, (int)r.GetInt64(3), list.Count + 1));
                }
            }
            return list;
        }

        private void Exec(string sql, params object[] args)
        {
            using (var cmd = _db.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("$" + (i + 1), args[i] ?? DBNull.Value);
                cmd.ExecuteNonQuery();
            }
        }

        private static string ObjectName(IEnumerable<Tok> toks) =>
            toks.TakeWhile(t => !t.Is("(")).Last(t => t.Kind == TokKind.Word || t.Kind == TokKind.Quoted).Name;

        private int Step(sqlite3_stmt stmt)
        {
            int rc = raw.sqlite3_step(stmt);
            if (rc != raw.SQLITE_ROW && rc != raw.SQLITE_DONE) throw SqliteError();
            return rc;
        }

        private SqlError SqliteError() => Sql.Error(raw.sqlite3_errmsg(_db.Handle).utf8_to_string(), Database);

        private static void Bind(sqlite3_stmt stmt, int index, object v)
        {
            switch (v)
            {
                case null: raw.sqlite3_bind_null(stmt, index); break;
                case string s: raw.sqlite3_bind_text(stmt, index, s); break;
                case byte[] b: raw.sqlite3_bind_blob(stmt, index, b); break;
                case double _: case float _: raw.sqlite3_bind_double(stmt, index, Convert.ToDouble(v)); break;
                default: raw.sqlite3_bind_int64(stmt, index, Convert.ToInt64(v)); break;
            }
        }

        private static object Value(sqlite3_stmt stmt, int i)
        {
            switch (raw.sqlite3_column_type(stmt, i))
            {
                case raw.SQLITE_INTEGER: return raw.sqlite3_column_int64(stmt, i);
                case raw.SQLITE_FLOAT: return raw.sqlite3_column_double(stmt, i);
                case raw.SQLITE_TEXT: return raw.sqlite3_column_text(stmt, i).utf8_to_string();
                case raw.SQLITE_BLOB: return raw.sqlite3_column_blob(stmt, i).ToArray();
                default: return null;
            }
        }

        /// <summary>Whether a result column is a table column declared NOT NULL.</summary>
        private bool NotNull(sqlite3_stmt stmt, int i)
        {
            string table = raw.sqlite3_column_table_name(stmt, i).utf8_to_string();
            if (table == null) return false;
            raw.sqlite3_table_column_metadata(_db.Handle, raw.sqlite3_column_database_name(stmt, i).utf8_to_string(), table,
                raw.sqlite3_column_origin_name(stmt, i).utf8_to_string(), out _, out _, out int notNull, out _, out _);
            return notNull != 0;
        }

        private void ColMetadata(SqlType[] types, string[] names)
        {
            _tds.Byte(0x81);
            _tds.U16(types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                _tds.U32(0);
                _tds.U16(types[i].Nullable ? 0x09 : 0x08);
                types[i].WriteInfo(_tds);
                _tds.BVarChar(names[i]);
            }
        }

        private void StatementDone(int status, int cmd, long count)
        {
            FlushPending(true);
            _hasPending = true;
            _pendingStatus = status;
            _pendingCmd = cmd;
            _pendingCount = count;
        }

        private void FlushPending(bool more)
        {
            if (!_hasPending) return;
            DoneToken(_proc ? DoneInProc : Done, _pendingStatus | (more ? DoneMore : 0), _pendingCmd, _pendingCount);
            _hasPending = false;
        }

        private void DoneToken(byte token, int status, int cmd, long count)
        {
            _tds.Byte(token);
            _tds.U16(status);
            _tds.U16(cmd);
            _tds.U64(count);
        }

        private void EnvChange(int type, string value, string old)
        {
            _tds.Byte(0xE3);
            int m = _tds.Mark();
            _tds.Byte(type);
            _tds.BVarChar(value);
            _tds.BVarChar(old);
            _tds.Patch(m);
        }

        private void WriteError(SqlError e)
        {
            for (; e != null; e = e.Next)
            {
                _tds.Byte(0xAA);
                int m = _tds.Mark();
                _tds.U32(e.Number);
                _tds.Byte(e.State);
                _tds.Byte(e.Class);
                _tds.UsVarChar(e.Message);
                _tds.BVarChar(Environment.MachineName);
                _tds.BVarChar("");
                _tds.U32(1);
                _tds.Patch(m);
            }
        }
    }
}
