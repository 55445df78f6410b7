using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Schema;
using Vis.Lotse.SymConSchemas;
using Xunit;

namespace Tests.P008
{
    public class SymConSchemaTests
    {
        // the default pool shipped with 008, copied beside the tests
        static readonly string SymConDir = Path.Combine(Path.GetDirectoryName(typeof(SymConSchemaTests).Assembly.Location), "resources", "symcons");

        static ISymConSchema LoadSchema()
        {
            SymConSchemaPool pool = new SymConSchemaPool();
            pool.EnumerateSchemaTypes(SymConDir);
            pool.ConfigureDefaults();
            return pool.GetSchemas(SymConSchemaPool.e_GeneralSchema).Single().GetSchema();
        }

        // a sym con string as a user writes it: the schema prefix, then parts separated by spaces
        static string SymCon(ISymConSchema schema, string rest)
        {
            return schema.GetSchemaPrefix() + " " + rest;
        }

        [Fact]
        public void ReaderReadsThePoolIntoAModel()
        {
            SymConReader reader = new SymConReader(Path.Combine(SymConDir, SymConSchemaPool.s_DefaultSchema), SymConDir, "XYZ");
            ModuleModel model = reader.LoadModel(false);

            Assert.Null(reader.GetLoadError());
            Assert.Equal(new[] { "OG-WZ", "EG-KU" }, model.GetFields().Keys);
            Assert.Equal("Living room upstairs", model.GetFields()["OG-WZ"].GetFieldName());
            Assert.Equal(new[] { "BL", "BLD", "ALL", "RS", "SC" }, model.GetTypesByName()["light"].Keys);
            Assert.Equal(new[] { "roller" }, model.GetNamespaces()["light"]["blinds"].GetNestedNodes().Keys);
            Assert.Equal(2, model.GetTypesByName()["light"]["BL"].GetMembers().Count);
            Assert.Single(model.GetEvents()["BL"].GetAttributeGroups()["User defined"].GetRecords());
        }

        [Fact]
        public void PoolGivesRoomTypesCategoriesAndSymCon()
        {
            ISymConSchema schema = LoadSchema();

            Assert.Equal(new[] { "OG-WZ=Living room upstairs", "EG-KU=Kitchen downstairs" }, schema.GetRoomTypes().Select(p => p.First + "=" + p.Second));
            Assert.Equal(new[] { "ceiling=Ceiling lights", "blinds=Blinds" }, schema.GetConfCategories("light").Select(p => p.First + "=" + p.Second));

            // zero-based index 3 is the fourth and last sym con of OG-WZ (sub groups 1 to 4)
            Pair<string, string> symCon = schema.GetSymCon("light", "BL", 3, "OG-WZ");
            Assert.StartsWith(schema.GetSchemaPrefix(), symCon.First);
            Assert.StartsWith("Ceiling light", symCon.Second);
            Assert.EndsWith("Living room upstairs", symCon.Second);
            Assert.Null(schema.GetSymCon("light", "BL", 4, "OG-WZ"));
            Assert.Null(schema.GetSymCon("light", "BL", -1, "OG-WZ"));
            Assert.Null(schema.GetSymCon("light", "BL", 0, "nowhere"));
        }

        [Fact]
        public void ParseSymConAcceptsOnlyKnownNumberedSymCons()
        {
            ISymConSchema schema = LoadSchema();
            string category, name, variant;
            int number;

            Assert.True(schema.ParseSymCon(SymCon(schema, "light BL 2 EG-KU"), out category, out name, out number, out variant));
            Assert.Equal(new object[] { "light", "BL", 2, "EG-KU" }, new object[] { category, name, number, variant });
            Assert.True(schema.ParseSymCon(SymCon(schema, "light ALL"), out category, out name, out number, out variant));
            Assert.Equal(-1, number);

            Assert.False(schema.ParseSymCon(SymCon(schema, "light BL 0 EG-KU"), out category, out name, out number, out variant));
            Assert.False(schema.ParseSymCon(SymCon(schema, "light BL 1 nowhere"), out category, out name, out number, out variant));
            Assert.False(schema.ParseSymCon(SymCon(schema, "light XX 1"), out category, out name, out number, out variant));
            Assert.False(schema.ParseSymCon(SymCon(schema, "light BL 1 EG-KU extra"), out category, out name, out number, out variant));
            Assert.False(schema.ParseSymCon("other light BL 1", out category, out name, out number, out variant));

            Assert.StartsWith("Ceiling light", schema.GetLocalizedSymCon(SymCon(schema, "light BL 2 EG-KU")));
            Assert.EndsWith("Kitchen downstairs", schema.GetLocalizedSymCon(SymCon(schema, "light BL 2 EG-KU")));
            Assert.Equal("All lights", schema.GetLocalizedSymCon(SymCon(schema, "light ALL")));
            Assert.Equal(string.Empty, schema.GetLocalizedSymCon(SymCon(schema, "light XX")));
        }

