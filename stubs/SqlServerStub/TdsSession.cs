/*
 * Serves one client socket. Run reads each TDS request message, answers pre-login and login, and
 * runs SQL batches, sp_executesql calls and transaction requests on this connection's SQLite
 * database. It sends back one token stream per message. SQL text passes through TSql.Split and
 * TSql.Rewrite, and result column types come from Schema. Unlike SQL Server, requests are handled
 * one at a time on this thread, and the connection has no encryption and no nested transactions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStub
{
    /// <summary>
    /// One client connection: reads TDS messages, runs their SQL on this connection's own SQLite
    /// connection (and transaction, when the client begins one) and answers with token streams.
    /// </summary>
    sealed class TdsSession
    {
        const byte PreLogin = 18, Login7 = 16, SqlBatch = 1, Rpc = 3, Attention = 6, TransactionManager = 14;
        const byte StatusEndOfMessage = 0x01, StatusResetConnection = 0x08;
        const int CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5, CmdExecute = 0xE0;

        static int lastSpid = 50;
        static long lastTransactionId;

        readonly NetworkStream net;
        readonly string databasePath;
        readonly Schema schema;
        readonly int spid = Interlocked.Increment(ref lastSpid);
        readonly List<string> savepoints = new List<string>();
        SqliteConnection db;
        int packetSize = 4096;
        byte packetId;
        long transactionId;        // 0: no transaction open
        long rowCount;             // what @@ROWCOUNT reads

        public TdsSession(Socket socket, string databasePath, Schema schema)
        {
            net = new NetworkStream(socket, ownsSocket: true);
            this.databasePath = databasePath;
            this.schema = schema;
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte[] message = ReadMessage(out byte type, out byte status);
                    if (message == null) break;
                    // On reset only an open transaction is undone. Temporary tables a previous
                    // user created stay on the same SQLite connection, unlike SQL Server's session
                    // reset, which drops them.
                    if ((status & StatusResetConnection) != 0 && transactionId != 0)
                    {
                        // A pooled connection handed to a new user: what it left open is undone.
                        if (InSqliteTransaction) Execute("ROLLBACK");
                        EndTransaction();
                    }
                    var w = new TdsWriter();
                    int newPacketSize = packetSize;
                    try
                    {
                        switch (type)
                        {
                            case PreLogin: AnswerPreLogin(w); break;
                            case Login7: newPacketSize = AnswerLogin(message, w); break;
                            case SqlBatch: RunBatch(message, w); break;
                            case Rpc: RunRpc(message, w); break;
                            case TransactionManager: RunTransactionRequest(message, w); break;
                            // A request always runs to its end before the next message is read. So
                            // an attention only gets its acknowledging DONE and cancels nothing,
                            // unlike SQL Server, which stops the running batch.
                            case Attention: w.Done(TdsWriter.TokenDone, TdsWriter.DoneAttention, 0, 0); break;
                            default: throw new NotSupportedException($"The SQL Server stand-in does not handle TDS messages of type {type}.");
                        }
                    }
                    catch (Exception e)
                    {
                        // A message the stand-in cannot handle: an error back, the connection stays.
                        w = new TdsWriter();
                        w.Error(50000, 1, 16, e.Message);
                        w.Done(TdsWriter.TokenDone, TdsWriter.DoneError, 0, 0);
                    }
                    w.EndResponse();
                    Send(w.ToArray());
                    packetSize = newPacketSize;
                }
            }
            catch (IOException) { }
            catch (Exception e)
            {
                Console.Error.WriteLine($"SqlServerStub: connection {spid} ended: {e}");
            }
            finally
            {
                db?.Dispose();    // closing SQLite rolls back what is still open
                net.Dispose();
            }
        }

        byte[] ReadMessage(out byte type, out byte status)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            type = 0;
            status = 0;
            while (true)
            {
                if (net.ReadAtLeast(header, 8, throwOnEndOfStream: false) < 8) return null;
                if (message.Length == 0) status = header[1];
                type = header[0];
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                if (net.ReadAtLeast(body, body.Length, throwOnEndOfStream: false) < body.Length) return null;
                message.Write(body, 0, body.Length);
                if ((header[1] & StatusEndOfMessage) != 0) return message.ToArray();
            }
        }

        // Sends a response as packets of type 4 no longer than the negotiated packet size.
        void Send(byte[] data)
        {
            int offset = 0;
            do
            {
                int length = Math.Min(packetSize - 8, data.Length - offset);
                bool last = offset + length >= data.Length;
                var packet = new byte[length + 8];
                packet[0] = 4;
                packet[1] = last ? StatusEndOfMessage : (byte)0;
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[4] = (byte)(spid >> 8);
                packet[5] = (byte)spid;
                packet[6] = ++packetId;
                Buffer.BlockCopy(data, offset, packet, 8, length);
                net.Write(packet, 0, packet.Length);
                offset += length;
            } while (offset < data.Length);
        }

        static void AnswerPreLogin(TdsWriter w)
        {
            // Options VERSION, ENCRYPTION (NOT_SUP: no TLS), INSTOPT and MARS (off), then their data.
            byte[] data = { 15, 0, 0x07, 0xD0, 0, 0, 2, 0, 0 };
            int at = 4 * 5 + 1;
            void Option(int token, int offset, int length)
            {
                w.Byte(token);
                w.Byte((at + offset) >> 8);
                w.Byte(at + offset);
                w.Byte(length >> 8);
                w.Byte(length);
            }
            Option(0, 0, 6);
            Option(1, 6, 1);
            Option(2, 7, 1);
            Option(4, 8, 1);
            w.Byte(0xFF);
            w.Bytes(data);
        }

        // LOGIN7: any login is accepted. Returns the packet size for the messages that follow.
        int AnswerLogin(byte[] login, TdsWriter w)
        {
            int requested = BitConverter.ToInt32(login, 8);
            int size = requested >= 512 && requested <= 32767 ? requested : 4096;
            int dbOffset = BitConverter.ToUInt16(login, 68), dbLength = BitConverter.ToUInt16(login, 70);
            string database = Encoding.Unicode.GetString(login, dbOffset, dbLength * 2);
            if (database.Length == 0) database = "master";

            db?.Dispose();
            db = Program.OpenDatabase(databasePath, database);

            w.EnvChange(1, database, "master");
            w.EnvChange(7, TdsWriter.Collation, Array.Empty<byte>());
            w.LoginAck();
            w.EnvChange(4, size.ToString(), packetSize.ToString());
            w.Done(TdsWriter.TokenDone, 0, 0, 0);
            return size;
        }

        void RunBatch(byte[] message, TdsWriter w)
        {
            if (db == null) throw new NotSupportedException("Login first.");
            var r = new TdsReader(message);
            r.SkipAllHeaders();
            RunStatements(r.Rest(), new List<KeyValuePair<string, object>>(), w, TdsWriter.TokenDone);
        }

        // RPC: sp_executesql (by id 10 or by name) with its typed parameters; no other procedure exists.
        void RunRpc(byte[] message, TdsWriter w)
        {
            if (db == null) throw new NotSupportedException("Login first.");
            var r = new TdsReader(message);
            r.SkipAllHeaders();
            while (!r.End)
            {
                ushort nameLength = r.UShort();
                string procedure = nameLength == 0xFFFF ? (r.UShort() == 10 ? "sp_executesql" : "(procedure id)") : r.Unicode(nameLength);
                r.UShort();                                                     // option flags
                var parameters = new List<KeyValuePair<string, object>>();
                while (!r.End && r.Peek() != 0xFF)
                {
                    string name = r.BVarChar();
                    r.Byte();                                                   // status flags
                    parameters.Add(new KeyValuePair<string, object>(name, ColumnType.ReadParameter(r)));
                }
                if (!r.End) r.Byte();                                          // 0xFF: another RPC follows

                string bare = procedure.StartsWith("sys.", StringComparison.OrdinalIgnoreCase) ? procedure.Substring(4) : procedure;
                if (!bare.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    w.Error(2812, 62, 16, $"Could not find stored procedure '{procedure}'.");
                    w.Done(TdsWriter.TokenDoneProc, TdsWriter.DoneError | TdsWriter.DoneMore, 0, 0);
                    continue;
                }
                string sql = parameters.Count > 0 ? parameters[0].Value as string ?? "" : "";
                // @stmt, @params (the declarations, not needed), then the parameters themselves.
                bool ok = RunStatements(sql, parameters.Skip(2).ToList(), w, TdsWriter.TokenDoneInProc);
                w.ReturnStatus(ok ? 0 : -6);
                w.Done(TdsWriter.TokenDoneProc, TdsWriter.DoneMore | (ok ? 0 : TdsWriter.DoneError), CmdExecute, 0);
            }
        }

        /// <summary>
        /// Runs a batch statement by statement: a result set for each statement that returns rows,
        /// a DONE token with its row count for each. Stops at the first error, which goes back as an
        /// ERROR token. Returns false after an error.
        /// </summary>
        bool RunStatements(string tsql, List<KeyValuePair<string, object>> parameters, TdsWriter w, byte doneToken)
        {
            foreach (List<Token> statement in TSql.Split(TSql.Tokenize(tsql)))
            {
                string verb = TSql.FirstWord(statement);
                try
                {
                    var result = new TdsWriter();
                    using var command = db.CreateCommand();
                    command.CommandText = TSql.Rewrite(statement, rowCount);
                    foreach (var p in parameters)
                        command.Parameters.Add(new SqliteParameter(p.Key, p.Value ?? DBNull.Value));
                    int curCmd;
                    long count;
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.FieldCount > 0)
                        {
                            count = WriteResultSet(reader, result);
                            curCmd = CmdSelect;
                        }
                        else
                        {
                            count = Math.Max(reader.RecordsAffected, 0);
                            curCmd = verb == "INSERT" ? CmdInsert : verb == "UPDATE" ? CmdUpdate : verb == "DELETE" ? CmdDelete : 0;
                        }
                    }
                    rowCount = curCmd == 0 ? 0 : count;
                    w.Append(result);
                    w.Done(doneToken, TdsWriter.DoneMore | (curCmd != 0 ? TdsWriter.DoneCount : 0), curCmd, count);
                }
                catch (Exception e)
                {
                    (int number, string text) = Describe(e);
                    w.Error(number, 1, 16, text);
                    w.Done(doneToken, TdsWriter.DoneMore | TdsWriter.DoneError, 0, 0);
                    return false;
                }
            }
            return true;
        }

        // Result columns are typed by the declared T-SQL type of the table column they come from
        // (through views too); expressions by their values. Returns the number of rows.
        int WriteResultSet(SqliteDataReader reader, TdsWriter w)
        {
            int n = reader.FieldCount;
            var declared = new string[n];
            DataTable origins = reader.GetSchemaTable();
            for (int i = 0; i < n; i++)
                declared[i] = schema.TypeOf(origins.Rows[i]["BaseTableName"] as string, origins.Rows[i]["BaseColumnName"] as string);

            var rows = new List<object[]>();
            while (reader.Read())
            {
                var row = new object[n];
                for (int i = 0; i < n; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                rows.Add(row);
            }

            var types = new ColumnType[n];
            w.Byte(0x81);                                   // COLMETADATA
            w.UShort(n);
            for (int i = 0; i < n; i++)
            {
                types[i] = (declared[i] == null ? null : ColumnType.FromDeclared(declared[i])) ?? ColumnType.FromValues(rows, i);
                types[i].Widen(rows, i);
                w.UInt(0);                                  // user type
                // Every column is flagged nullable, whatever the table declares. SQL Server
                // reports a NOT NULL column as not nullable.
                w.UShort(0x0001);                           // flags: nullable
                types[i].WriteTypeInfo(w);
                string name = reader.GetName(i);
                w.BVarChar(name.Length > 128 ? name.Substring(0, 128) : name);
            }
            foreach (object[] row in rows)
            {
                w.Byte(0xD1);                               // ROW
                for (int i = 0; i < n; i++) types[i].WriteValue(w, row[i]);
            }
            return rows.Count;
        }

        // A SQL Server error number and message for what SQLite or a conversion reported.
        static (int, string) Describe(Exception e)
        {
            // Only these failures get SQL Server's error numbers; any other SQLite failure becomes
            // 50000 with SQLite's own text. The messages are also shorter than SQL Server's: for
            // example, a duplicate key names no constraint, table or key value.
            if (e.Message.StartsWith("Must add values for the following parameters"))
                return (137, $"Must declare the scalar variable: {e.Message}");
            if (!(e is SqliteException s))
                return (e is FormatException ? 241 : e is InvalidCastException || e is OverflowException ? 245 : 50000, e.Message);
            Match quoted = Regex.Match(s.Message, @"'(.*)'\.?$", RegexOptions.Singleline);
            string text = quoted.Success ? quoted.Groups[1].Value : s.Message;
            if (text.StartsWith("no such table: ")) return (208, $"Invalid object name '{text.Substring(15)}'.");
            if (text.StartsWith("no such column: ")) return (207, $"Invalid column name '{text.Substring(16)}'.");
            if (text.Contains("syntax error")) return (102, $"Incorrect syntax: {text}.");
            if (text.EndsWith(Schema.DateTimeRange))
                return (242, "The conversion of a datetime2 data type to a datetime data type resulted in an out-of-range value.");
            switch (s.SqliteExtendedErrorCode)
            {
                case 787: case 275: return (547, $"The statement conflicted with a constraint: {text}.");
                case 1299: return (515, $"Cannot insert the value NULL into a column that does not allow nulls: {text}.");
                case 1555: case 2067: return (2627, $"Violation of a PRIMARY KEY or UNIQUE constraint, cannot insert duplicate key: {text}.");
            }
            if (s.SqliteErrorCode == 5 || s.SqliteErrorCode == 6) return (1222, $"Lock request time out period exceeded: {text}.");
            return (50000, text);
        }

        // Transaction manager requests: begin, commit, rollback (also to a savepoint), save.
        void RunTransactionRequest(byte[] message, TdsWriter w)
        {
            if (db == null) throw new NotSupportedException("Login first.");
            var r = new TdsReader(message);
            r.SkipAllHeaders();
            ushort request = r.UShort();
            switch (request)
            {
                case 5:                                                         // TM_BEGIN_XACT
                    r.Byte();
                    r.ByteLengthName();
                    // A second begin fails here. SQL Server instead raises @@TRANCOUNT and commits
                    // only at the outermost COMMIT.
                    if (transactionId != 0) throw new NotSupportedException("The SQL Server stand-in does not nest transactions.");
                    Begin(w);
                    break;
                case 7:                                                         // TM_COMMIT_XACT
                case 8:                                                         // TM_ROLLBACK_XACT
                    string name = r.ByteLengthName();
                    bool beginAgain = (r.Byte() & 1) != 0;
                    if (transactionId == 0)
                    {
                        w.Error(request == 7 ? 3902 : 3903, 1, 16, request == 7
                            ? "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION."
                            : "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                        w.Done(TdsWriter.TokenDone, TdsWriter.DoneError, 0, 0);
                        return;
                    }
                    if (request == 8 && name.Length > 0 && savepoints.Contains(name))
                    {
                        Execute($"ROLLBACK TO \"{name.Replace("\"", "\"\"")}\"");
                        break;
                    }
                    if (InSqliteTransaction) Execute(request == 7 ? "COMMIT" : "ROLLBACK");
                    w.EnvChange(request == 7 ? 9 : 10, Array.Empty<byte>(), BitConverter.GetBytes(transactionId));
                    EndTransaction();
                    if (beginAgain) Begin(w);
                    break;
                case 9:                                                         // TM_SAVE_XACT
                    string savepoint = r.ByteLengthName();
                    if (transactionId == 0) throw new NotSupportedException("A savepoint needs a transaction.");
                    Execute($"SAVEPOINT \"{savepoint.Replace("\"", "\"\"")}\"");
                    savepoints.Add(savepoint);
                    break;
                default:
                    throw new NotSupportedException($"The SQL Server stand-in does not handle transaction manager request {request}.");
            }
            w.Done(TdsWriter.TokenDone, 0, 0, 0);
        }

        void Begin(TdsWriter w)
        {
            // IMMEDIATE takes the write lock at once, so that two connections' transactions queue
            // (busy_timeout) instead of failing when a reader later writes.
            Execute("BEGIN IMMEDIATE");
            transactionId = Interlocked.Increment(ref lastTransactionId);
            w.EnvChange(8, BitConverter.GetBytes(transactionId), Array.Empty<byte>());
        }

        // False when SQLite ended the transaction itself (it does after some errors).
        bool InSqliteTransaction => SQLitePCL.raw.sqlite3_get_autocommit(db.Handle) == 0;

        void EndTransaction()
        {
            transactionId = 0;
            savepoints.Clear();
        }

        void Execute(string sql)
        {
            using var command = db.CreateCommand();
            command.CommandText = sql;
            command.ExecuteNonQuery();
        }
    }
}
