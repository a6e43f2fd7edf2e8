/*
 * Collects values that fall in one calendar minute and keeps aggregate results over them current.
 * Each Add checks the value's minute against the bucket, appends the value, then recomputes every
 * supplied aggregate from scratch over all stored values.
 */
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Time;

public class StreamTimeMinute<T> where T : IStreamTimeValue
{
    public TimeResolutionEnum Resolution => TimeResolutionEnum.Minutes;
    public DateTimeOffset Minute { get; set; } = DateTimeOffset.MinValue;
    public IList<AggregationValue<T>> AggregatedValues { get; set; } = new List<AggregationValue<T>>();
    public IList<T> Seconds { get; set; } = new List<T>();

    public void Add(T value, IEnumerable<IStreamTimeAggregate<T>> aggregateFunction)
    {
        var currentValue = GetMinuteKey(value.Date);
        // DateTimeOffset.MinValue marks an unset bucket, so the first value added fixes the
        // minute.
        if (Minute == DateTimeOffset.MinValue)
        {
            Minute = currentValue;
        }
        else if (Minute != currentValue)
        {
            // DateTimeOffset inequality compares instants, so the same minute written with another
            // offset passes; a different instant throws before anything is stored.
            throw new ArgumentException(
                $"Value Contains Date with Minute: {currentValue}. StreamTimeMinute is set to Minute {Minute}. The Date excluding Seconds or less must be equal");
        }

        Minute = currentValue;
        Seconds.Add(value);
        // Clearing before recomputing means only the functions passed in this call remain in
        // AggregatedValues.
        AggregatedValues.Clear();
        foreach (var function in aggregateFunction)
        {
            AggregatedValues.Add(new AggregationValue<T>
            {
                Enum = function.Enum,
                Value = function.Execute(Seconds, Minute)
            });
        }
    }

    public static DateTimeOffset GetMinuteKey(DateTimeOffset value)
    {
        // Drops seconds and smaller parts but keeps the offset, e.g. 10:42:37.5 +02:00 becomes
        // 10:42:00 +02:00.
        return new DateTimeOffset(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0, value.Offset);
    }
}
