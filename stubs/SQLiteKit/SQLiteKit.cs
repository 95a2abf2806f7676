// Small replacement for the SQLite plug-in's SQLiteDB and SQLiteQuery, handing on to Mono.Data.Sqlite.
// A query opens its own connection to the database file and closes it on Release.
using System;
using Mono.Data.Sqlite;

public class SQLiteDB
{
	internal string path;
	public void Open(string path)
	{
		if (!System.IO.File.Exists(path)) throw new Exception("SQLiteDB: no database at " + path);
		this.path = path;
	}
}

public class SQLiteQuery
{
	readonly SqliteConnection connection;
	readonly SqliteDataReader reader;

	public SQLiteQuery(SQLiteDB db, string sql)
	{
		connection = new SqliteConnection("Data Source=" + db.path);
		connection.Open();
		var command = new SqliteCommand(sql, connection);
		reader = command.ExecuteReader();
	}

	/// <summary>True while a row is there.</summary>
	public bool Step() { return reader.Read(); }

	/// <summary>The column's value as text; numbers come as their text, NULL as null.</summary>
	public string GetString(string column)
	{
		object v = reader[column];
		return v == null || v is DBNull ? null : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
	}

	public void Release()
	{
		reader.Close();
		connection.Close();
	}
}
