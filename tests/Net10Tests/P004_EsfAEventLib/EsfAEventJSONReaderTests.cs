using System;
using System.IO;
using System.Threading.Tasks;
using EsfAEventLib;
using EsfAEventLib.Helper;
using Xunit;

namespace Tests.P004
{
    public class EsfAEventJSONReaderTests
    {
        public EsfAEventJSONReaderTests()
        {
            // The reader finds its schema relative to the working directory, as the programs run from their folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        }

        static EsfAEvent MakeEvent()
        {
            return EsfAEventFactory.createEsfAEvent(Guid.NewGuid(), EsfAEventFactory.createValueVariant("21.5", "Temperature"),
                Category.FacilityPV, Guid.NewGuid(), Reason.ValueChange, Guid.NewGuid(), versionNumber: "1.0");
        }

        [Fact]
        public async Task CreatedJsonIsReadBack()
        {
            EsfAEvent original = MakeEvent();

            string json = EsfAEventJSONReader.CreateJson(original);
            EsfAEvent read = await EsfAEventJSONReader.CheckEsfAEventJson(json);

            Assert.Contains("\"FacilityPV\"", json);
            Assert.NotNull(read);
            Assert.Equal(original.ValueGUID, read.ValueGUID);
            Assert.Equal(Reason.ValueChange, read.Reason);
            Assert.Equal("21.5", Assert.Single(read.ValueVariants).Value);
            Assert.Equal(Quality.QualityGood, read.ValueVariants[0].Quality);
        }

        [Theory]
        [InlineData("\"Category\": \"FacilityPV\"", "\"Category\": \"NoSuchCategory\"")]
        [InlineData("\"Reason\": \"ValueChange\",", "")]
        [InlineData("\"Quality\": \"QualityGood\"", "\"Quality\": 7")]
        public async Task EventAgainstSchemaGivesNull(string part, string replacement)
        {
            string json = EsfAEventJSONReader.CreateJson(MakeEvent());
            Assert.Contains(part, json);

            Assert.Null(await EsfAEventJSONReader.CheckEsfAEventJson(json.Replace(part, replacement)));
        }

        [Fact]
        public async Task TextThatIsNoJsonObjectGivesNull()
        {
            Assert.Null(await EsfAEventJSONReader.CheckEsfAEventJson("[1, 2]"));
        }
    }
}
