// Stand-in for the Access (Jet) engine behind System.Data.OleDb, which Mono does not implement and
// which cannot be had here. Only the members that the program calls; each is handed on to SQLite
// through Mono.Data.Sqlite. The Jet SQL that the program uses is turned into SQLite's before it runs,
// and a database file that does not exist (or is empty) is created from the schema beside it (same
// name, .sql).
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public enum OleDbType { Integer = 3, VarChar = 200 }

    public class OleDbException : Exception
    {
        public OleDbException(string message, Exception inner) : base(message, inner) { }
    }

    public class OleDbConnection
    {
        internal SqliteConnection sqlite;
        public string ConnectionString { get; set; }
        public ConnectionState State { get { return sqlite == null ? ConnectionState.Closed : sqlite.State; } }

        public void Open()
        {
            string file = Regex.Match(ConnectionString, @"Data Source=([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value.Trim().Replace('\\', Path.DirectorySeparatorChar);
            bool isNew = !File.Exists(file) || new FileInfo(file).Length == 0;
            OleDbCommand.Run(() =>
            {
                sqlite = new SqliteConnection("Data Source=" + file);
                sqlite.Open();
                if (isNew)
                {
                    new SqliteCommand(File.ReadAllText(Path.ChangeExtension(file, ".sql")), sqlite).ExecuteNonQuery();
                }
                return 0;
            });
        }

        public void Close()
        {
            if (sqlite != null) sqlite.Close();
        }
    }

    public class OleDbParameter
    {
        internal string name;
        public object Value { get; set; }
        public OleDbParameter(string name, OleDbType dataType, int size) { this.name = name; }
    }

    public class OleDbParameterCollection
    {
        internal List<OleDbParameter> list = new List<OleDbParameter>();
        public OleDbParameter this[string name] { get { return list.Find(p => p.name == name); } }
        public OleDbParameter Add(OleDbParameter value) { list.Add(value); return value; }
        public void Clear() { list.Clear(); }
    }

    public class OleDbCommand
    {
        public OleDbConnection Connection { get; set; }
        public string CommandText { get; set; }
        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public int ExecuteNonQuery() { return Run(() => Sqlite().ExecuteNonQuery()); }
        public object ExecuteScalar() { return Run(() => Sqlite().ExecuteScalar()); }
        public OleDbDataReader ExecuteReader() { return Run(() => new OleDbDataReader(Sqlite().ExecuteReader())); }

        private SqliteCommand Sqlite()
        {
            SqliteCommand command = new SqliteCommand(ToSqlite(CommandText), Connection.sqlite);
            foreach (OleDbParameter p in Parameters.list)
            {
                command.Parameters.AddWithValue(p.name, p.Value);
            }
            return command;
        }

        // "delete * from" loses its star; "select top N" becomes a "limit N" at the end of that
        // select, which ends at the closing bracket of its subquery or at the end of the text.
        private static string ToSqlite(string sql)
        {
            sql = Regex.Replace(sql, @"delete\s+\*\s+from", "delete from", RegexOptions.IgnoreCase);
            MatchCollection tops = Regex.Matches(sql, @"select\s+top\s+(\d+)\s", RegexOptions.IgnoreCase);
            for (int i = tops.Count - 1; i >= 0; i--)
            {
                int end = tops[i].Index, depth = 0;
                for (; end < sql.Length && depth >= 0; end++)
                {
                    depth += sql[end] == '(' ? 1 : sql[end] == ')' ? -1 : 0;
                }
                if (depth < 0) end--;
                sql = sql.Insert(end, " limit " + tops[i].Groups[1].Value + " ");
                sql = sql.Remove(tops[i].Index, tops[i].Length).Insert(tops[i].Index, "select ");
            }
            return sql;
        }

        internal static T Run<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (SqliteException e)
            {
                throw new OleDbException(e.Message, e);
            }
        }
    }

    public class OleDbDataReader
    {
        private readonly SqliteDataReader reader;
        internal OleDbDataReader(SqliteDataReader reader) { this.reader = reader; }
        public object this[int i] { get { return reader[i]; } }
        public bool Read() { return OleDbCommand.Run(() => reader.Read()); }
        public void Close() { reader.Close(); }
    }
}
