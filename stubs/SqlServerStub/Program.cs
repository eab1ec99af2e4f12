// SqlServerStub: a stand-in for Microsoft SQL Server, for development and tests only.
// It speaks TDS 7.4 (the protocol of System.Data.SqlClient, as Mono's managed client sends it) on
// 127.0.0.1 without TLS, accepts any login, and hands the SQL to SQLite through Microsoft.Data.Sqlite,
// rewriting the few T-SQL forms that EF6's SqlServer provider and SqlConnLib send (see TSql.cs).
// Each start makes a fresh SQLite database in a temporary folder and loads a T-SQL schema script.
// Usage: dotnet SqlServerStub.dll <port> <schema.sql>   (prints a line with "listening" when ready)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStub
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: dotnet SqlServerStub.dll <port> <schema.sql>");
                return 2;
            }
            string folder = Directory.CreateTempSubdirectory("sqlserverstub-").FullName;
            string databasePath = Path.Combine(folder, "stub.db");
            // The database goes with the process (the default action of each signal still ends it).
            using var onTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, _ => DeleteFolder(folder));
            using var onInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, _ => DeleteFolder(folder));

            var schema = new Schema();
            try
            {
                using var db = OpenDatabase(databasePath, null);
                using (var wal = db.CreateCommand())
                {
                    wal.CommandText = "PRAGMA journal_mode=WAL";
                    wal.ExecuteNonQuery();
                }
                schema.Load(db, File.ReadAllText(args[1]));
            }
            catch (Exception e) when (e is IOException || e is InvalidOperationException || e is SqliteException)
            {
                Console.Error.WriteLine($"SqlServerStub: cannot load the schema {args[1]}: {e.Message}");
                DeleteFolder(folder);
                return 1;
            }

            var listener = new TcpListener(IPAddress.Loopback, port);
            try
            {
                listener.Start();
            }
            catch (SocketException e)
            {
                Console.Error.WriteLine($"SqlServerStub: cannot listen on 127.0.0.1:{port}: {e.Message}");
                DeleteFolder(folder);
                return 1;
            }
            Console.WriteLine($"SqlServerStub listening on 127.0.0.1:{port} (SQLite database {databasePath})");
            while (true)
            {
                Socket socket = listener.AcceptSocket();
                socket.NoDelay = true;
                var session = new TdsSession(socket, databasePath, schema);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// A connection to the shared database file. Each TDS connection has its own; WAL mode and a
        /// busy timeout let them share the file. The in-memory schema "sys" answers what EF asks of
        /// sys.databases: the database that the client logged in to exists.
        /// </summary>
        public static SqliteConnection OpenDatabase(string path, string loginDatabase)
        {
            var db = new SqliteConnection($"Data Source={path};Pooling=False;Default Timeout=30");
            db.Open();
            using var command = db.CreateCommand();
            command.CommandText = "PRAGMA busy_timeout=10000; PRAGMA foreign_keys=ON;";
            if (loginDatabase != null)
            {
                command.CommandText += "ATTACH DATABASE ':memory:' AS sys;"
                    + "CREATE TABLE sys.databases (name nvarchar, database_id int);"
                    + "INSERT INTO sys.databases VALUES ('master', 1), ($name, 5);";
                command.Parameters.AddWithValue("$name", loginDatabase);
            }
            command.ExecuteNonQuery();
            return db;
        }

        static void DeleteFolder(string folder)
        {
            try
            {
                Directory.Delete(folder, recursive: true);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }
}
