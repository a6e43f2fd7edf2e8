/*
 * One measurement linked by ScriptId to its script, with file name, field list id, running and log
 * flags and value types; MeasurementTypes has no initializer and stays null until set.
 */
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions;

public class Measurement
{
    public Guid MeasurementId { get; set; }
    public Guid FieldListId { get; set; }
    public string FileName { get; set; }
    public bool IsRunning { get; set; }
    public Guid ScriptId { get; set; }
    public IList<MeasurementValueType> MeasurementTypes { get; set; }
    public bool IsLog { get; set; }
}
