/*
 * Computes sunrise and sunset for one day and position using closed-form trigonometric
 * approximations. The public method takes the day of year to a declination value and then to a
 * half-day span around noon. It shifts that span by a day-dependent correction and by longitude to
 * get UTC hours. It then turns the fractional hours into DateTime values on the input date. The
 * private helpers are pure and share no state.
 */
using System;

namespace BrivaVo
{
    public class SunriseCalculation
    {
        private static double CalcDeclination(int nDayNumber)
        {
            return 0.409500 * Math.Sin(0.016906 * (nDayNumber - 80.086));
        }

        private static double CalcSunriseSunsetTimeDifference(double dfLatitude, double nDeclination)
        {
            // The result is in hours: the arccosine in radians times 12/π, so an arccosine of π/2
            // gives 6 hours either side of noon. An argument outside [-1, 1] yields NaN.
            return 12 * Math.Acos((Math.Sin(-0.0145) - Math.Sin((Math.PI * dfLatitude / 180)) * Math.Sin(nDeclination)) / (Math.Cos(((Math.PI * dfLatitude / 180))) * Math.Cos(nDeclination))) / Math.PI;
        }

        private static double CalcSunriseTime_WOZ(double dfSunriseTimeDifference)
        {
            return 12 - dfSunriseTimeDifference;
        }

        private static double CalcSunsetTime_WOZ(double dfSunriseTimeDifference)
        {
            return 12 + dfSunriseTimeDifference;
        }

        private static double CalcTime_MOZ(int nDayNumber, double dfTime_WOZ)
        {
            double fMOZDiff = -0.171 * Math.Sin(0.0337 * nDayNumber + 0.465) - 0.1299 * Math.Sin(0.01787 * nDayNumber - 0.168);
            return dfTime_WOZ - fMOZDiff;
        }

        private static double CalcTime_UTC(double dfLongitude, double dfTime_MOZ)
        {
            // Every 15 units of longitude shift the time by one hour, so longitude 15 turns 7.0
            // into 6.0; positive longitudes give earlier UTC times.
            return dfTime_MOZ - dfLongitude / 15;
        }

        public bool CalcSunriseSunsetTimes(DateTime dtDay, double dfLongitude, double dfLatitude, bool bLocalTime, out DateTime dtSunrise, out DateTime dtSunset)
        {
            // Outside ±65 latitude, both outputs are set to DateTime.MinValue and false is
            // returned, so callers must check the result before using the times.
            if (dfLatitude > 65 || dfLatitude < -65)
            {
                dtSunrise = DateTime.MinValue;
                dtSunset = DateTime.MinValue;

                return false;
            }

            int nDayNumber = dtDay.DayOfYear;

            double dfDeclination = CalcDeclination(nDayNumber);

            double dfSunriseTimeDifference = CalcSunriseSunsetTimeDifference(dfLatitude, dfDeclination);

            double fSunriseTime_WOZ = CalcSunriseTime_WOZ(dfSunriseTimeDifference);

            double dfSunriseTime_MOZ = CalcTime_MOZ(nDayNumber, fSunriseTime_WOZ);

            double dfSunriseTime_UTC = CalcTime_UTC(dfLongitude, dfSunriseTime_MOZ);

            // For example, 6.75 gives hour 6 and 45 minutes; the later (int) cast drops the
            // seconds. Floor keeps negative values negative, so AddHours can move the time into
            // the previous day.
            int nSunriseHour = (int)Math.Floor(dfSunriseTime_UTC);
            double dfSunriseMinutes = (dfSunriseTime_UTC - nSunriseHour) * 60;

            // The date is built with Kind Unspecified, which ToLocalTime below treats as UTC.
            dtSunrise = new DateTime(dtDay.Year, dtDay.Month, dtDay.Day);
            dtSunrise = dtSunrise.AddHours(nSunriseHour);
            dtSunrise = dtSunrise.AddMinutes((int)dfSunriseMinutes);

            double fSunsetTime_WOZ = CalcSunsetTime_WOZ(dfSunriseTimeDifference);

            double dfSunsetTime_MOZ = CalcTime_MOZ(nDayNumber, fSunsetTime_WOZ);

            double dfSunsetTime_UTC = CalcTime_UTC(dfLongitude, dfSunsetTime_MOZ);

            int nSunsetHour = (int)Math.Floor(dfSunsetTime_UTC);
            double dfSunsetMinutes = (dfSunsetTime_UTC - nSunsetHour) * 60;

            dtSunset = new DateTime(dtDay.Year, dtDay.Month, dtDay.Day);
            dtSunset = dtSunset.AddHours(nSunsetHour);
            dtSunset = dtSunset.AddMinutes((int)dfSunsetMinutes);

            if (bLocalTime)
            {
                dtSunrise = dtSunrise.ToLocalTime();
                dtSunset = dtSunset.ToLocalTime();
            }

            return true;
        }
    }
}
