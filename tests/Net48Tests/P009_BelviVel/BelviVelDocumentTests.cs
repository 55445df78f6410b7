using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelviVel;
using Xunit;

namespace Tests.P009
{
    /// <summary>
    /// The project document model: reading a project file, writing and reading it back, the read
    /// errors, the control factory, the tree search, cloning and the control iterator.
    /// </summary>
    public class BelviVelDocumentTests : IDisposable
    {
        // The SyvoVo_1_x.xsd schemas are copied beside BelviVel.dll, i.e. into the test output.
        private static readonly string SchemaDir = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "P009_BelviVel", "data");

        private readonly string m_tempDir = Path.Combine(Path.GetTempPath(), "p009-" + Guid.NewGuid().ToString("N"));

        public BelviVelDocumentTests()
        {
            Directory.CreateDirectory(m_tempDir);
        }

        public void Dispose()
        {
            Directory.Delete(m_tempDir, true);
        }

        private static List<EldalorDocControl> ControlsOf(EldalorDocContainer container)
        {
            return container.Children.Cast<EldalorDocControl>().ToList();
        }

        private static EldalorDocContainer Child(EldalorDocContainer container, params int[] path)
        {
            foreach (int i in path)
            {
                container = (EldalorDocContainer)container.Children[i];
            }
            return container;
        }

        [Fact]
        public void ReadsHandMadeProjectFile()
        {
            var reader = new EldalorDocXmlReader(SchemaDir, Path.Combine(DataDir, "house.xml"));
            EldalorDocProject project = reader.ReadDocument();

            Assert.Null(reader.ReadException);
            Assert.Equal(new Guid("0c1d2e3f-4a5b-4c6d-8e7f-101112131415"), project.GUID);
            Assert.Equal("House", project.Info.Name);
            Assert.Equal("Jane", project.Info.Author);
            Assert.Equal("05.03.2024 14:07", project.Info.CreationDate);
            Assert.Equal("06.03.2024 09:30", project.Info.RevisionDate);

            Assert.Equal(new[] { "Main house", "Garage" }, project.Children.Select(b => b.Name));
            EldalorDocContainer level = Child(project, 0, 0);
            Assert.Equal(new[] { "Kitchen", "Living room" }, level.Children.Select(r => r.Name));
            Assert.Equal(new[] { "Heating", "Shading" }, Child(level, 1).Children.Select(f => f.Name));

            List<EldalorDocControl> lights = ControlsOf(Child(level, 0, 0));
            var light = Assert.IsType<EldalorDocSwitch>(lights[0]);
            Assert.Equal("@default-knx-0 Kitchen ceiling light", light.ConnectionName);
            var dimmer = Assert.IsType<EldalorDocDimmer>(lights[1]);
            Assert.Equal(10, dimmer.MinValue);
            Assert.Equal(5, dimmer.StepWidth);
            Assert.True(dimmer.Connections.UsesDirectConnections());
            EldalorDocKnxGaConnection status = dimmer.Connections.GetConnectionByAttribute("status");
            Assert.Equal("1/2/5", status.MainGroup + "/" + status.MiddleGroup + "/" + status.SubGroup);

            Assert.IsType<EldalorDocControlMode>(ControlsOf(Child(level, 1, 0)).Single());
            var blind = Assert.IsType<EldalorDocBlindControl>(ControlsOf(Child(level, 1, 1)).Single());
            Assert.False(blind.IsConnected);
            Assert.Equal("@default-knx-0 Garage door", ControlsOf(Child(project, 1, 0, 0, 0)).Single().ConnectionName);

            Assert.Equal(3u, ((EldalorDocGroupAddress)Child(project.GroupRanges, 0, 0).Children[0]).Address);
            EldalorDocGenericConnectionChannelConf week = project.TimeSwitchConfigurations.GetGenericConnectionChannelConfByConnectionName("timeswitch 1 (week)");
            Assert.Equal("@default-knx-0 Kitchen ceiling light", week.GetChannelByNumber(2).ConnectionName);
            Assert.Equal("Weekdays", project.TimeSwitches.Children.Single().Name);
        }

        /// <summary>
        /// A hand-made file with a part the reader can't place: the parts after it are still read.
        /// </summary>
        [Theory]
        [InlineData("<Channel Number=\"2\">", "<Channel Number=\"99\">")]
        [InlineData("<TimeSwitchConfigurations>", "<ProjectSettings Font=\"Arial\">\n  </ProjectSettings>\n  <TimeSwitchConfigurations>")]
        public void ReadsTheRestAfterAnUnknownChannelOrSettingsWithoutPlaceholderText(string part, string replacement)
        {
            string file = Path.Combine(m_tempDir, "house.xml");
            File.WriteAllText(file, File.ReadAllText(Path.Combine(DataDir, "house.xml")).Replace(part, replacement));
            var reader = new EldalorDocXmlReader(SchemaDir, file);
            EldalorDocProject project = reader.ReadDocument();

            Assert.Null(reader.ReadException);
            Assert.Equal("Weekdays", project.TimeSwitches.Children.Single().Name);
            Assert.Equal(new[] { "Main house", "Garage" }, project.Children.Select(b => b.Name));
        }

