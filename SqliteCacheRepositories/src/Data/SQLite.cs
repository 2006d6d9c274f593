// System.Data.SQLite under the names Debian's Mono gives it: Mono.Data.Sqlite is the same ADO.NET
// provider of SQLite (SqliteConnection, SqliteCommand, CreateFile), bound to the system's libsqlite3.
global using SQLiteConnection = Mono.Data.Sqlite.SqliteConnection;
global using SQLiteCommand = Mono.Data.Sqlite.SqliteCommand;

namespace System.Data.SQLite
{
}
