/*
 * A versioned response that identifies a measurement by its experiment, its cell (by id and by
 * tag), its composer and its field list.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SeriesExecution;

public class ProcessedMeasurement : ResponseBase
{
    public ProcessedMeasurement(Guid responseId, long versionNumber) : base(responseId, versionNumber)
    {
    }

    public Guid ExperimentId { get; set; }
    public string CellTag { get; set; } = null!;
    public Guid ExperimentCellId { get; set; }
    public Guid ComposerId { get; set; }
    public Guid FieldListId { get; set; }
}