        [Fact]
        public void ChannelIsOccupiedOnlyWhenItIsFree()
        {
            EldalorDocProject project = new EldalorDocXmlReader(SchemaDir, Path.Combine(DataDir, "house.xml")).ReadDocument();
            EldalorDocGenericConnectionChannelConf week = project.TimeSwitchConfigurations.GetGenericConnectionChannelConfByConnectionName("timeswitch 1 (week)");

            Assert.False(project.TimeSwitchConfigurations.OccupyChannelIfFree("timeswitch 1 (week)", 2, "@default-knx-0 Garage door"));
            Assert.Equal("@default-knx-0 Kitchen ceiling light", week.GetChannelByNumber(2).ConnectionName);
            Assert.False(project.TimeSwitchConfigurations.OccupyChannelIfFree("timeswitch 2 (year)", 3, "@default-knx-0 Garage door"));
            Assert.True(project.TimeSwitchConfigurations.OccupyChannelIfFree("timeswitch 1 (week)", 3, "@default-knx-0 Garage door"));
            Assert.Equal("@default-knx-0 Garage door", week.GetChannelByNumber(3).ConnectionName);
        }

        [Fact]
        public void GroupAddressesAreInsertedInAscendingOrder()
        {
            var range = new EldalorDocGroupRange(null);
            foreach (uint address in new uint[] { 5, 9, 7, 1 })
            {
                Assert.True(range.SortedInsert(new EldalorDocGroupAddress(range) { Address = address }));
            }

            Assert.Equal(new uint[] { 1, 5, 7, 9 }, range.Children.Select(a => ((EldalorDocGroupAddress)a).Address));
        }

        [Fact]
        public void ProjectInfoReaderReadsOnlyTheInfo()
        {
            var reader = new EldalorDocXmlProjectInfoReader(SchemaDir, Path.Combine(DataDir, "house.xml"));

            Assert.True(reader.ReadProjectInfo(out EldalorDocProjectInfo info));
            Assert.Equal("House", info.Name);
            Assert.Equal("Jane", info.Author);
        }

