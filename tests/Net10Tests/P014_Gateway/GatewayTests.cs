using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using EsfAEventLib;
using EsfAEventLib.Helper;
using Newtonsoft.Json.Linq;
using Tests.Shared;
using Xunit;

namespace Tests.P014
{
    /// <summary>
    /// The gateway's jobs as GatewayHost joins them, on the shared value store. Every log call of the
    /// gateway reads a hidden string (ResourceStrings) and throws, so a job that logs after its work
    /// is checked for the work done before that point. One class: the jobs share GatewayHost's
    /// static store.
    /// </summary>
    public class GatewayTests
    {
        private readonly Dictionary<EnergyKey, Guid> guids;

        public GatewayTests()
        {
            // What SetConfigFile does with the configured datapoint GUIDs (createAndRegisterDBDatapoints).
            guids = Enum.GetValues(typeof(EnergyKey)).Cast<EnergyKey>().ToDictionary(k => k, k => Guid.NewGuid());
            GatewayHost.GetValueStore().LoadGuids(guids);
        }

        private static EsfAEvent BrowserEvent(Guid valueGuid, string value)
        {
            return EsfAEventFactory.createEsfAEvent(valueGuid, new ValueVariant { Value = value }, Category.FacilityPV, Guid.NewGuid(), Reason.ValueWrite);
        }

        /// <summary>
        /// As WebSocketGateway.HandleEsfAEvent: the ValueGUID gives the key, KeyTypeMap the handler.
        /// </summary>
        private static Exception Dispatch(EsfAEvent esfAEvent)
        {
            EnergyKey key = GatewayHost.GetValueStore().GetTagForGuid(esfAEvent.ValueGUID);
            IEsfEventHandler handler = Activator.CreateInstance(KeyTypeMap.GetKeyTypeMap()[key]) as IEsfEventHandler;
            return Record.Exception(() => handler.HandleEsfAEvent(esfAEvent));
        }

        private static float Value(EnergyKey key)
        {
            return GatewayHost.GetValueStore().GetEntryByTag(key).Value;
        }

        [Fact]
        public void SetPriceEventSetsTheCachedPrice()
        {
            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.COST_PER_KWH, 30f);

            Exception stop = Dispatch(BrowserEvent(guids[EnergyKey.COST_PER_KWH], "42"));

            Assert.Equal(42f, Value(EnergyKey.COST_PER_KWH));
            // The handler's log line after the update is a hidden string.
            Assert.NotNull(stop);
        }

