/*
 * An Entity Framework Core context over PostgreSQL (Npgsql) with sets for routers, clients, logs
 * and tunneling slots. The parameterless constructor builds its own options from
 * Utility.GetDbConnection, then passes the new instance to Configuration.EnsureDatabase before any
 * query runs. OnModelCreating adds a unique index on router HardwareID, so saving two
 * RouterDbModel rows with the same HardwareID is rejected by the database.
 */
namespace KnxConsole150
{
    public class ClientRouterDBContext : Microsoft.EntityFrameworkCore.DbContext
    {
        private Microsoft.EntityFrameworkCore.DbSet<global::KnxConsole150.Models.Database.RouterDbModel> routers;
        private Microsoft.EntityFrameworkCore.DbSet<global::KnxConsole150.Models.Database.ClientDBModel> clients;
        private Microsoft.EntityFrameworkCore.DbSet<global::KnxConsole150.Models.Database.LogDBModel> logs;
        private Microsoft.EntityFrameworkCore.DbSet<global::KnxConsole150.Models.Database.TunnelingSlotDbModel> tunnelingSlots;
        /// <summary>
        /// UseLazyLoadingProxies loads navigation properties on first access, which requires them
        /// to be virtual in the model classes.
        /// </summary>
        public ClientRouterDBContext() : base(Microsoft.EntityFrameworkCore.ProxiesExtensions.UseLazyLoadingProxies(Microsoft.EntityFrameworkCore.NpgsqlDbContextOptionsBuilderExtensions.UseNpgsql(new Microsoft.EntityFrameworkCore.DbContextOptionsBuilder<ClientRouterDBContext>(), global::KnxConsole150.Helper.Utility.GetDbConnection(), true)).Options)
        {
            try
            {
                // The first context of the process creates the database and its schema when they
                // are missing. A failure is logged with the exception as JSON and rethrown, so
                // construction fails.
                global::KnxConsole150.Migrations.Configuration.EnsureDatabase(this);
            }
            catch (System.Exception _e)
            {
                // The message prefix comes from StringDecryptor.Get, so a failure there also
                // surfaces during context construction.
                global::KnxConsole150.Helper.ConsoleWrapper.WriteException(StringDecryptor.Get(422672755) + global::KnxConsole150.Helper.Logging.getJsonForException(_e).ToString());
                throw;
            }
        }
        /// <summary>
        /// Public setters let EF Core assign these DbSet properties when the context is created.
        /// </summary>
        public Microsoft.EntityFrameworkCore.DbSet<global::KnxConsole150.Models.Database.RouterDbModel> Routers { get { return routers; } set { routers = value; } }
        public Microsoft.EntityFrameworkCore.DbSet<global::KnxConsole150.Models.Database.ClientDBModel> Clients { get { return clients; } set { clients = value; } }
        public Microsoft.EntityFrameworkCore.DbSet<global::KnxConsole150.Models.Database.LogDBModel> Logs { get { return logs; } set { logs = value; } }
        public Microsoft.EntityFrameworkCore.DbSet<global::KnxConsole150.Models.Database.TunnelingSlotDbModel> TunnelingSlots { get { return tunnelingSlots; } set { tunnelingSlots = value; } }
        protected override void OnModelCreating(Microsoft.EntityFrameworkCore.ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<global::KnxConsole150.Models.Database.RouterDbModel>
            entityTypeConfiguration = modelBuilder.Entity<global::KnxConsole150.Models.Database.RouterDbModel>();
            // The anonymous type has one member, so the index covers the single HardwareID column.
            entityTypeConfiguration.HasIndex(router => new { router.HardwareID }).IsUnique();
        }
    }
}
