// Stand-in for System.Data.OleDb, which Mono does not implement (nor the Access engine on Linux):
// only the members the site calls, each handing its work on to Mono.Data.Sqlite, so the
// NewsConnection database is an SQLite file.
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal readonly SqliteConnection Sqlite;

        public OleDbConnection(string connectionString)
        {
            Sqlite = new SqliteConnection(connectionString);
        }

        public ConnectionState State
        {
            get { return Sqlite.State; }
        }

        public void Open()
        {
            Sqlite.Open();
        }

        public void Close()
        {
            Sqlite.Close();
        }
    }

    public class OleDbCommand
    {
        internal readonly SqliteCommand Sqlite;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            Sqlite = new SqliteCommand(cmdText, connection.Sqlite);
        }

        public object ExecuteScalar()
        {
            return Sqlite.ExecuteScalar();
        }
    }

    public class OleDbDataAdapter
    {
        readonly SqliteDataAdapter adapter;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            adapter = new SqliteDataAdapter(selectCommand.Sqlite);
        }

        public int Fill(DataTable dataTable)
        {
            return adapter.Fill(dataTable);
        }
    }
}