        /// <summary>
        /// A project made in code is written, read back and written again: both files are the same,
        /// and the controls keep their connections (symbolic and direct).
        /// </summary>
        [Fact]
        public void WrittenProjectReadsBackTheSame()
        {
            var project = new EldalorDocProject("House");
            project.Info.Name = "House";
            project.Info.Author = "Jane";
            var group = (EldalorDocControlGroup)project.CreateChild("Main house").CreateChild("Ground floor").CreateChild("Kitchen").CreateChild("Lights");
            ((EldalorDocControl)group.CreateChild("SwitchControl", "Ceiling light")).Connections.CreateChild("Kitchen ceiling light");
            var dimmer = (EldalorDocControl)group.CreateChild("DimmerControl", "Worktop");
            var ga = (EldalorDocKnxGaConnection)dimmer.Connections.CreateChild("KnxGaConnection", "");
            ga.MainGroup = 1; ga.MiddleGroup = 2; ga.SubGroup = 4; ga.ConnectionAttribute = "value";
            group.CreateChild("BlindControl", "Window blind");
            var week = (EldalorDocTimeSwitchConfiguration)project.TimeSwitchConfigurations.CreateChild("");
            week.Name = "Week";
            week.Connection = "timeswitch 1 (week)";
            week.ConnectionName = "timeswitch 1 (week)";
            var channel = week.GetChannelByNumber(2);
            channel.Connections.CreateChild("Kitchen ceiling light");
            channel.ConnectionName = channel.Connections.Children[0].Name;
            ((EldalorDocControl)project.TimeSwitches.CreateChild("TimeSwitchControl", "Weekdays")).Connections.CreateChild("timeswitch 1 (week)");

            string first = Path.Combine(m_tempDir, "first.xml");
            string second = Path.Combine(m_tempDir, "second.xml");
            Assert.True(new EldalorDocXmlWriter(first, project).WriteDocument());
            var reader = new EldalorDocXmlReader(SchemaDir, first);
            EldalorDocProject back = reader.ReadDocument();
            Assert.Null(reader.ReadException);
            Assert.True(new EldalorDocXmlWriter(second, back).WriteDocument());

            Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));
            Assert.Equal(project.GUID, back.GUID);
            List<EldalorDocControl> controls = ControlsOf(Child(back, 0, 0, 0, 0));
            Assert.Equal(new[] { typeof(EldalorDocSwitch), typeof(EldalorDocDimmer), typeof(EldalorDocBlindControl) }, controls.Select(c => c.GetType()));
            Assert.Equal("@default-knx-0 Kitchen ceiling light", controls[0].ConnectionName);
            Assert.Equal(4u, ((EldalorDocKnxGaConnection)controls[1].Connections.Children.Single()).SubGroup);
            Assert.Equal("@default-knx-0 Kitchen ceiling light",
                back.TimeSwitchConfigurations.GetGenericConnectionChannelConfByConnectionName("timeswitch 1 (week)").GetChannelByNumber(2).ConnectionName);
            Assert.Equal("Weekdays", back.TimeSwitches.Children.Single().Name);
        }

        [Theory]
        [InlineData("unknown-namespace", "http://example.invalid/other")]
        [InlineData("missing-id", null)]
        public void BadProjectFileGivesReadException(string fileKind, string namespaceInMessage)
        {
            string file = Path.Combine(m_tempDir, fileKind + ".xml");
            File.WriteAllText(file, fileKind == "missing-id"
                ? "<Project Version=\"1.3\" xmlns=\"http://www.welletra.com/SyvoVo/1.3\"><Buildings></Buildings></Project>"
                : "<Project Version=\"1.3\" Id=\"{0c1d2e3f-4a5b-4c6d-8e7f-101112131415}\" xmlns=\"http://example.invalid/other\"><Buildings></Buildings></Project>");

            var reader = new EldalorDocXmlReader(SchemaDir, file);

            Assert.Null(reader.ReadDocument());
            Assert.NotNull(reader.ReadException);
            if (namespaceInMessage != null)
            {
                Assert.Contains(namespaceInMessage, reader.ReadException.Message);
            }
        }

        [Fact]
        public void MissingSchemasGiveReadExceptionBeforeReading()
        {
            var reader = new EldalorDocXmlReader(m_tempDir, Path.Combine(DataDir, "house.xml"));

            Assert.NotNull(reader.ReadException);
            EldalorDocProject project = reader.ReadDocument();
            Assert.Empty(project.Children);
        }

        [Fact]
        public void ControlFactoryMapsNamesBothWays()
        {
            EldalorDocControlFactory factory = EldalorDocControlFactory.Instance;

            Assert.Equal(22, factory.ControlNames.Count);
            foreach (string name in factory.ControlNames)
            {
                EldalorDocControl control = factory.Create(name);
                Assert.Equal(name, factory.GetXmlNameForControl(control));
                Assert.Equal(name, factory.GetXmlNameForControlType(control.GetType()));
            }
            Assert.Null(factory.Create("NoSuchControl"));
            Assert.Null(factory.GetXmlNameForControlType(typeof(EldalorDocControl)));
        }

        [Fact]
        public void SearchFindsNodesByGuid()
        {
            EldalorDocProject project = new EldalorDocXmlReader(SchemaDir, Path.Combine(DataDir, "house.xml")).ReadDocument();
            EldalorDocContainer room = Child(project, 0, 0, 1);
            EldalorDocControl blind = ControlsOf(Child(room, 1)).Single();

            Assert.Same(blind, project.FindByGuidRecursive(blind.GUID));
            Assert.Same(blind, project.GetControl(blind.StrGUID));
            Assert.Same(room, project.GetRoom(room.StrGUID));
            // A node of another kind is not returned as a control.
            Assert.Null(project.GetControl(room.StrGUID));
            Assert.Null(project.FindByGuidRecursive(Guid.NewGuid()));
            // Time switch controls sit outside the building tree, and the recursive search finds them too.
            EldalorDocBase weekdays = project.TimeSwitches.Children.Single();
            Assert.Same(weekdays, project.FindByGuidRecursive(weekdays.GUID));
        }

        [Fact]
        public void DeepCloneGivesNewGuidsBelowTheRoot()
        {
            EldalorDocProject project = new EldalorDocXmlReader(SchemaDir, Path.Combine(DataDir, "house.xml")).ReadDocument();
            EldalorDocContainer room = Child(project, 0, 0, 0);

            var clone = (EldalorDocContainer)room.DeepClone();

            Assert.Equal(room.GUID, clone.GUID);
            Assert.Null(clone.Parent);
            Assert.Same(Child(project, 0, 0), room.Parent);
            EldalorDocControl original = ControlsOf(Child(room, 0))[0];
            EldalorDocControl copy = ControlsOf(Child(clone, 0))[0];
            Assert.Equal(original.Name, copy.Name);
            Assert.Equal(original.ConnectionName, copy.ConnectionName);
            Assert.NotEqual(original.GUID, copy.GUID);
            Assert.NotEqual(Child(room, 0).GUID, Child(clone, 0).GUID);
            Assert.Null(project.FindByGuidRecursive(copy.GUID));
        }

        [Fact]
        public void ControlIteratorWalksTreeThenSideListsWithFilters()
        {
            EldalorDocProject project = new EldalorDocXmlReader(SchemaDir, Path.Combine(DataDir, "house.xml")).ReadDocument();

            Func<IEldalorDocControlIteratorFilter, string[]> names = filter =>
                new EldalorDocControlIterator(project, filter).Cast<EldalorDocControl>().Select(c => c.Name).ToArray();

            Assert.Equal(new[] { "Ceiling light", "Worktop", "Mode", "Window blind", "Door opener", "Weekdays" }, names(null));
            Assert.Equal(new[] { "Ceiling light", "Worktop", "Mode", "Door opener", "Weekdays" }, names(new EldalorDocConnectedCtrlFilter()));
            Assert.Equal(new[] { "Weekdays" }, names(new EldalorDocTimeSwitchControlFilter()));
        }
    }
}