        [Fact]
        public void ResetSavingsEventZeroesCostAndCo2SavingsOnly()
        {
            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.SAVING_COST, 12.5f);
            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.SAVING_CO2, 7f);
            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.HOUSECONSUMPTION_SUM, 99f);

            Dispatch(BrowserEvent(guids[EnergyKey.SAVINGS_RESET], "1"));

            Assert.Equal(0f, Value(EnergyKey.SAVING_COST));
            Assert.Equal(0f, Value(EnergyKey.SAVING_CO2));
            Assert.Equal(99f, Value(EnergyKey.HOUSECONSUMPTION_SUM));
        }

        [Fact]
        public void ResetSelfSufficiencyEventZeroesTheTotal()
        {
            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.SELF_SUFFICIENCY_TOTAL, 0.8f);
            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.SELF_SUFFICIENCY, 0.6f);

            Dispatch(BrowserEvent(guids[EnergyKey.SELF_SUFFICIENCY_RESET], "1"));

            Assert.Equal(0f, Value(EnergyKey.SELF_SUFFICIENCY_TOTAL));
            Assert.Equal(0.6f, Value(EnergyKey.SELF_SUFFICIENCY));
        }

        [Fact]
        public void BillingDateEventSetsTheBillingDate()
        {
            Exception stop = Dispatch(BrowserEvent(guids[EnergyKey.BILLING_INTERVAL], "2027-03-01"));

            Assert.Null(stop);
            Assert.Equal(new DateTime(2027, 3, 1), GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.BILLING_INTERVAL).Date);
        }

        [Fact]
        public void DailyResetZeroesDayTotalsAndKeepsLifetimeTotals()
        {
            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.HOUSECONSUMPTION_DAY, 5f);
            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.GRID_FEEDOUT_DAY, 3f);
            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.HOUSECONSUMPTION_SUM, 500f);
            DailyTotalsResetter resetter = new DailyTotalsResetter();
            // The last reset was yesterday: the next pass is the first one after midnight.
            typeof(DailyTotalsResetter).GetProperty("LastChange", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(resetter, DateTime.Now.AddDays(-1));

            resetter.Start();
            try
            {
                DateTime end = DateTime.UtcNow.AddSeconds(5);
                while ((Value(EnergyKey.HOUSECONSUMPTION_DAY) != 0f || Value(EnergyKey.GRID_FEEDOUT_DAY) != 0f) && DateTime.UtcNow < end)
                {
                    Thread.Sleep(20);
                }
            }
            finally
            {
                resetter.Stop();
            }

            Assert.Equal(0f, Value(EnergyKey.HOUSECONSUMPTION_DAY));
            Assert.Equal(0f, Value(EnergyKey.GRID_FEEDOUT_DAY));
            Assert.Equal(500f, Value(EnergyKey.HOUSECONSUMPTION_SUM));
        }

        [Fact]
        public void QualityCsvRowsAreReadUnderTheProgramsCulture()
        {
            CultureInfo before = CultureInfo.CurrentCulture;
            // Main runs under de-DE, so the rows carry German dates.
            CultureInfo.CurrentCulture = CultureInfo.CreateSpecificCulture("de-DE");
            try
            {
                List<DateColorRange> rows = new AutarkyQualityCsvReader().ReadAutarkyQualityCSVFile(Path.Combine(AppContext.BaseDirectory, "P014_Gateway", "data", "quality.csv"));

                Assert.Equal(2, rows.Count);
                Assert.Equal(new DateTime(2026, 12, 13), rows[1].Date);
                Assert.Equal(40f, rows[1].RangeRed);
                Assert.Equal(70f, rows[1].RangeGreen);
            }
            finally
            {
                CultureInfo.CurrentCulture = before;
            }
        }

        [Fact]
        public void ChangedValueGoesOutAsEventOfTheProject()
        {
            // What SetConfigFile stores from the XML config (its element names are hidden strings).
            Guid project = Guid.NewGuid();
            typeof(GatewayHost).GetMethod("SetSettings", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new GatewayConfiguration { Project = new PluginManifest { GID = project } } });
            GatewayHost.GetValueStore().SetValueByTag(EnergyKey.GRID_FEEDIN_ACTUAL, 1500f);

            // As DatapointMonitor sends a queued id: one event per value, written by 004 for the sockets.
            JObject json = JObject.Parse(EsfAEventJSONReader.CreateJson(EnergyHelpers.CreateEvent(guids[EnergyKey.GRID_FEEDIN_ACTUAL], Value(EnergyKey.GRID_FEEDIN_ACTUAL))));

            Assert.Equal(guids[EnergyKey.GRID_FEEDIN_ACTUAL], (Guid)json["ValueGUID"]);
            Assert.Equal(project, (Guid)json["DomID"]);
            Assert.Equal("GRID_FEEDIN_ACTUAL", (string)json["ValueIdentifier"]);
            Assert.Equal("1500", (string)json["ValueVariants"][0]["Value"]);
        }

        [Fact]
        public void StartWithoutConfigFileAsksForOne()
        {
            var result = TestEnvironment.RunProgram("Gateway.dll", Path.GetTempPath(), null);

            Assert.Contains("benoetigt eine Konfigurationsdatei", result.Output);
            Assert.NotEqual(0, result.ExitCode);
        }
    }
}
