using System;
using System.Data.SQLite;
using System.Reflection;
using log4net;

/// <summary>
/// Keeps the settings of the services in the settings database, one record for each save; the
/// language label is kept in the registry of the current user.
/// </summary>
public sealed class SqliteStateStore
{
    /// <summary>
    /// Table of the saved settings
    /// </summary>
    public const string TableName = "Settings";

    /// <summary>
    /// Column added by schema revision 2, after the three delays: the timeout
    /// </summary>
    public const string FourthUIntColumn = "Timeout";

    /// <summary>
    /// Table holding the schema revision
    /// </summary>
    private const string VersionTableName = "SchemaVersion";

    /// <summary>
    /// Registry value holding the language label
    /// </summary>
    private const string LabelValueName = "Language";

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private SQLiteConnection connection;

    public SqliteStateStore()
    {
    }

    public void SetConnection(SQLiteConnection connection)
    {
        this.connection = connection;
    }

    /// <summary>
    /// Creates the tables of schema revision 1 when they are missing; the version starts at 0 so
    /// that the migration brings a new file up to the current revision.
    /// </summary>
    public void EnsureSchema()
    {
        try
        {
            ExecuteScript("CREATE TABLE IF NOT EXISTS " + TableName + " (Id INTEGER PRIMARY KEY AUTOINCREMENT, DefaultItem TEXT NOT NULL, SecondaryItem TEXT NOT NULL, StartDelay INTEGER NOT NULL, StopDelay INTEGER NOT NULL, RetryCount INTEGER NOT NULL)");
            ExecuteScript("CREATE TABLE IF NOT EXISTS " + VersionTableName + " (Version INTEGER NOT NULL)");
            ExecuteScript("INSERT INTO " + VersionTableName + " (Version) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM " + VersionTableName + ")");
        }
        catch (SQLiteException ex)
        {
            throw new AppException(AppException.SchemaError, false, ex);
        }
    }

    /// <summary>
    /// Gets the schema revision, -1 when it can't be read
    /// </summary>
    public int GetVersion()
    {
        try
        {
            using (SQLiteCommand command = new SQLiteCommand("SELECT Version FROM " + VersionTableName, GetOpenConnection()))
            {
                object value = command.ExecuteScalar();
                if (value == null || value is DBNull)
                {
                    return -1;
                }
                return Convert.ToInt32(value);
            }
        }
        catch (Exception ex)
        {
            log.Error(ex.Message, ex);
            return -1;
        }
    }

    public void SetVersion(int version)
    {
        using (SQLiteCommand command = new SQLiteCommand("UPDATE " + VersionTableName + " SET Version = @version", GetOpenConnection()))
        {
            command.Parameters.AddWithValue("@version", version);
            command.ExecuteNonQuery();
        }
    }

    public void ExecuteScript(string script)
    {
        using (SQLiteCommand command = new SQLiteCommand(script, GetOpenConnection()))
        {
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Reads the latest saved record into the settings; without a record the settings stay as they are.
    /// The items get their identifiers only; their names come from the lists.
    /// </summary>
    public void LoadInto(ServiceSettings settings)
    {
        try
        {
            using (SQLiteCommand command = new SQLiteCommand("SELECT DefaultItem, SecondaryItem, StartDelay, StopDelay, RetryCount, " + FourthUIntColumn + " FROM " + TableName + " ORDER BY Id DESC LIMIT 1", GetOpenConnection()))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    settings.SetDefaultItem(new DomainItem(string.Empty, new Guid(reader.GetString(0))));
                    settings.SetSecondaryDefaultItem(new DomainItem(string.Empty, new Guid(reader.GetString(1))));
                    settings.SetStartDelay(Convert.ToUInt32(reader.GetInt64(2)));
                    settings.SetStopDelay(Convert.ToUInt32(reader.GetInt64(3)));
                    settings.SetRetryCount(Convert.ToUInt32(reader.GetInt64(4)));
                    settings.SetTimeout(Convert.ToUInt32(reader.GetInt64(5)));
                }
            }
        }
        catch (AppException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw new AppException(AppException.ReadError, false, ex);
        }
    }

    /// <summary>
    /// Saves the settings as a new record
    /// </summary>
    public void InsertRecord(ServiceSettings settings)
    {
        try
        {
            using (SQLiteCommand command = new SQLiteCommand("INSERT INTO " + TableName + " (DefaultItem, SecondaryItem, StartDelay, StopDelay, RetryCount, " + FourthUIntColumn + ") VALUES (@defaultItem, @secondaryItem, @startDelay, @stopDelay, @retryCount, @timeout)", GetOpenConnection()))
            {
                command.Parameters.AddWithValue("@defaultItem", settings.GetDefaultItem().GetId().ToString());
                command.Parameters.AddWithValue("@secondaryItem", settings.GetSecondaryDefaultItem().GetId().ToString());
                command.Parameters.AddWithValue("@startDelay", (long)settings.GetStartDelay());
                command.Parameters.AddWithValue("@stopDelay", (long)settings.GetStopDelay());
                command.Parameters.AddWithValue("@retryCount", (long)settings.GetRetryCount());
                command.Parameters.AddWithValue("@timeout", (long)settings.GetTimeout());
                command.ExecuteNonQuery();
            }
        }
        catch (AppException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw new AppException(AppException.WriteError, false, ex);
        }
    }

    /// <summary>
    /// Reads the language label from the registry of the current user
    /// </summary>
    /// <param name="keyPath">Registry key of the program</param>
    /// <param name="settings">Settings receiving the label</param>
    public static void RestoreFromSettings(string keyPath, ServiceSettings settings)
    {
        settings.SetLabel(AutoStartRegistry.GetUserValue(keyPath, LabelValueName));
    }

    /// <summary>
    /// Writes the language label to the registry of the current user
    /// </summary>
    /// <param name="keyPath">Registry key of the program</param>
    /// <param name="settings">Settings giving the label</param>
    public static void SaveToSettings(string keyPath, ServiceSettings settings)
    {
        AutoStartRegistry.SetUserValue(keyPath, LabelValueName, settings.GetLabel() ?? string.Empty);
    }

    private SQLiteConnection GetOpenConnection()
    {
        if (this.connection == null)
        {
            throw new AppException(AppException.ConnectionError, false);
        }
        return this.connection;
    }
}
