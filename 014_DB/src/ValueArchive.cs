using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class ValueArchive
{
	public ValueArchive()
	{
		Values = new List<TimestampedValue>();
		ArchiveStart = DateTime.UtcNow;
	}


	/// <summary>
	/// Archived Values
	/// </summary>
	[JsonProperty]
	public List<TimestampedValue> Values { get; set; }


	/// <summary>
	/// A timestamp that shows when the archiving was started.
	/// </summary>
	[JsonIgnore]
	public DateTime ArchiveStart { get; set; }


	/// <summary>
	/// Nulls all values.
	/// </summary>
	public void reset()
	{
		Values.Clear();
		ArchiveStart = DateTime.UtcNow;
	}


	/// <summary>
	/// With an empty list this divides by zero and returns NaN, not an exception, because the
	/// arithmetic is float.
	/// </summary>
	public float getAverage()
	{
		return getSum() / Values.Count;
	}

	/// <summary>
	/// The divisor is the count of all values, not only negative ones: values 4, -2 and -4 give -6
	/// / 3 = -2.
	/// </summary>
	public float getNegativeAverage()
	{
		return getNegativeSum() / Values.Count;
	}

	/// <summary>
	/// The divisor is the count of all values: values 4, 2 and -3 give 6 / 3 = 2.
	/// </summary>
	public float getPositiveAverage()
	{
		return getPositiveSum() / Values.Count;
	}


	public float getSum()
	{
		float sum = 0;

		foreach (var item in Values)
		{
			sum += item.Value;
		}

		return sum;
	}

	/// <summary>
	/// Zero counts toward neither the negative nor the positive sum.
	/// </summary>
	public float getNegativeSum()
	{
		float sum = 0;

		foreach (var item in Values)
		{
			if (item.Value < 0)
			{
				sum += item.Value;
			}
		}

		return sum;
	}

	public float getPositiveSum()
	{
		float sum = 0;

		foreach (var item in Values)
		{
			if (item.Value > 0)
			{
				sum += item.Value;
			}
		}

		return sum;
	}


	/// <summary>
	/// Removes old elements from the list.
	/// </summary>
	/// <param name="expirationDate"></param>
	public void RemoveOldArchiveValue(DateTime expirationDate)
	{
		// The matches are copied with ToList first because removing from Values while enumerating
		// it directly would throw.
		foreach (var item in Values.Where(o => o.Timestamp < expirationDate).ToList())
		{
			Values.Remove(item);
		}
	}
}
