/*
 * Carries measurement values for one experiment cell, composer and field list, with a flag saying
 * whether they should be saved.
 */
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Contract.Infrastructure.Streams.LiveData;

public class LiveDataPublishRecord
{
    public Guid ExperimentId { get; set; }
    public Guid ExperimentCellId { get; set; }
    public Guid ComposerId { get; set; }
    public Guid FieldListId { get; set; }
    public IList<IMeasurementValue> Values { get; set; }
    public bool ShouldBeSaved { get; set; }
}
