/*
 * A versioned response that links a field list to the field chosen as its point in time; the
 * constructor sets both ids.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SeriesExecution;

public class PointInTimeField : ResponseBase
{
    public PointInTimeField(Guid responseId, long versionNumber, Guid fieldListId, Guid pointInTimeFieldId) : base(
        responseId, versionNumber)
    {
        FieldListId = fieldListId;
        PointInTimeFieldId = pointInTimeFieldId;
    }

    public Guid FieldListId { get; set; }
    public Guid PointInTimeFieldId { get; set; }
}
