/*
 * Carries export settings for an experiment cell as a versioned response.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellInfoExport;

public class ExperimentCellTemplate : ResponseBase
{
    /// <summary>
    /// Only the id and version go to the base; every export setting must be assigned afterwards.
    /// </summary>
    public ExperimentCellTemplate(Guid responseId, long versionNumber) : base(responseId, versionNumber)
    {
    }

    public bool AutoExportMeasurement { get; set; }
    /// <summary>
    /// The default! initializers leave these null until set, despite their non-nullable types.
    /// </summary>
    public Uri DestinationTemplate { get; set; } = default!;
    public string ExportName { get; set; } = default!;
    public ExportSerialisationEnum ExportSerialisation { get; set; }
}
