namespace KnxConsole150
{
    public class ClientRouterDBContext : System.Data.Entity.DbContext
    {
        private System.Data.Entity.DbSet<global::KnxConsole150.Models.Database.RouterDbModel> routers;
        private System.Data.Entity.DbSet<global::KnxConsole150.Models.Database.ClientDBModel> clients;
        private System.Data.Entity.DbSet<global::KnxConsole150.Models.Database.LogDBModel> logs;
        private System.Data.Entity.DbSet<global::KnxConsole150.Models.Database.TunnelingSlotDbModel> tunnelingSlots;
        /// <summary>
        /// Passing true makes the context own the connection from GetDbConnection and dispose it
        /// along with itself.
        /// </summary>
        public ClientRouterDBContext() : base(global::KnxConsole150.Helper.Utility.GetDbConnection(), true)
        {
            try
            {
                // Every new context registers the initializer, and Entity Framework applies it
                // once per application domain on first use, bringing the database to the latest
                // migration in Configuration. A failure is logged with the exception as JSON and
                // rethrown, so construction fails.
                System.Data.Entity.Database.SetInitializer<ClientRouterDBContext>(new System.Data.Entity.MigrateDatabaseToLatestVersion<ClientRouterDBContext, global::KnxConsole150.Migrations.Configuration>());
            }
            catch (System.Exception _e)
            {
                global::KnxConsole150.Helper.ConsoleWrapper.WriteException(StringDecryptor.Get(422672755) + global::KnxConsole150.Helper.Logging.getJsonForException(_e).ToString());
                throw;
            }
        }
        public System.Data.Entity.DbSet<global::KnxConsole150.Models.Database.RouterDbModel> Routers { get { return routers; } set { routers = value; } }
        public System.Data.Entity.DbSet<global::KnxConsole150.Models.Database.ClientDBModel> Clients { get { return clients; } set { clients = value; } }
        public System.Data.Entity.DbSet<global::KnxConsole150.Models.Database.LogDBModel> Logs { get { return logs; } set { logs = value; } }
        public System.Data.Entity.DbSet<global::KnxConsole150.Models.Database.TunnelingSlotDbModel> TunnelingSlots { get { return tunnelingSlots; } set { tunnelingSlots = value; } }
        protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<global::KnxConsole150.Models.Database.RouterDbModel>
            entityTypeConfiguration = modelBuilder.Entity<global::KnxConsole150.Models.Database.RouterDbModel>();
            // A unique index on HardwareID: saving a router whose HardwareID matches another makes
            // SaveChanges fail. Migrations must carry this index.
            entityTypeConfiguration.HasIndex(router => new { router.HardwareID }).IsUnique();
        }
    }
}
