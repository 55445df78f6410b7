/*
 * Configures the Entity Framework Core context that keeps projects and datapoints in a SQLite file
 * named gateway.db under the data path, creating its directory first.
 */
using Gateway.Models.DB;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

public sealed class GatewayDbContext : DbContext 
{
    public DbSet<Project> Projects { get; set; }
    public DbSet<Datapoint> Datapoints { get; set; }

    protected override void OnConfiguring(DbContextOptionsBuilder options)
    {
        EnergyHelpers.GetInstallPath();
        var config = EnergyHelpers.CombineDataPath("gateway.db");
        EnergyHelpers.EnsureDirectoryExists(config);
        options.UseSqlite($"Data Source={config}");
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Tags are stored as their enum member names rather than as integers.
        modelBuilder.Entity<Datapoint>()
              .Property(e => e.Tag)
              .HasConversion(new EnumToStringConverter<EnergyKey>());

        // The key order Tag, ProjectReferenceID is the argument order every Find call in
        // GatewayDataService uses.
        modelBuilder.Entity<Datapoint>()
            .HasKey(q => new { q.Tag, q.ProjectReferenceID});

        modelBuilder.Entity<Datapoint>()
            .HasOne(x => x.Project)
            .WithMany(p => p.Datapoints);

    }
}
