/*
 * Opens a SQLite database file that records scheme placement, creating the file and its folder if
 * they are missing, and brings its schema up to revision 2. The constructor only prepares the
 * migration steps, the connection string and a SqliteStateStore. Open must then be called to
 * create the file, open the connection, hand it to the store, ensure the schema and migrate. Close
 * detaches the connection from the store before closing it, and both methods share the link field.
 */
using System.Data.SQLite;
using System.IO;
using System.Reflection;

using System;
using log4net;

/// <summary>
///  Низкоуровневый класс для работы с базой данных определяющей параметры схемы.
/// </summary>
public sealed class DatabaseSetup
{
    private string fileName = null;
    private SQLiteConnectionStringBuilder cs = null;
    private SQLiteConnection link = null;
    private SqliteStateStore stateStore = null;

    /// <summary>
    /// Migration steps indexed by the revision they upgrade from: step 0 does nothing, step 1 adds
    /// the timeout column.
    /// </summary>
    private RecoveryStep[] ddls = new RecoveryStep[2];

    public DatabaseSetup(string databaseFile)
    {
        ddls[0] = new RecoveryStep(() => { });
        ddls[1] = new RecoveryStep(AddTimeoutColumn);

        fileName = databaseFile;

        CreateConnectionString();
        CreateStore();
    }

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public SQLiteConnection GetConnection()
    {
        return link;
    }

    public SqliteStateStore GetStore()
    {
        return stateStore;
    }

    public void SetStore(SqliteStateStore store)
    {
        stateStore = store;
    }

    private void CreateStore()
    {
        SetStore(new SqliteStateStore());
    }

    private void CreateConnectionString()
    {
        // Every connection made from this builder uses SQLite version 3, a 5 second busy timeout,
        // a persistent journal and UTF-16 text encoding.
        cs = new SQLiteConnectionStringBuilder();
        cs.DataSource = fileName;
        cs.Version = 3;

        /* 5 сек должно хватить и для немеренного компа. */
        cs.DefaultTimeout = 5;

        cs.JournalMode = SQLiteJournalModeEnum.Persist;

        cs.UseUTF16Encoding = true;
    }

    /// <summary>
    /// Открыть сеанс работы с базой.
    /// </summary>
    public void Open()
    {
        log.Info("icss.otk.yesod.down: Open PSR database.");

        CreatePsrFile();

        // initialize sqlite connection
        CreateLink();

        // make scheme base version chess
        BaseVersionVerification();

        // make scheme compatibility version chess
        CompatibilityVersionVerification();
    }

    private void CreateLink()
    {
        // initialize sqlite connection
        log.Debug("Create connection object.");
        link = new SQLiteConnection(cs.ToString());

        // On failure the half-made connection is closed and dropped, so link stays null, and the
        // cause is wrapped in a ConnectionError that is not marked as logged.
        try
        {
            link.Open();
        }
        catch (System.Exception ex)
        {
            link.Close();
            link = null;
            throw new AppException(AppException.ConnectionError, false, ex);
        }
        // The store only receives the connection after it has opened successfully.
        GetStore().SetConnection(GetConnection());
    }

    private void BaseVersionVerification()
    {
        if (GetConnection() == null)
        {
            return;
        }
        GetStore().EnsureSchema();
    }

    private void CompatibilityVersionVerification()
    {
        if (GetConnection() == null)
        {
            return;
        }
        // A revision of -1 ends Open: the connection is closed and IndexError is thrown.
        int revision = GetStore().GetVersion();

        if (revision == -1)
        {
            Close();
            throw new AppException(AppException.IndexError, false);
        }

        // Revisions of 2 or more are left untouched.
        if (NeedMigration(revision))
        {
            Migration(revision);
        }
    }

    /// <summary>
    /// Runs each step from the stored revision up to 1, then records revision 2; for example
    /// revision 1 runs only AddTimeoutColumn, while revision 0 runs the empty step 0 and then step
    /// 1.
    /// </summary>
    private void Migration(int revision)
    {
        for (int i = revision; i < 2; i++)
        {
            ddls[i]();
        }

        GetStore().SetVersion(2);
    }

    private bool NeedMigration(int revision)
    {
        return revision < 2;
    }

    /// <summary>
    /// Закрыть сеанс работы с базой.
    /// </summary>
    public void Close()
    {
        log.Info("icss.otk.yesod.down: Close this PSR database.");
        ClosePsrFile();
    }

    private void ClosePsrFile()
    {
        if (link != null)
        {
            // The store is detached first so it keeps no reference to a closed connection.
            GetStore().SetConnection(null);
            link.Close();
            link = null;
        }
    }

    private void CreatePsrFile()
    {
        if (!File.Exists(fileName))
        {
            log.Info("icss.otk.yesod:  Schemes placement record file is not found.");
            CreatePsrFileNow();
        }
    }

    /// <summary>
    /// Errors here are only logged; Open still goes on to CreateLink.
    /// </summary>
    private void CreatePsrFileNow()
    {
        log.Info("icss.otk.yesod: Create Schemes placement record file.");

        try
        {
            // ensure path exists
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileName));
            // create dummy file
            SQLiteConnection.CreateFile(fileName);
        }
        catch (System.Exception ex)
        {
            log.Error(ex.Message);
        }
    }

    private void AddTimeoutColumn()
    {
        // Adds an INTEGER column to the store's table, where existing and new rows default to
        // 2000; the table and column names come from SqliteStateStore constants.
        GetStore().ExecuteScript("ALTER TABLE " + SqliteStateStore.TableName + " ADD COLUMN " + SqliteStateStore.FourthUIntColumn + " INTEGER DEFAULT " + 2000);
    }

    public delegate void RecoveryStep();
}
