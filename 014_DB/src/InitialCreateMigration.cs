/*
 * Creates the first DataPoints table with a string key Tag, an integer ValueType and an optional
 * string Value, and Down drops the whole table again.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

[DbContext(typeof(GatewayDbContext))]
[Migration("20190226150227_InitialCreate")]
public sealed class InitialCreateMigration : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Only Value may hold null, and Tag is both required and the primary key, so two rows
        // cannot share a tag.
        migrationBuilder.CreateTable(name: "DataPoints", columns: table => new
        {
            Tag = table.Column<string>(nullable: false), ValueType = table.Column<int>(nullable: false), Value = table.Column<string>(nullable: true)
        }, constraints: table => { table.PrimaryKey("PK_DataPoints", x => x.Tag); });
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropTable(name: "DataPoints");
    }

    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
        // Model as it stands after this migration, which EF Core compares against when the next
        // migration is generated.
        modelBuilder.HasAnnotation("ProductVersion", "2.2.1-servicing-10028");
        modelBuilder.Entity("PribetorConfig.DataPoint", b =>
        {
            b.Property<string>("ProjectReferenceID");
            b.Property<string>("Value");
            b.Property<int>("ValueType");
            b.HasKey("ProjectReferenceID");
            b.ToTable("DataPoints");
        });
    }
}
