using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

/// <summary>
/// Brings the schema to the model GatewayDbContext holds now: the tables Project and Datapoint
/// (one row per tag and project). The earlier DataPoints table has no project column, so its rows
/// cannot be carried over and it is dropped.
/// </summary>
[DbContext(typeof(GatewayDbContext))]
[Migration("20261213190000_MatchModel")]
public sealed class MatchModelMigration : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropTable(name: "DataPoints");

        migrationBuilder.CreateTable(
            name: "Project",
            columns: table => new
            {
                ID = table.Column<string>(type: "TEXT", nullable: false),
                AuthToken = table.Column<string>(type: "TEXT", nullable: true),
                Name = table.Column<string>(type: "TEXT", nullable: true),
                Author = table.Column<string>(type: "TEXT", nullable: true),
                Description = table.Column<string>(type: "TEXT", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Project", x => x.ID);
            });

        migrationBuilder.CreateTable(
            name: "Datapoint",
            columns: table => new
            {
                Tag = table.Column<string>(type: "TEXT", nullable: false),
                ProjectReferenceID = table.Column<string>(type: "TEXT", nullable: false),
                ValueType = table.Column<int>(type: "INTEGER", nullable: false),
                Value = table.Column<string>(type: "TEXT", nullable: true),
                Timestamp = table.Column<DateTime>(type: "TEXT", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_Datapoint", x => new { x.Tag, x.ProjectReferenceID });
                table.ForeignKey(
                    name: "FK_Datapoint_Project_ProjectReferenceID",
                    column: x => x.ProjectReferenceID,
                    principalTable: "Project",
                    principalColumn: "ID",
                    onDelete: ReferentialAction.Cascade);
            });

        migrationBuilder.CreateIndex(
            name: "IX_Datapoint_ProjectReferenceID",
            table: "Datapoint",
            column: "ProjectReferenceID");
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropTable(name: "Datapoint");

        migrationBuilder.DropTable(name: "Project");

        migrationBuilder.CreateTable(name: "DataPoints", columns: table => new
        {
            Tag = table.Column<string>(nullable: false), ValueType = table.Column<int>(nullable: false), Value = table.Column<string>(nullable: true),
            Timestamp = table.Column<DateTime>(nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified))
        }, constraints: table => { table.PrimaryKey("PK_DataPoints", x => x.Tag); });
    }

    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
        modelBuilder
            .HasAnnotation("ProductVersion", "10.0.4");

        modelBuilder.Entity("Gateway.Models.DB.Datapoint", b =>
            {
                b.Property<string>("Tag")
                    .HasColumnType("TEXT");

                b.Property<string>("ProjectReferenceID")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("Timestamp")
                    .HasColumnType("TEXT");

                b.Property<string>("Value")
                    .HasColumnType("TEXT");

                b.Property<int>("ValueType")
                    .HasColumnType("INTEGER");

                b.HasKey("Tag", "ProjectReferenceID");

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
                b.Navigation("Datapoints");
            });
    }
}
