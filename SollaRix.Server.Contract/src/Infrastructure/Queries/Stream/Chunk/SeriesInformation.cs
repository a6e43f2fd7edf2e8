/*
 * Describes a series: its identifier, owning measurement, last recorded time offset and whether it
 * can stream. The series id is also passed on as the base response id, with 0 as the base's second
 * argument.
 */
using System;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

public class SeriesInformation : ResponseBase
{
    public SeriesInformation(Guid seriesId, Guid measurementId, TimeSpan lastRecordedTimeSpan) : base(seriesId, 0)
    {
        SeriesId = seriesId;
        MeasurementId = measurementId;
        LastRecordedTimeSpan = lastRecordedTimeSpan;
    }

    public bool CanStream { get; set; }
    public TimeSpan LastRecordedTimeSpan { get; }
    public Guid MeasurementId { get; }
    public Guid SeriesId { get; }
}
