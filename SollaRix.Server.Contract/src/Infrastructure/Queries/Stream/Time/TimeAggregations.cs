/*
 * Buckets time-stamped stream values into one hour, grouped by minute, and keeps per-hour results
 * for a set of aggregate functions. Each Add checks that the value belongs to the hour and stores
 * it in its minute bucket. It then recomputes every hour-level aggregate from the minutes' results
 * for the same aggregation kind. The first value added fixes the hour, and later values from a
 * different hour are rejected.
 */
using System.Collections.Generic;
using System.Linq;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Time;

public class AggregationValue<T>
{
    public TimeAggregationEnum Enum { get; set; }
    public T Value { get; set; }
}

public class StreamTimeHour<T> where T : IStreamTimeValue
{
    private DateTimeOffset _hour = DateTimeOffset.MinValue;

    public IList<AggregationValue<T>> AggregatedValues { get; set; } = new List<AggregationValue<T>>();

    public IList<StreamTimeMinute<T>> Minutes { get; set; } = new List<StreamTimeMinute<T>>();

    public long Id { get; set; } // Added by calculation Hour.UtcTicks

    public DateTimeOffset Hour
    {
        get => _hour;
        // Setting Hour also refreshes Id, so Id stays equal to the hour's UTC ticks; for example
        // 10:00+02:00 and 08:00+00:00 are the same instant and get the same Id.
        set
        {
            _hour = value;
            Id = _hour.UtcTicks;
        }
    }

    public TimeResolutionEnum Resolution => TimeResolutionEnum.Hours;

    public TimeResolutionEnum DefaultResolution { get; set; } = TimeResolutionEnum.None;

    /// <summary>
    /// Becomes Average as soon as DefaultResolution leaves None, which CheckDefaultResolution does
    /// once more than ten minute buckets exist.
    /// </summary>
    public TimeAggregationEnum DefaultAggregation =>
        DefaultResolution == TimeResolutionEnum.None
            ? TimeAggregationEnum.None
            : TimeAggregationEnum.Average;

    /// <summary>
    /// Truncates to the hour in the value's own offset, for example 14:37:12+01:00 becomes
    /// 14:00:00+01:00.
    /// </summary>
    public static DateTimeOffset GetHourKey(DateTimeOffset value)
    {
        return new DateTimeOffset(value.Year, value.Month, value.Day, value.Hour, 0, 0, value.Offset);
    }

    public void Add(T value, IList<IStreamTimeAggregate<T>> aggregateFunction)
    {
        VerifyHour(value);
        AddValueToMinute(value, aggregateFunction);
        ApplyAggregation(aggregateFunction);
        CheckDefaultResolution();
    }

    private void VerifyHour(T value)
    {
        var key = GetHourKey(value.Date);
        // MinValue marks an hour not yet set, so the first value adopts its own hour key.
        if (Hour == DateTimeOffset.MinValue)
        {
            Hour = key;
            return;
        }

        if (Hour != key)
        {
            throw new ArgumentException(
                $"Value Contains Date with Hour: {key}. StreamTimeHour is set to Hour {Hour}. The Date excluding Minutes or less must be equal",
                nameof(value));
        }
    }

    private void AddValueToMinute(T value, IList<IStreamTimeAggregate<T>> aggregateFunction)
    {
        var minuteKey =
            new DateTimeOffset(value.Date.Year, value.Date.Month, value.Date.Day, value.Date.Hour, value.Date.Minute, 0,
                value.Date.Offset);
        // SingleOrDefault expects at most one bucket per minute key; this method adds a new bucket
        // only when no existing bucket matches.
        var minute = Minutes.SingleOrDefault(item => item.Minute == minuteKey);
        if (minute != null)
        {
            minute.Add(value, aggregateFunction);
            return;
        }

        minute = new StreamTimeMinute<T>();
        minute.Add(value, aggregateFunction);
        Minutes.Add(minute);
    }

    private void ApplyAggregation(IList<IStreamTimeAggregate<T>> aggregateFunction)
    {
        // Rebuilt from scratch on every Add: for each function, the minute-level values with the
        // same Enum are gathered across all minutes and passed with Hour to Execute; minutes
        // lacking that Enum contribute nothing.
        AggregatedValues.Clear();
        foreach (var fun in aggregateFunction)
        {
            var items = Minutes.SelectMany(item =>
                item.AggregatedValues.Where(x => x.Enum.Equals(fun.Enum)).Select(x => x.Value)).ToList();
            AggregatedValues.Add(new AggregationValue<T>
            {
                Enum = fun.Enum,
                Value = fun.Execute(items, Hour)
            });
        }
    }

    private void CheckDefaultResolution()
    {
        if (DefaultResolution != TimeResolutionEnum.None)
            return;
        if (Minutes.Count > 10)
            DefaultResolution = TimeResolutionEnum.Minutes;
    }
}
