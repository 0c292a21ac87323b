using MySql.Data.MySqlClient;

/// <summary>
/// Connection to the server's MySQL database, opened when made.
/// </summary>
public class SqlAccess
{
    private MySqlConnection dbConnection;

    public SqlAccess(string host, string id, string pwd, string database)
    {
        MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
        builder.Server = host;
        builder.UserID = id;
        builder.Password = pwd;
        builder.Database = database;
        dbConnection = new MySqlConnection(builder.ConnectionString);
        dbConnection.Open();
    }
}
