/*
 * Keeps a list of aggregated values with a start time, one entry per calendar day. Each entry's
 * timestamp is stored as a short date string and read back with DateTime.Parse; both use the
 * current culture, so they must run under the same one. Callers can get the sum and average, drop
 * entries older than 30 days, replace the entry for one day, or reduce the list to a single total.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class AutarkyValueArchive
{
    private List<AggregatedValue> _Values;

    private DateTime _ArchiveStart;

    public List<AggregatedValue> Values
    {
        get
        {
            return _Values;
        }
        set
        {
            _Values = value;
        }
    }

    public DateTime ArchiveStart
    {
        get
        {
            return _ArchiveStart;
        }
        set
        {
            _ArchiveStart = value;
        }
    }

    public AutarkyValueArchive()
    {
        Values = new List<AggregatedValue>();
        ArchiveStart = DateTime.UtcNow;
    }
    public void Reset()
    {
        Values.Clear();
        ArchiveStart = DateTime.UtcNow;
    }

    public float GetSum()
    {
        float val = 0;
        foreach (var entry in Values)
        {
            val = val + entry.Value;
        }
        return val;
    }

    public float GetAverage()
    {
        // Count is an int and the sum a float, so this is float division; an empty list gives
        // 0f/0, which is NaN.
        return GetSum() / Values.Count;
    }

    public void RemoveOlderThen30DaysAutarkys()
    {
        // ToList copies the matches first, because removing items from a List while enumerating it
        // throws. The comparison is strict: if today is the 31st, an entry dated the 1st equals
        // the cutoff and is kept.
        foreach (var autarky in Values.Where(p => DateTime.Parse(p.Timestamp).Date < DateTime.Now.Date.AddDays(-30)).ToList())
        {
            Values.Remove(autarky);
        }
    }

    private AggregatedValue GetNewDailyAutarkyValue(float newvalue, DateTime startTime)
    {
        var newAutarkyValue = new AggregatedValue();
        newAutarkyValue.TotalCount = 1;
        // ToShortDateString drops the time of day, so every value added on the same date gets the
        // same key.
        newAutarkyValue.Timestamp = startTime.ToShortDateString();
        newAutarkyValue.Value = newvalue;
        return newAutarkyValue;
    }

    public void AddAutarkyOrReplaceAutarkyFromCurrentDay(float newvalue, DateTime startTime)
    {
        AggregatedValue autarkyValue = GetNewDailyAutarkyValue(newvalue, startTime);

        // Only the dates are compared, so any time on the same day matches, and only the first
        // match is removed.
        AggregatedValue found = Values.Where(p => DateTime.Parse(p.Timestamp).Date == DateTime.Parse(autarkyValue.Timestamp).Date).ToList().FirstOrDefault();

        if (found != null)
        {
            Values.Remove(found);
        }

        // The new entry is appended at the end, so the list is in insertion order, not date order.
        Values.Add(autarkyValue);
    }

    public void AddOrReplaceIfTotalAutarkyExists(float newvalue, DateTime startTime)
    {
        var totalChartValue = new AggregatedValue();
        totalChartValue.TotalCount = 1;
        totalChartValue.Timestamp = startTime.ToShortDateString();
        totalChartValue.Value = newvalue;

        // Everything is cleared first, so afterwards the list holds exactly this one entry.
        Values.Clear();
        Values.Add(totalChartValue);
    }
}
