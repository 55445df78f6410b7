using System;
using BrivaVo;
using Xunit;

namespace Tests.P005
{
    public class SunriseCalculationTests
    {
        [Fact]
        public void BerlinMidsummerMatchesAlmanac()
        {
            // Berlin, 21 June: sunrise 02:43 and sunset 19:33 UTC by the almanac.
            bool ok = new SunriseCalculation().CalcSunriseSunsetTimes(new DateTime(2026, 6, 21), 13.405, 52.52, false, out DateTime sunrise, out DateTime sunset);

            Assert.True(ok);
            Assert.InRange(sunrise, new DateTime(2026, 6, 21, 2, 33, 0), new DateTime(2026, 6, 21, 2, 53, 0));
            Assert.InRange(sunset, new DateTime(2026, 6, 21, 19, 23, 0), new DateTime(2026, 6, 21, 19, 43, 0));
        }

        [Theory]
        [InlineData(65.5)]
        [InlineData(-70)]
        public void PolarLatitudesAreRefused(double latitude)
        {
            bool ok = new SunriseCalculation().CalcSunriseSunsetTimes(new DateTime(2026, 6, 21), 10, latitude, false, out DateTime sunrise, out DateTime sunset);

            Assert.False(ok);
            Assert.Equal(DateTime.MinValue, sunrise);
            Assert.Equal(DateTime.MinValue, sunset);
        }
    }
}
