/*
 * Evolves the DataPoints table by adding a required Timestamp column and drops it again on
 * rollback, while BuildTargetModel records the model as it stands after this step.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

[DbContext(typeof(GatewayDbContext))]
[Migration("20190228080156_AddedTimestamp")]
public sealed class AddedTimestampMigration : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The column is non-nullable, so rows already in the table are filled with the default,
        // DateTime's minimum value of year 1, January 1, midnight.
        migrationBuilder.AddColumn<DateTime>(
            name: "Timestamp",
            table: "DataPoints",
            nullable: false,
            defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Reverses Up by dropping only this column, and the stored timestamps are lost.
        migrationBuilder.DropColumn(
            name: "Timestamp",
            table: "DataPoints");
    }

    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
        modelBuilder
            .HasAnnotation("ProductVersion", "2.2.1-servicing-10028");

        modelBuilder.Entity("PribetorConfig.DataPoint", b =>
            {
                b.Property<int>("ProjectReferenceID");

                b.Property<DateTime>("Timestamp");

                b.Property<string>("Value");

                b.Property<int>("ValueType");

                b.HasKey("ProjectReferenceID");

                b.ToTable("DataPoints");
            });
    }
}