        [Fact]
        public void MatchingConfFollowsTheKindOfSymCon()
        {
            ISymConSchema schema = LoadSchema();

            // numbered per variant: sub group = variant's first sub group (21) + number (2) - 1
            IList<MatchingConf> bound = schema.GetMatchingConf(SymCon(schema, "light BL 2 EG-KU"));
            Assert.Equal(new[] { "switch", "switch_status" }, bound.Select(c => c.ConnectionAttribute));
            Assert.All(bound, c => Assert.EndsWith("22", c.AddressInfo));
            Assert.Equal(new[] { true, false }, bound.Select(c => c.UseForStatus));
            Assert.Equal("switch_status", bound[0].StatusConnectionAttribute);
            Assert.Equal(2, bound[0].Index);

            // without number: the member's own fixed groups 0/0/4
            MatchingConf fixedConf = schema.GetMatchingConf(SymCon(schema, "light ALL")).Single();
            Assert.Equal("central", fixedConf.ConnectionAttribute);
            Assert.EndsWith("4", fixedConf.AddressInfo);
            Assert.Equal(-1, fixedConf.Index);

            // numbered without variant: a group that is not a number is replaced by the number
            MatchingConf indexed = schema.GetMatchingConf(SymCon(schema, "light RS 3")).Single();
            Assert.Equal("move", indexed.ConnectionAttribute);
            Assert.EndsWith("3", indexed.AddressInfo);

            // a type definition has no address, only its (lower-cased) match names
            MatchingConf byName = schema.GetMatchingConf(SymCon(schema, "light SC 1")).Single();
            Assert.Null(byName.AddressInfo);
            Assert.Equal(new[] { "scene_channel" }, byName.MatchNames);

            Assert.Empty(schema.GetMatchingConf(SymCon(schema, "light XX 1")));
        }

        [Fact]
        public void ConnectionAttributeInfosAndAddressParsing()
        {
            ISymConSchema schema = LoadSchema();

            ConAttributeInfo info = schema.GetConnectionAttributeInfos("BL").Single();
            Assert.Equal("switch", info.ConnectionAttribute);
            Assert.Equal("switch_status", info.StatusConnectionAttribute);
            Assert.Empty(schema.GetConnectionAttributeInfos("BLD"));

            int main, middle, sub;
            Assert.True(schema.ParseAddressInfo("1/2/3", out main, out middle, out sub));
            Assert.Equal(new[] { 1, 2, 3 }, new[] { main, middle, sub });
            Assert.False(schema.ParseAddressInfo("1/x/3", out main, out middle, out sub));
            Assert.False(schema.ParseAddressInfo("1/2", out main, out middle, out sub));
            Assert.Equal(new[] { 0, 0, 0 }, new[] { main, middle, sub });
        }

        [Fact]
        public void PoolDirectoryWithoutResourcesOrFailingTheSchema()
        {
            string dir = Path.Combine(Path.GetTempPath(), "p008-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                File.Copy(Path.Combine(SymConDir, "SymConSchemaPool.xsd"), Path.Combine(dir, "SymConSchemaPool.xsd"));
                File.Copy(Path.Combine(SymConDir, SymConSchemaPool.s_DefaultSchema), Path.Combine(dir, SymConSchemaPool.s_DefaultSchema));

                // without a resource dictionary the names stand for themselves
                SymConSchemaPool pool = new SymConSchemaPool();
                pool.EnumerateSchemaTypes(dir);
                pool.ConfigureDefaults();
                Assert.Null(pool.ReaderException);
                SymConSchema schema = pool.GetSchemas(SymConSchemaPool.e_GeneralSchema).Single();
                Assert.Equal("OG-WZ", schema.GetSchema().GetRoomTypes()[0].Second);
                Assert.Same(schema.GetSchema(), pool.GetSchemaForSymCon(SymConSchemaPool.e_GeneralSchema, schema.GetSchema().GetSchemaPrefix() + " light ALL"));
                Assert.Null(pool.GetSchemaForSymCon(SymConSchemaPool.e_GeneralSchema, "DEVICE light ALL"));

                // an element the schema does not know
                File.WriteAllText(Path.Combine(dir, SymConSchemaPool.s_DefaultSchema),
                    "<t01 xmlns=\"http://schemas.example/2006/SymCon/Pool.ns\" t48=\"p\" t49=\"a\" t51=\"d\"><t99 /></t01>");
                pool.EnumerateSchemaTypes(dir);
                Assert.IsType<XmlSchemaValidationException>(pool.ReaderException);
                Assert.Empty(pool.GetSchemas(SymConSchemaPool.e_GeneralSchema));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
