using System;
using Mono.Data.Sqlite;

/// <summary>
/// The local SQLite database (the page cache's table of hashes), opened when made and kept open.
/// Callers hand values in as SQL literals ('abc', quotes doubled inside); the SQL built here passes
/// each value as a parameter and quotes table and column names.
/// </summary>
public class DbAccess
{
    private SqliteConnection dbConnection;

    public DbAccess(string connectionString)
    {
        dbConnection = new SqliteConnection(connectionString);
        dbConnection.Open();
    }

    public bool isTableExist(string tableName)
    {
        using (SqliteCommand command = dbConnection.CreateCommand())
        {
            command.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @name";
            command.Parameters.AddWithValue("@name", tableName);
            return Convert.ToInt32(command.ExecuteScalar()) > 0;
        }
    }

    /// <summary>
    /// Makes a table whose columns are paired by index with their types.
    /// </summary>
    public void CreateTable(string tableName, string[] colNames, string[] colTypes)
    {
        string[] columns = new string[colNames.Length];
        for (int i = 0; i < colNames.Length; i++)
        {
            columns[i] = QuoteName(colNames[i]) + " " + colTypes[i];
        }
        using (SqliteCommand command = dbConnection.CreateCommand())
        {
            command.CommandText = "CREATE TABLE " + QuoteName(tableName) + " (" + string.Join(", ", columns) + ")";
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Runs the caller's query; the caller reads and closes the reader.
    /// </summary>
    public SqliteDataReader SimpleSelect(string sqlQuery)
    {
        SqliteCommand command = dbConnection.CreateCommand();
        command.CommandText = sqlQuery;
        return command.ExecuteReader();
    }

    /// <summary>
    /// Deletes the rows whose columns all equal the values paired with them by index.
    /// </summary>
    public void Delete(string tableName, string[] colNames, string[] colValues)
    {
        using (SqliteCommand command = dbConnection.CreateCommand())
        {
            string[] conditions = new string[colNames.Length];
            for (int i = 0; i < colNames.Length; i++)
            {
                conditions[i] = QuoteName(colNames[i]) + " = @value" + i;
                command.Parameters.AddWithValue("@value" + i, LiteralValue(colValues[i]));
            }
            command.CommandText = "DELETE FROM " + QuoteName(tableName) + " WHERE " + string.Join(" AND ", conditions);
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Adds a row holding the hash in the table's hash column.
    /// </summary>
    public void InsertHash(string tableName, string hashValue)
    {
        using (SqliteCommand command = dbConnection.CreateCommand())
        {
            command.CommandText = "INSERT INTO " + QuoteName(tableName) + " (\"hash\") VALUES (@hash)";
            command.Parameters.AddWithValue("@hash", LiteralValue(hashValue));
            command.ExecuteNonQuery();
        }
    }

    private static string QuoteName(string name)
    {
        return "\"" + name.Replace("\"", "\"\"") + "\"";
    }

    /// <summary>
    /// The value a quoted SQL literal stands for: 'it''s' gives it's. Anything else is taken as it is.
    /// </summary>
    private static string LiteralValue(string literal)
    {
        if (literal.Length >= 2 && literal.StartsWith("'") && literal.EndsWith("'"))
        {
            return literal.Substring(1, literal.Length - 2).Replace("''", "'");
        }
        return literal;
    }
}
