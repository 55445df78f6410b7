/*
 * Describes the current database model, with Project rows keyed by a string ID and Datapoint rows
 * tied to them through ProjectReferenceID. Entity types and their properties are declared first,
 * and the relationship is added in later Entity calls once both types exist.
 */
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
            .HasAnnotation("ProductVersion", "10.0.4");

        modelBuilder.Entity("Gateway.Models.DB.Datapoint", b =>
            {
                b.Property<string>("Tag")
                    .HasColumnType("TEXT");

                b.Property<string>("ProjectReferenceID")
                    .HasColumnType("TEXT");

                // The DateTime is kept in a TEXT column, like every string property here.
                b.Property<DateTime>("Timestamp")
                    .HasColumnType("TEXT");

                b.Property<string>("Value")
                    .HasColumnType("TEXT");

                b.Property<int>("ValueType")
                    .HasColumnType("INTEGER");

                // Composite key, so the same Tag may appear under different projects but only once
                // within one project.
                b.HasKey("Tag", "ProjectReferenceID");

                // Indexes the foreign key column to support looking up a project's datapoints.
                b.HasIndex("ProjectReferenceID");

                b.ToTable("Datapoint");
            });

        modelBuilder.Entity("Gateway.Models.DB.Project", b =>
            {
                b.Property<string>("ID")
                    .HasColumnType("TEXT");

                b.Property<string>("AuthToken")
                    .HasColumnType("TEXT");

                b.Property<string>("Author")
                    .HasColumnType("TEXT");

                b.Property<string>("Description")
                    .HasColumnType("TEXT");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.HasKey("ID");

                b.ToTable("Project");
            });

        // Deleting a project cascades to all of its datapoints.
        modelBuilder.Entity("Gateway.Models.DB.Datapoint", b =>
            {
                b.HasOne("Gateway.Models.DB.Project", "Project")
                    .WithMany("Datapoints")
                    .HasForeignKey("ProjectReferenceID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Project");
            });

        modelBuilder.Entity("Gateway.Models.DB.Project", b =>
            {
                // Declares the inverse collection that matches WithMany("Datapoints") above.
                b.Navigation("Datapoints");
            });
    }
}
