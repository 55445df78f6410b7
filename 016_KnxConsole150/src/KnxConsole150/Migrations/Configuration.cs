namespace KnxConsole150.Migrations
{
    /// <summary>
    /// Database setup: the first context of the process creates the database and the tables of
    /// ClientRouterDBContext's model when they are missing (as EF6's MigrateDatabaseToLatestVersion
    /// did once per application domain).
    /// </summary>
    internal sealed class Configuration
    {
        private static readonly object initLock = new object();
        private static bool initialized;

        internal static void EnsureDatabase(ClientRouterDBContext context)
        {
            lock (initLock)
            {
                if (!initialized)
                {
                    context.Database.EnsureCreated();
                    initialized = true;
                }
            }
        }
    }
}
