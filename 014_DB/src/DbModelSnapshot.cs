using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

[DbContext(typeof(GatewayDbContext))]
internal sealed class DbModelSnapshot : ModelSnapshot
{
    protected override void BuildModel(ModelBuilder modelBuilder)
    {
        modelBuilder
            .HasAnnotation("ProductVersion", "2.2.1-servicing-10028");

        // The current model keys data points on the pair of reference ID and project ID, so one
        // reference ID can repeat across projects.
        modelBuilder.Entity("PribetorConfig.DataPoint", b =>
            {
                b.Property<string>("ProjectReferenceID");

                b.Property<Guid>("ProjectID");

                b.Property<DateTime>("Timestamp");

                b.Property<string>("Value");

                b.Property<int>("ValueType");

                b.HasKey("ProjectReferenceID", "ProjectID");

                // The alternate key holds the same two columns in reverse order, so it adds
                // uniqueness over nothing beyond the primary key.
                b.HasAlternateKey("ProjectID", "ProjectReferenceID");

                b.ToTable("DataPoints");
            });

        modelBuilder.Entity("PribetorConfig.Project", b =>
            {
                // The ID is generated on add, so new projects can leave it unset.
                b.Property<Guid>("ID")
                    .ValueGeneratedOnAdd();

                b.Property<string>("Address");

                b.Property<string>("Name");

                b.Property<string>("Password");

                b.Property<string>("Username");

                b.HasKey("ID");

                b.ToTable("Project");
            });

        // Deleting a project cascades to all of its data points.
        modelBuilder.Entity("PribetorConfig.DataPoint", b =>
            {
                b.HasOne("PribetorConfig.Project", "Project")
                    .WithMany("DataPoints")
                    .HasForeignKey("ProjectID")
                    .OnDelete(DeleteBehavior.Cascade);
            });
    }
}
